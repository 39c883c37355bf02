using System;

namespace GARRIRAConfigReader
{
    /// <summary>
    /// Reads the product configuration file.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// Reads the configuration.
        /// </summary>
        public ConfigHelper()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the configuration, from the file again when reload is true.
        /// </summary>
        public ConfigHelper(bool reload)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Maintain section.
        /// </summary>
        public Configurator.Maintain getMaintainProperties()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Troubleshoot section.
        /// </summary>
        public Configurator.Troubleshoot getTroubleshootProperties()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Warranty section.
        /// </summary>
        public Configurator.Warranty getWarrantyProperties()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Learn section.
        /// </summary>
        public Configurator.Learn getLearnProperties()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The text of a localization key in the given language.
        /// </summary>
        public string getLocalization(string key, string language)
        {
            throw new NotImplementedException();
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
