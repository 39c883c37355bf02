using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GalroMex
{
    /// <summary>
    /// Client plumbing shared by the remote assistance services (text and voice; test, consumer
    /// and commercial): one SOAP contract, each at its own address and with its own copies of the
    /// exchanged types.
    /// </summary>
    [WebServiceBinding(Name = "ClientServicesSoap", Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public abstract class RemoteAssistClientServices : SoapHttpClientProtocol
    {
        /// <summary>
        /// XML namespace of the services and of the types they exchange.
        /// </summary>
        public const string ServiceNamespace = "http://www.hp.com/hpiswebservices";
    }

    /// <summary>
    /// The calls of the remote assistance services, typed with the exchanged types of one service.
    /// </summary>
    public abstract class RemoteAssistClientServices<TSRData, TResultSubmitSR, TSRForUniqueIDResult> : RemoteAssistClientServices
    {
        /// <summary>
        /// Opens a service request; the result holds its id or an error code.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/SubmitSR", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public TResultSubmitSR SubmitSR(string firstName, string lastName, string uniqueID, string phone, string altPhone,
            string email, string country, string language, string computerModel, string serialNumber, string productNumber,
            string category, string problemDescription, string reserved1, string reserved2, TSRData[] data,
            string productLine, bool reservedFlag)
        {
            object[] results = Invoke("SubmitSR", new object[] { firstName, lastName, uniqueID, phone, altPhone,
                email, country, language, computerModel, serialNumber, productNumber,
                category, problemDescription, reserved1, reserved2, data,
                productLine, reservedFlag });
            return (TResultSubmitSR)results[0];
        }

        /// <summary>
        /// Service requests still open for the system.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/GetOpenSRsForUniqueID", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public TSRForUniqueIDResult[] GetOpenSRsForUniqueID(string uniqueID)
        {
            object[] results = Invoke("GetOpenSRsForUniqueID", new object[] { uniqueID });
            return (TSRForUniqueIDResult[])results[0];
        }

        /// <summary>
        /// Withdraws an open service request of the system.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/WithdrawSR", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public void WithdrawSR(string caseID, string uniqueID)
        {
            Invoke("WithdrawSR", new object[] { caseID, uniqueID });
        }
    }

    /// <summary>
    /// One block of data sent with a service request.
    /// </summary>
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public abstract class RemoteAssistSRData<TSRDataType>
    {
        /// <summary>
        /// Kind of data.
        /// </summary>
        public TSRDataType type { get; set; }

        /// <summary>
        /// The data, as text.
        /// </summary>
        public string data { get; set; }
    }

    /// <summary>
    /// Answer to SubmitSR: an empty error and the request id, or an error code.
    /// </summary>
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public abstract class RemoteAssistResultSubmitSR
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
    [XmlType(Namespace = RemoteAssistClientServices.ServiceNamespace)]
    public abstract class RemoteAssistSRForUniqueIDResult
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
