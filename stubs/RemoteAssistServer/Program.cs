// Stand-in for the vendor's support-request web service and its chat page (vendor hosts, not rebuilt here).
// One small HTTP server on this machine, http://localhost:<port>/ (8731 unless the start command names a port):
// - a POST at any path is the SOAP 1.1 service (document/literal, namespace http://www.hp.com/hpiswebservices)
//   that the assistant's RemoteAssist* clients call: SubmitSR opens a case and answers its id,
//   GetOpenSRsForUniqueID lists the open cases of a unique id with ProblemDesc "<category>:<text>",
//   WithdrawSR removes a case. Each path is one service with its own cases, as the vendor's services are.
// - any path ending in /Chat is the chat page of a case (?caseid=<id>): it shows the case and its messages
//   and takes new ones. The agent's side is the same page with &agent=1; the first agent message marks the
//   case "Assigned" (statusName, "New" before). The page reloads itself when the conversation changes.
// The cases live in memory while the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace RemoteAssistServer
{
    public class Program
    {
        /// <summary>
        /// Port of the server when the start command names none.
        /// </summary>
        public const int DefaultPort = 8731;

        /// <summary>
        /// RemoteAssistServer.exe [port]: serves until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            new SupportRequestServer(port).Start();
            Console.WriteLine("Support-request service and chat page on http://localhost:" + port + "/ (Ctrl+C stops)");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The support-request service and the chat page, on one HTTP listener.
    /// </summary>
    public class SupportRequestServer
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNamespace = "http://www.hp.com/hpiswebservices";

        private class Case
        {
            public string Service;
            public string UniqueID;
            public string CaseID;
            public string ProblemDesc;
            public string Customer;
            public DateTime Created;
            public bool Assigned;
            public List<string> Messages = new List<string>();
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Case> cases = new List<Case>();
        private int lastCaseID;

        /// <summary>
        /// A server for http://localhost:port/, not yet listening.
        /// </summary>
        public SupportRequestServer(int port)
        {
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        /// <summary>
        /// Starts listening; the requests are answered one after another on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(serve);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Stop()
        {
            listener.Close();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    if (context.Request.Url.AbsolutePath.EndsWith("/Chat", StringComparison.OrdinalIgnoreCase))
                    {
                        chat(context);
                    }
                    else
                    {
                        soap(context);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        answer(context.Response, 500, "text/plain", ex.Message);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void soap(HttpListenerContext context)
        {
            string service = context.Request.Url.AbsolutePath.ToLowerInvariant();
            XmlDocument request = new XmlDocument();
            request.XmlResolver = null;
            request.Load(context.Request.InputStream);
            XmlElement call = (XmlElement)request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
            string uniqueID = parameter(call, "uniqueID");
            StringBuilder result = new StringBuilder();
            switch (call.LocalName)
            {
                case "SubmitSR":
                    Case c = new Case();
                    c.Service = service;
                    c.UniqueID = uniqueID;
                    c.CaseID = (++lastCaseID).ToString();
                    c.ProblemDesc = parameter(call, "category") + ":" + parameter(call, "problemDescription");
                    c.Customer = parameter(call, "firstName") + " " + parameter(call, "lastName");
                    c.Created = DateTime.Now;
                    cases.Add(c);
                    result.Append("<SubmitSRResult><error></error><SRid>" + c.CaseID + "</SRid></SubmitSRResult>");
                    break;
                case "GetOpenSRsForUniqueID":
                    result.Append("<GetOpenSRsForUniqueIDResult>");
                    foreach (Case open in cases.FindAll(x => x.Service == service && x.UniqueID == uniqueID))
                    {
                        result.Append("<SRForUniqueIDResult><CaseID>" + open.CaseID + "</CaseID>");
                        result.Append("<ProblemDesc>" + SecurityElement.Escape(open.ProblemDesc) + "</ProblemDesc>");
                        result.Append("<created>" + XmlConvert.ToString(open.Created, XmlDateTimeSerializationMode.RoundtripKind) + "</created>");
                        result.Append("<statusName>" + (open.Assigned ? "Assigned" : "New") + "</statusName></SRForUniqueIDResult>");
                    }
                    result.Append("</GetOpenSRsForUniqueIDResult>");
                    break;
                case "WithdrawSR":
                    string caseID = parameter(call, "caseID");
                    cases.RemoveAll(x => x.Service == service && x.UniqueID == uniqueID && x.CaseID == caseID);
                    break;
                default:
                    answer(context.Response, 500, "text/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace
                        + "\"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown call " + SecurityElement.Escape(call.LocalName)
                        + "</faultstring></soap:Fault></soap:Body></soap:Envelope>");
                    return;
            }
            answer(context.Response, 200, "text/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace
                + "\"><soap:Body><" + call.LocalName + "Response xmlns=\"" + ServiceNamespace + "\">" + result
                + "</" + call.LocalName + "Response></soap:Body></soap:Envelope>");
        }

        private static string parameter(XmlElement call, string name)
        {
            XmlNode node = call.SelectSingleNode("*[local-name()='" + name + "']");
            return node == null ? "" : node.InnerText;
        }

        private void chat(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Case c = cases.Find(x => x.CaseID == request.QueryString["caseid"]);
            if (c == null)
            {
                answer(context.Response, 404, "text/html; charset=utf-8", "<html><body>No open case " + SecurityElement.Escape(request.QueryString["caseid"]) + "</body></html>");
                return;
            }
            bool agent = request.QueryString["agent"] == "1";
            if (request.HttpMethod == "POST")
            {
                string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string message = form.StartsWith("message=") ? Uri.UnescapeDataString(form.Substring(8).Replace('+', ' ')).Trim() : "";
                if (message.Length > 0)
                {
                    c.Messages.Add((agent ? "Agent" : c.Customer) + ": " + message);
                    c.Assigned |= agent;
                }
                context.Response.Redirect(request.Url.PathAndQuery);
                context.Response.Close();
                return;
            }
            if (request.QueryString["count"] != null)
            {
                answer(context.Response, 200, "text/plain", c.Messages.Count.ToString());
                return;
            }
            StringBuilder page = new StringBuilder("<html><head><title>Case " + c.CaseID + "</title></head><body>");
            page.Append("<h3>Case " + c.CaseID + ": " + SecurityElement.Escape(c.ProblemDesc) + "</h3>");
            page.Append(c.Assigned ? "" : "<p>Waiting for an agent.</p>");
            foreach (string message in c.Messages)
            {
                page.Append("<p>" + SecurityElement.Escape(message) + "</p>");
            }
            page.Append("<form method=\"post\"><input name=\"message\" size=\"60\"> <input type=\"submit\" value=\"Send\"></form>");
            page.Append("<script>setInterval(function(){var r=new XMLHttpRequest();r.open('GET',location.href+'&count=1',false);r.send();");
            page.Append("if(r.responseText!='" + c.Messages.Count + "')location.replace(location.href);},3000);</script></body></html>");
            answer(context.Response, 200, "text/html; charset=utf-8", page.ToString());
        }

        private static void answer(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            // the assistant's browser polls the chat page and must not answer from its cache
            response.Headers["Cache-Control"] = "no-cache";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
