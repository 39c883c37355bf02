using System;

namespace GalroMex.RemoteAssistVoiceCommercial
{
    /// <summary>
    /// Client of the remote assistance voice service.
    /// </summary>
    public partial class ClientServices : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
    }
}
