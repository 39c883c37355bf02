/*
 * Runs the remote assistance client end to end against a SupportRequestServer hosted in the test
 * process. The constructor picks a free loopback port, starts the server on it and writes that
 * server's ClientServices URL into the RAChatTestServer setting, and Dispose stops the server and
 * removes the setting again. The test submits a request, reads it back as the only open request
 * for the unique ID, then withdraws it and checks that nothing stays open.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GalroMex.RemoteAssistTextTest;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using Microsoft.Win32;
using RemoteAssistServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The assistant's remote assistance client, pointed by the settings at the support-request stand-in
    /// that each test starts on a free port.
    /// </summary>
    public class RemoteAssistTests : IDisposable
    {
        private const string UniqueID = "PN1S9";
        private readonly SupportRequestServer server;

        public RemoteAssistTests()
        {
            // Binding to port 0 lets the operating system choose a free port; the probe is stopped
            // at once so the server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new SupportRequestServer(port);
            server.Start();
            // The URL carries the port just chosen, so the client reaches this test's server
            // rather than a fixed address.
            ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.SettingsKey, "RAChatTestServer", "http://localhost:" + port + "/RemoteAssist/TextTest/ClientServices.asmx");
        }

        public void Dispose()
        {
            server.Stop();
            // HKLM is opened through its 32-bit registry view, and the true passed to OpenSubKey
            // asks for the write access that DeleteValue needs.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey settings = hklm.OpenSubKey(ActiveSupportLibrary.SettingsKey, true))
            {
                // With false as the second argument, no exception is thrown when the value is
                // already absent.
                settings.DeleteValue("RAChatTestServer", false);
            }
        }

        [Fact]
        public void SubmittedRequestIsOpenUntilWithdrawn()
        {
            ClientServices client = new ClientServices();
            ResultSubmitSR result = client.SubmitSR("Ann", "Lee", UniqueID, "555-1234", "", "ann@example.com", "US", "en", "Model", "S9", "PN1",
                SupportCategories.Performance.ToString(), "Runs slowly", null, null,
                new SRData[] { new SRData { type = SRDataType.assetAgent, data = "<EMPTY>Log not collected</EMPTY>" } }, "PL", false);
            // An empty error string marks a successful submission.
            Assert.Equal("", result.error);

            SRForUniqueIDResult open = Assert.Single(client.GetOpenSRsForUniqueID(UniqueID));
            Assert.Equal(result.SRid, open.CaseID);
            // The description joins the category name and the problem text with a colon, e.g.
            // "Performance" and "Runs slowly" give "Performance:Runs slowly".
            Assert.Equal("Performance:Runs slowly", open.ProblemDesc);

            client.WithdrawSR(open.CaseID, UniqueID);
            // A null answer is replaced by an empty array, so Assert.Empty covers both a null and
            // an empty list of open requests.
            Assert.Empty(client.GetOpenSRsForUniqueID(UniqueID) ?? new SRForUniqueIDResult[0]);
        }
    }
}
