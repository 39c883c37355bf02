/*
 * Tests how ActiveSupportLibrary reads the SystemInfoSI.xml inventory under LogPath. A well-formed
 * file means no new scan is needed and its fields fill HPSystemInformation, while a missing or
 * malformed file calls for a scan and gives empty strings. The constructor keeps the text of any
 * existing file, and Dispose writes it back, or deletes the test's file when there was none
 * before, so the machine's own inventory survives the tests.
 */
using System;
using System.IO;
using HP.ActiveSupportLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reads the system inventory (SystemInfoSI.xml) that each test writes where the library keeps it.
    /// </summary>
    public class SystemInfoTests : IDisposable
    {
        private readonly string file = ActiveSupportLibrary.LogPath + "SystemInfoSI.xml";
        private readonly string saved;

        public SystemInfoTests()
        {
            // The tests write into LogPath, which may not exist yet.
            Directory.CreateDirectory(ActiveSupportLibrary.LogPath);
            // Null records that no inventory existed, which tells Dispose to delete instead of
            // restore.
            saved = File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public void Dispose()
        {
            if (saved != null)
            {
                File.WriteAllText(file, saved);
            }
            else
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void InventoryGivesTheIdentityOfTheComputer()
        {
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><HPAsset-Lite>"
                + "<Win32_ComputerSystem><Model>Model 15</Model><SystemFamily>Family 1</SystemFamily><SystemSKUNumber>AB1#XY</SystemSKUNumber></Win32_ComputerSystem>"
                + "<Win32_ComputerSystemProduct><IdentifyingNumber>  S9  </IdentifyingNumber><Name>Product 15</Name></Win32_ComputerSystemProduct>"
                + "</HPAsset-Lite>");
            ActiveSupportLibrary api = new ActiveSupportLibrary();

            Assert.False(api.isSystemInfoScanNeeded());
            HPSystemInformation info = api.getSystemInformation();
            Assert.Equal("Product 15", info.ProductName);
            // ProductNumber is expected to come from SystemSKUNumber under Win32_ComputerSystem.
            Assert.Equal("AB1#XY", info.ProductNumber);
            // The serial number is written with spaces around it, so the expected "S9" shows that
            // the value is trimmed.
            Assert.Equal("S9", info.SerialNumber);
            Assert.Equal("Family 1", info.PsgProductFamily);
            Assert.Equal("Model 15", info.ComputerModel);
        }

        [Fact]
        public void MissingOrUnreadableInventoryIsScannedAgainAndGivesEmptyValues()
        {
            ActiveSupportLibrary api = new ActiveSupportLibrary();
            // The file is deleted after the library object is created, so the check reflects the
            // file as it is at the time of the call.
            File.Delete(file);
            Assert.True(api.isSystemInfoScanNeeded());

            // The elements are left unclosed, so the XML is malformed, and this counts as needing
            // a scan just like a missing file.
            File.WriteAllText(file, "<HPAsset-Lite><Win32_ComputerSystem>");
            Assert.True(api.isSystemInfoScanNeeded());
            HPSystemInformation info = api.getSystemInformation();
            Assert.Equal("", info.ProductName);
            Assert.Equal("", info.ProductNumber);
            Assert.Equal("", info.SerialNumber);
        }
    }
}
