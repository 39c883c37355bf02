using System;

namespace Configurator
{
    /// <summary>
    /// The Maintain section of the product configuration.
    /// </summary>
    public class Maintain
    {
        /// <summary>
        /// Settings of the health analysis.
        /// </summary>
        public class Analysis
        {
            /// <summary>Scan type of the analysis run for assistance; "0" for none.</summary>
            public string GAScanType { get; set; }

            /// <summary>Hours after which the analysis for assistance runs again.</summary>
            public string GAScanFreq { get; set; }

            /// <summary>How long to wait for the SoftPaq installer.</summary>
            public string ACTimeout { get; set; }

            /// <summary>How long to wait for the HPU installer.</summary>
            public string HPUTimeout { get; set; }
        }

        /// <summary>
        /// Settings of the tune-up.
        /// </summary>
        public class Tuneup
        {
            /// <summary>
            /// The tasks of the tune-up.
            /// </summary>
            public class Resources
            {
                /// <summary>
                /// One task of the tune-up.
                /// </summary>
                public class Resource
                {
                    /// <summary>Name of the task's troubleshoot resource.</summary>
                    public string Name { get; set; }

                    /// <summary>"1" when the task runs by default.</summary>
                    public string Enabled { get; set; }
                }

                /// <summary>All the tasks.</summary>
                public Resource[] ResourceList { get; set; }
            }

            /// <summary>The tasks of the tune-up.</summary>
            public Resources ResourcesSection { get; set; }
        }

        /// <summary>Settings of the health analysis.</summary>
        public Analysis AnalysisSection { get; set; }

        /// <summary>Settings of the tune-up.</summary>
        public Tuneup TuneupSection { get; set; }
    }
}
