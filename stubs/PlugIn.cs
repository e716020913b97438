// Stand-in for the CMS's plug-in declarations, by which the CMS lists a page in its admin menus.
using System;

namespace EPiServer.PlugIn
{
    [Flags]
    public enum PlugInArea
    {
        None = 0,
        AdminMenu = 1,
        AdminConfigMenu = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GuiPlugInAttribute : Attribute
    {
        public PlugInArea Area { get; set; }
        public string DisplayName { get; set; }
        public string UrlFromModuleFolder { get; set; }
        public string LanguagePath { get; set; }
    }
}
