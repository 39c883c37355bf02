using System;
using System.CodeDom.Compiler;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GalroMex.RemoteAssistVoiceConsumer
{
    /// <summary>
    /// Client of the remote assistance voice service.
    /// </summary>
    public partial class ClientServices : RemoteAssistClientServices
    {
        /// <summary>
        /// Opens a service request; the result holds its id or an error code.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/SubmitSR", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public ResultSubmitSR SubmitSR(string firstName, string lastName, string uniqueID, string phone, string altPhone,
            string email, string country, string language, string computerModel, string serialNumber, string productNumber,
            string category, string problemDescription, string reserved1, string reserved2, SRData[] data,
            string productLine, bool reservedFlag)
        {
            object[] results = Invoke("SubmitSR", new object[] { firstName, lastName, uniqueID, phone, altPhone,
                email, country, language, computerModel, serialNumber, productNumber,
                category, problemDescription, reserved1, reserved2, data,
                productLine, reservedFlag });
            return (ResultSubmitSR)results[0];
        }

        /// <summary>
        /// Service requests still open for the system.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/GetOpenSRsForUniqueID", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public SRForUniqueIDResult[] GetOpenSRsForUniqueID(string uniqueID)
        {
            object[] results = Invoke("GetOpenSRsForUniqueID", new object[] { uniqueID });
            return (SRForUniqueIDResult[])results[0];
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
