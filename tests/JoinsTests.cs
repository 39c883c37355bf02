/*
 * Writes uninstall entries tagged with a random suffix into the local machine registry, builds
 * SoftwareItems, and compares only the tagged entries in its three lists. Dispose deletes every
 * uninstall subkey whose name starts with the tag, so entries written by a failed test are removed
 * as well.
 */
using System;
using System.Linq;
using GalroMex.Classes.SystemInfo;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Software tab's three lists, read by SoftwareItems from the uninstall entries in the
    /// (Mono) registry.
    /// </summary>
    public class JoinsTests : IDisposable
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private readonly string tag = Guid.NewGuid().ToString("N");

        private void add(string key, string name, string publisher, string version, bool systemComponent)
        {
            using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(Uninstall + "\\" + tag + key))
            {
                // The tag is appended to DisplayName so mine can pick out these entries among the
                // real ones. A null argument leaves that value absent altogether.
                if (name != null) entry.SetValue("DisplayName", name + " " + tag);
                if (publisher != null) entry.SetValue("Publisher", publisher);
                if (version != null) entry.SetValue("DisplayVersion", version);
                if (systemComponent) entry.SetValue("SystemComponent", 1);
            }
        }

        public void Dispose()
        {
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(Uninstall, true))
            {
                foreach (string key in uninstall.GetSubKeyNames().Where(k => k.StartsWith(tag)))
                {
                    uninstall.DeleteSubKeyTree(key);
                }
            }
        }

        private string[] mine(System.Collections.Generic.IEnumerable<SoftwareItem> list)
        {
            // Each entry is reduced to "name|publisher|version" with the tag stripped, so the
            // result can be compared with the expected strings.
            return list.Where(i => i.DisplayName.EndsWith(tag)).Select(i => i.DisplayName.Replace(" " + tag, "") + "|" + i.Publisher + "|" + i.AppVersion).ToArray();
        }

        [Fact]
        public void ProgramsAreSplitIntoVendorMicrosoftAndOthersWithoutHotfixesOrNamelessEntries()
        {
            add("1", "HP Support Assistant", "HP Inc.", "8.1", false);
            add("2", "Microsoft Office", "Microsoft Corporation", "16.0", false);
            // With no publisher and no version, this entry is expected in the other-software list
            // with dash placeholders for both values.
            add("3", "Editor", null, null, false);
            // The SystemComponent entry (4) and the nameless entry (5) are expected to be missing
            // from all three lists.
            add("4", "Security Update", "Example", "1", true);
            add("5", null, "Example", "1", false);

            SoftwareItems items = new SoftwareItems();

            // The vendor entry's publisher is expected to come back as the value shown here, not
            // as the name that was written, and Microsoft Corporation is expected as "Microsoft".
            Assert.Equal(new[] { "HP Support Assistant|Velvito-Calmelix|8.1" }, mine(items.HPSoftwareList));
            Assert.Equal(new[] { "Microsoft Office|Microsoft|16.0" }, mine(items.MSSoftwareList));
            Assert.Equal(new[] { "Editor|--------|-----" }, mine(items.SoftwareList));
        }
    }
}
