// Stand-in for the CMS's localization service: reads the language XML files in the site's lang/
// folder and in bin/lang/, where the build copies the framework's own texts.
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;

namespace EPiServer.Framework.Localization
{
    public class LocalizationService
    {
        private readonly List<XmlDocument> documents = new List<XmlDocument>();

        public static LocalizationService Current { get; } = new LocalizationService(HttpRuntime.AppDomainAppPath);

        public LocalizationService(string siteFolder)
        {
            foreach (var folder in new[] { Path.Combine(siteFolder, "lang"), Path.Combine(siteFolder, "bin", "lang") })
            {
                if (!Directory.Exists(folder))
                    continue;
                foreach (var file in Directory.GetFiles(folder, "*.xml"))
                {
                    var document = new XmlDocument();
                    document.Load(file);
                    documents.Add(document);
                }
            }
        }

        /// <summary>
        /// Returns the text at a path such as /episerver/eloqua/admin/usernamelbl, or an empty
        /// string when no language file holds it.
        /// </summary>
        public string GetString(string path)
        {
            foreach (var document in documents)
            {
                var node = document.SelectSingleNode("/languages/language" + path);
                if (node != null)
                    return node.InnerText;
            }
            return "";
        }
    }
}
