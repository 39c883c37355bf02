using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace GalroMex.RemoteAssistTextTest
{
    /// <summary>
    /// Client of the remote assistance text service.
    /// </summary>
    public partial class ClientServices : RemoteAssistClientServices<SRData, ResultSubmitSR, SRForUniqueIDResult>
    {
        /// <summary>
        /// Client on the test server of the settings.
        /// </summary>
        public ClientServices()
        {
            Url = new csSettings().getRaChatTestServer();
        }
    }

    /// <summary>
    /// One block of data sent with a service request.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "2.0.50727.3074")]
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public partial class SRData : RemoteAssistSRData<SRDataType>
    {
    }

    /// <summary>
    /// Answer to SubmitSR: an empty error and the request id, or an error code.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "2.0.50727.3074")]
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public partial class ResultSubmitSR : RemoteAssistResultSubmitSR
    {
    }

    /// <summary>
    /// An open service request of the system.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "2.0.50727.3074")]
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public partial class SRForUniqueIDResult : RemoteAssistSRForUniqueIDResult
    {
    }
}
