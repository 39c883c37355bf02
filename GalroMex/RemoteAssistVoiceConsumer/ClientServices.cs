using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace GalroMex.RemoteAssistVoiceConsumer
{
    /// <summary>
    /// Client of the remote assistance voice service.
    /// </summary>
    public partial class ClientServices : RemoteAssistClientServices<SRData, ResultSubmitSR, SRForUniqueIDResult>
    {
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
