// Build helper for the stand-in of XspTls.cs: copies xsp4.exe with its references to the legacy TLS
// types pointed at XspTls.dll instead of Mono.Security.
using Mono.Cecil;

class PatchXsp
{
    static void Main(string[] args)
    {
        var module = ModuleDefinition.ReadModule(args[0]);
        var tls = new AssemblyNameReference("XspTls", new System.Version(1, 0, 0, 0));
        module.AssemblyReferences.Add(tls);
        foreach (var type in module.GetTypeReferences())
        {
            if (type.Namespace == "Mono.Security.Protocol.Tls")
                type.Scope = tls;
        }
        module.Write(args[1]);
    }
}
