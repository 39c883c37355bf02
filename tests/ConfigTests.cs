/*
 * Checks the shipped configuration file through ConfigHelper and ContactHelper. The tests cover
 * resource lookup and launch paths, cross-references between sections, the categories and pages
 * each resource must use, contact services for the stored country, and the fallback order for
 * localized text. The contact test changes the persistent country setting and restores it before
 * it ends.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Configurator;
using GARRIRAConfigReader;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reads the configuration file shipped beside the assistant, as its pages and /R do.
    /// </summary>
    public class ConfigTests
    {
        private readonly ConfigHelper config = new ConfigHelper(true);

        [Fact]
        public void ResourceIsFoundByNameAsSlashRLaunchesIt()
        {
            Troubleshoot.Resource resource = config.getTroubleshootProperties().getResource("FlushDNS");

            Assert.Equal("Custom", resource.Type);
            Assert.Equal("0", resource.CustomUI);
            // The full launch path is the expanded Path of the resource followed by the executable
            // name taken from Command; the rest of Command forms the arguments.
            Assert.Equal(Environment.ExpandEnvironmentVariables(@"%windir%\System32\") + "ipconfig.exe",
                config.getExecutablePath(resource.Path) + config.getExecutableName(resource.Command));
            Assert.Equal("/flushdns", config.getExecutableArguments(resource.Command));
            Assert.Equal("Clear the name cache", config.getLocalization(resource.Title, "en"));
            Assert.Null(config.getTroubleshootProperties().getResource("flushdns"));
        }

        [Fact]
        public void ShippedNamesMeetTheirReaders()
        {
            Troubleshoot troubleshoot = config.getTroubleshootProperties();
            // Every tune-up task and the Learn MoreInfo entry must name an existing troubleshoot
            // resource, or that task cannot be launched.
            foreach (Maintain.Tuneup.Resources.Resource task in config.getMaintainProperties().TuneupSection.ResourcesSection.ResourceList)
            {
                Assert.NotNull(troubleshoot.getResource(task.Name));
            }
            Assert.NotNull(troubleshoot.getResource(config.getLearnProperties().MoreInfo));
            string[] used = troubleshoot.Resources.SelectMany(r => r.Categories).ToArray();
            foreach (string category in used)
            {
                // Each category must be a SupportCategories member name; the failure message shows
                // the offending category.
                Assert.True(Enum.IsDefined(typeof(SupportCategories), category), category);
            }
            // Each listed page must be used as a category by at least one resource.
            foreach (string page in new[] { "GenSpecifications", "SystemErrors", "Performance", "Software", "Graphic", "Audio",
                "HardDiskDrive", "HardwareOpticalDrives", "FlashMediaReader", "BackupRecovery", "Networking", "Accessories",
                "Keyboard", "Printing", "Power", "eMechanical", "eNonTechRegWarrantyServices" })
            {
                Assert.Contains(page, used);
            }
        }

        [Fact]
        public void ContactServicesFollowTheStoredCountry()
        {
            // The country setting is persistent and shared with the program, so it is saved here
            // and written back in the finally block.
            string saved = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "Country", "");
            try
            {
                new ActiveSupportLibrary().setHPSFCountry("US");
                ArrayList services = new ContactHelper().getContactServices();
                // First throws if the US configuration has no HPRemote_voice service.
                ServiceProperties voice = services.Cast<ServiceProperties>().First(s => s.ServiceName == "HPRemote_voice");
                Assert.Equal("3", voice.Type);
                Assert.NotEmpty(voice.Phones);
                Assert.StartsWith("http://localhost:", voice.RAServiceURL);
                // The configured path has Windows separators, which Mono reads only with MONO_IOMAP.
                string disclaimer = new ContactHelper().loadDiscFilename(voice.ServiceName, voice.CountryCode);
                Assert.NotEmpty(File.ReadAllText(disclaimer.Replace('\\', Path.DirectorySeparatorChar)));

                // No Country entry has code "zz", so the service list must come back empty.
                new ActiveSupportLibrary().setHPSFCountry("zz");
                Assert.Empty(new ContactHelper().getContactServices());
            }
            finally
            {
                ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.SettingsKey, "Country", saved);
            }
        }

        [Fact]
        public void LocalizationFallsBackToEnglishThenToTheKey()
        {
            // For "fr-CA" the English text is returned; an unknown key is returned unchanged, and
            // null gives "".
            Assert.Equal("Clear the name cache", config.getLocalization("TS_FlushDNS_T", "fr-CA"));
            Assert.Equal("TS_Missing_T", config.getLocalization("TS_Missing_T", "en"));
            Assert.Equal("", config.getLocalization(null, "en"));
        }
    }
}
