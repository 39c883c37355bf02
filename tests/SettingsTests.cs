using System;
using System.Globalization;
using System.Threading;
using GalroMex;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// csSettings as the pages call it: the settings store that the support library writes, and the
    /// translation file beside the program.
    /// </summary>
    public class SettingsTests
    {
        private readonly csSettings settings = new csSettings();

        [Fact]
        public void ScheduleSetThroughTheLibraryReadsBackThroughTheSettings()
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey store = hklm.CreateSubKey(ActiveSupportLibrary.SettingsKey))
            {
                foreach (string name in store.GetValueNames())
                {
                    store.DeleteValue(name);
                }
            }
            // Never set: the Settings page selects "Daily" and parses the tune-up frequency.
            Assert.Equal("Daily", settings.hcFrequency);
            Assert.Equal(0, Convert.ToInt32(settings.getTuneUpFrequency()));

            ActiveSupportLibrary asl = new ActiveSupportLibrary();
            asl.setHCFrequency("TUE");
            asl.setHCTime("3");
            asl.setSFTuneUpSchedule("2", "5", "14");

            Assert.Equal("TUE", settings.hcFrequency);
            Assert.Equal("3", settings.hcRunTime);
            Assert.Equal("2", settings.getTuneUpFrequency());
            Assert.Equal("5", settings.getTuneUpTime());
            Assert.Equal("14", settings.getTuneUpDay());
        }

        [Fact]
        public void TranslationKeepsItsMarkupOnlyWhenAskedFor()
        {
            // RestartPrompt replaces the <DNT>...</DNT> span of the text with the minutes left.
            string markup = settings.getResourceTranslationXML("MESS_RESTART2");
            int start = markup.IndexOf("<DNT>");
            Assert.True(start >= 0 && markup.IndexOf("</DNT>") > start + "<DNT>".Length, markup);

            Assert.Equal("Your computer restarts in 10 minutes", settings.getResourceTranslation("MESS_RESTART2"));
        }

        [Fact]
        public void MissingKeyGivesTheKeyBack()
        {
            // Not even an XML name: the Settings page passes the task's name.
            Assert.Equal("PC Health Analysis", settings.getResourceTranslation("PC Health Analysis"));
        }

        [Fact]
        public void LanguageMissingFromTheTranslationsFallsBackToEnglish()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("en", settings.getAslLanguage());
                Assert.Equal("Yes", settings.getResourceTranslation("COMMON_Yes"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void LaunchResourceTellsWhetherTheProgramStarted()
        {
            // LimitedSpecifications hands the path in quotes.
            Assert.Equal(HPSFSession.ResourceResultEnum.Success, settings.launchResource("\"/bin/true\"", ""));
            Assert.Equal(HPSFSession.ResourceResultEnum.LaunchFailed, settings.launchResource("/no/such/program", ""));
        }
    }
}
