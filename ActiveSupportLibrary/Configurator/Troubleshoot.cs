using System;
using System.Collections.Generic;

namespace Configurator
{
    /// <summary>
    /// The Troubleshoot section of the product configuration.
    /// </summary>
    public class Troubleshoot
    {
        /// <summary>
        /// A tool, page or link that the troubleshooting area can launch.
        /// </summary>
        public class Resource
        {
            /// <summary>Name the resource is looked up by.</summary>
            public string Name { get; set; }

            /// <summary>Localization key of the title.</summary>
            public string Title { get; set; }

            /// <summary>Localization key of the description.</summary>
            public string Description { get; set; }

            /// <summary>Kind of the resource, e.g. "Custom".</summary>
            public string Type { get; set; }

            /// <summary>"1" when the resource has its own UI, else "0".</summary>
            public string CustomUI { get; set; }

            /// <summary>Folder of the executable; empty for the Resources folder of the application.</summary>
            public string Path { get; set; }

            /// <summary>Executable and arguments, or a web or help address.</summary>
            public string Command { get; set; }

            /// <summary>Longest run in seconds; empty for none.</summary>
            public string Duration { get; set; }

            /// <summary>Whether the resource restarts the computer.</summary>
            public string Reboot { get; set; }

            /// <summary>Whether the user must confirm before the run.</summary>
            public string Confirmation { get; set; }

            /// <summary>Icon shown beside the resource, e.g. "Tip".</summary>
            public string IconType { get; set; }

            /// <summary>Names of the support categories the resource is listed under.</summary>
            public List<string> Categories { get; set; }
        }

        /// <summary>All the resources of the section.</summary>
        public Resource[] Resources { get; set; }

        /// <summary>
        /// Returns the resource of the given name, or null if there is none.
        /// </summary>
        public Resource getResource(string name)
        {
            foreach (Resource resource in Resources)
            {
                if (resource.Name == name)
                {
                    return resource;
                }
            }
            return null;
        }
    }
}
