using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GARRIRAConfigReader
{
    /// <summary>
    /// Reads the product configuration file, GARRIRAConfig.xml beside the executable. The file is
    /// parsed once and shared by all readers; a missing or unreadable file reads as empty.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// Path of the product configuration file.
        /// </summary>
        private static readonly string ConfigFile = Path.Combine(HP.ActiveSupportLibrary.ActiveSupportLibrary.AppPath, "GARRIRAConfig.xml");

        private static readonly object configLock = new object();
        private static XmlDocument config;

        /// <summary>
        /// Reads the configuration.
        /// </summary>
        public ConfigHelper() : this(false)
        {
        }

        /// <summary>
        /// Reads the configuration, from the file again when reload is true.
        /// </summary>
        public ConfigHelper(bool reload)
        {
            lock (configLock)
            {
                if (reload || config == null)
                {
                    config = loadConfig();
                }
            }
        }

        private static XmlDocument loadConfig()
        {
            return HP.ActiveSupportLibrary.ActiveSupportLibrary.loadXml(ConfigFile) ?? new XmlDocument();
        }

        /// <summary>
        /// Runs the reader on the configuration, loaded first if no reader has loaded it yet.
        /// </summary>
        internal static T read<T>(Func<XmlDocument, T> reader)
        {
            lock (configLock)
            {
                if (config == null)
                {
                    config = loadConfig();
                }
                return reader(config);
            }
        }

        /// <summary>
        /// Value of an attribute of a configuration node; empty when the node or attribute is missing.
        /// </summary>
        internal static string attribute(XmlNode node, string name)
        {
            XmlAttribute value = node == null || node.Attributes == null ? null : node.Attributes[name];
            return value == null ? "" : value.Value;
        }

        /// <summary>
        /// Text of each child element of the given name.
        /// </summary>
        internal static List<string> children(XmlNode node, string name)
        {
            List<string> values = new List<string>();
            foreach (XmlNode child in node.SelectNodes(name))
            {
                values.Add(child.InnerText.Trim());
            }
            return values;
        }

        /// <summary>
        /// The Maintain section.
        /// </summary>
        public Configurator.Maintain getMaintainProperties()
        {
            return read(doc =>
            {
                XmlNode node = doc.SelectSingleNode("/Configuration/Maintain/Analysis");
                Configurator.Maintain maintain = new Configurator.Maintain();
                maintain.AnalysisSection = new Configurator.Maintain.Analysis();
                maintain.AnalysisSection.GAScanType = attribute(node, "GAScanType");
                maintain.AnalysisSection.GAScanFreq = attribute(node, "GAScanFreq");
                maintain.AnalysisSection.ACTimeout = attribute(node, "ACTimeout");
                maintain.AnalysisSection.HPUTimeout = attribute(node, "HPUTimeout");

                List<Configurator.Maintain.Tuneup.Resources.Resource> tasks = new List<Configurator.Maintain.Tuneup.Resources.Resource>();
                foreach (XmlNode taskNode in doc.SelectNodes("/Configuration/Maintain/Tuneup/Resource"))
                {
                    Configurator.Maintain.Tuneup.Resources.Resource task = new Configurator.Maintain.Tuneup.Resources.Resource();
                    task.Name = attribute(taskNode, "Name");
                    task.Enabled = attribute(taskNode, "Enabled");
                    tasks.Add(task);
                }
                maintain.TuneupSection = new Configurator.Maintain.Tuneup();
                maintain.TuneupSection.ResourcesSection = new Configurator.Maintain.Tuneup.Resources();
                maintain.TuneupSection.ResourcesSection.ResourceList = tasks.ToArray();
                return maintain;
            });
        }

        /// <summary>
        /// The Troubleshoot section.
        /// </summary>
        public Configurator.Troubleshoot getTroubleshootProperties()
        {
            return read(doc =>
            {
                List<Configurator.Troubleshoot.Resource> resources = new List<Configurator.Troubleshoot.Resource>();
                foreach (XmlNode node in doc.SelectNodes("/Configuration/Troubleshoot/Resource"))
                {
                    Configurator.Troubleshoot.Resource resource = new Configurator.Troubleshoot.Resource();
                    resource.Name = attribute(node, "Name");
                    resource.Title = attribute(node, "Title");
                    resource.Description = attribute(node, "Description");
                    resource.Type = attribute(node, "Type");
                    resource.CustomUI = attribute(node, "CustomUI");
                    resource.Path = attribute(node, "Path");
                    resource.Command = attribute(node, "Command");
                    resource.Duration = attribute(node, "Duration");
                    resource.Reboot = attribute(node, "Reboot");
                    resource.Confirmation = attribute(node, "Confirmation");
                    resource.IconType = attribute(node, "IconType");
                    resource.Categories = children(node, "Category");
                    resources.Add(resource);
                }
                Configurator.Troubleshoot troubleshoot = new Configurator.Troubleshoot();
                troubleshoot.Resources = resources.ToArray();
                return troubleshoot;
            });
        }

        /// <summary>
        /// The Warranty section.
        /// </summary>
        public Configurator.Warranty getWarrantyProperties()
        {
            Configurator.Warranty warranty = new Configurator.Warranty();
            warranty.Button = read(doc => attribute(doc.SelectSingleNode("/Configuration/Warranty"), "Button"));
            return warranty;
        }

        /// <summary>
        /// The Learn section.
        /// </summary>
        public Configurator.Learn getLearnProperties()
        {
            Configurator.Learn learn = new Configurator.Learn();
            learn.MoreInfo = read(doc => attribute(doc.SelectSingleNode("/Configuration/Learn"), "MoreInfo"));
            return learn;
        }

        /// <summary>
        /// The text of a localization key in the given language, else in its two-letter language,
        /// else in English; the key itself when the table has none of them.
        /// </summary>
        public string getLocalization(string key, string language)
        {
            if (key == null)
            {
                return "";
            }
            string lang = (language ?? "").ToLower();
            string[] tries = new string[] { lang, lang.Length > 2 ? lang.Substring(0, 2) : lang, "en" };
            return read(doc =>
            {
                foreach (XmlNode node in doc.SelectNodes("/Configuration/Localization/Key"))
                {
                    if (attribute(node, "Name") == key)
                    {
                        foreach (string tryLang in tries)
                        {
                            foreach (XmlNode text in node.ChildNodes)
                            {
                                if (text.NodeType == XmlNodeType.Element && text.Name.ToLower() == tryLang)
                                {
                                    return text.InnerText;
                                }
                            }
                        }
                    }
                }
                return key;
            });
        }

        /// <summary>
        /// The executable of a command: its first word, or its first quoted part.
        /// </summary>
        public string getExecutableName(string command)
        {
            string cmd = command.Trim();
            if (cmd.StartsWith("\""))
            {
                int quote = cmd.IndexOf('"', 1);
                return quote < 0 ? cmd.Substring(1) : cmd.Substring(1, quote - 1);
            }
            int space = cmd.IndexOf(' ');
            return space < 0 ? cmd : cmd.Substring(0, space);
        }

        /// <summary>
        /// The arguments of a command: all that follows its executable.
        /// </summary>
        public string getExecutableArguments(string command)
        {
            string cmd = command.Trim();
            int end = cmd.StartsWith("\"") ? cmd.IndexOf('"', 1) : cmd.IndexOf(' ');
            return end < 0 ? "" : cmd.Substring(end + 1).Trim();
        }

        /// <summary>
        /// A configured folder with its environment variables expanded, ending in a backslash.
        /// </summary>
        public string getExecutablePath(string path)
        {
            string folder = Environment.ExpandEnvironmentVariables(path);
            return folder.EndsWith("\\") ? folder : folder + "\\";
        }
    }
}
