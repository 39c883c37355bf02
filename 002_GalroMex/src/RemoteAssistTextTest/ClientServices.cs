using System;

namespace GalroMex.RemoteAssistTextTest
{
    /// <summary>
    /// Client of the remote assistance text service.
    /// </summary>
    public partial class ClientServices : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
    }
}
