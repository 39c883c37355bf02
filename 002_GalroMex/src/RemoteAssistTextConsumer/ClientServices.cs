using System;

namespace GalroMex.RemoteAssistTextConsumer
{
    /// <summary>
    /// Client of the remote assistance text service.
    /// </summary>
    public partial class ClientServices : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
    }
}
