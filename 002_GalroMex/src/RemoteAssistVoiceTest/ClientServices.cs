using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace GalroMex.RemoteAssistVoiceTest
{
    /// <summary>
    /// Client of the remote assistance voice service.
    /// </summary>
    public partial class ClientServices : RemoteAssistClientServices<SRData, ResultSubmitSR, SRForUniqueIDResult>
    {
        /// <summary>
        /// Client on the test server of the settings.
        /// </summary>
        public ClientServices()
        {
            Url = new csSettings().getRaPhoneTestServer();
        }
    }

    /// <summary>
    /// One block of data sent with a service request.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "2.0.50727.3074")]
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public partial class SRData
    {
        /// <summary>
        /// Kind of data.
        /// </summary>
        public SRDataType type { get; set; }

        /// <summary>
        /// The data, as text.
        /// </summary>
        public string data { get; set; }
    }

    /// <summary>
    /// Answer to SubmitSR: an empty error and the request id, or an error code.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "2.0.50727.3074")]
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public partial class ResultSubmitSR
    {
        /// <summary>
        /// Error code, empty on success.
        /// </summary>
        public string error { get; set; }

        /// <summary>
        /// Id of the new service request.
        /// </summary>
        public string SRid { get; set; }
    }

    /// <summary>
    /// An open service request of the system.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "2.0.50727.3074")]
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public partial class SRForUniqueIDResult
    {
        /// <summary>
        /// Id of the request.
        /// </summary>
        public string CaseID { get; set; }

        /// <summary>
        /// "category:description" of the problem.
        /// </summary>
        public string ProblemDesc { get; set; }

        /// <summary>
        /// When the request was opened.
        /// </summary>
        public DateTime created { get; set; }

        /// <summary>
        /// Status of the request ("New" until an agent takes it).
        /// </summary>
        public string statusName { get; set; }
    }
}
