// Stand-in for hpCASL, the vendor's firmware access library (a device, not rebuilt here).
// It keeps the firmware's Warranty field in a file named by the environment variable HPCASL_STORE.
// A value of the form "legacy:<path>" makes it a legacy firmware: its Warranty field keeps only its
// first 10 characters and reads back "00" as its last pair.
using System;
using System.IO;
using System.Xml;

namespace hpCASL
{
    public enum enReturnCode
    {
        CASL_SUCCESS = 0,
        CASL_ERR_FATAL = 1
    }

    public interface IhpCaslDiagnostics
    {
        enReturnCode Get(ref XmlDocument doc);
        enReturnCode Set(XmlDocument doc);
    }

    public class ChpCaslDiagnostics : IhpCaslDiagnostics
    {
        private const string Namespace = "schemas-hp-com.casl";
        private const string LegacyPrefix = "legacy:";

        private readonly string store;
        private readonly bool legacy;

        public ChpCaslDiagnostics()
        {
            store = Environment.GetEnvironmentVariable("HPCASL_STORE") ?? "";
            legacy = store.StartsWith(LegacyPrefix, StringComparison.Ordinal);
            if (legacy)
            {
                store = store.Substring(LegacyPrefix.Length);
            }
        }

        /// <summary>
        /// Answers a GetDiagsDataOutput document holding the stored Warranty field
        /// </summary>
        public enReturnCode Get(ref XmlDocument doc)
        {
            if (store == "" || !File.Exists(store))
            {
                return enReturnCode.CASL_ERR_FATAL;
            }

            doc.LoadXml("<GetDiagsDataOutput xmlns=\"" + Namespace + "\"><Output><Data><Warranty/></Data></Output></GetDiagsDataOutput>");
            doc.GetElementsByTagName("Warranty", Namespace)[0].InnerText = File.ReadAllText(store).Trim();
            return enReturnCode.CASL_SUCCESS;
        }

        /// <summary>
        /// Stores the Warranty value of a SetDiagsDataInput document
        /// </summary>
        public enReturnCode Set(XmlDocument doc)
        {
            XmlNodeList nodes = doc.GetElementsByTagName("Warranty", Namespace);
            if (store == "" || nodes.Count == 0)
            {
                return enReturnCode.CASL_ERR_FATAL;
            }

            string value = nodes[0].InnerText;
            if (legacy)
            {
                value = value.Substring(0, Math.Min(10, value.Length)) + "00";
            }

            File.WriteAllText(store, value);
            return enReturnCode.CASL_SUCCESS;
        }
    }
}
