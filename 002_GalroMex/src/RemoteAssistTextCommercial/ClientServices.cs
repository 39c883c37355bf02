using System;

namespace GalroMex.RemoteAssistTextCommercial
{
    /// <summary>
    /// Client of the remote assistance text service.
    /// </summary>
    public partial class ClientServices : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
    }
}
