using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace GalroMex
{
    /// <summary>
    /// Client plumbing shared by the remote assistance services (text and voice; test, consumer
    /// and commercial): one SOAP contract, each at its own address.
    /// </summary>
    [WebServiceBinding(Name = "ClientServicesSoap", Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public abstract class RemoteAssistClientServices : SoapHttpClientProtocol
    {
        /// <summary>
        /// XML namespace of the services and of the types they exchange.
        /// </summary>
        public const string ServiceNamespace = "http://www.hp.com/hpiswebservices";
    }
}
