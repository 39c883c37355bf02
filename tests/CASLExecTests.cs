/*
 * Runs CASLExec.exe as a separate mono process with its environment redirected into a fresh
 * temporary folder for each test. Run writes the store file, starts the process with the given
 * arguments and returns the low byte of its exit code. The helpers then inspect the outcome:
 * Stored reads the store back, SavedDate reads the date file saved under the redirected HOME, and
 * InvalidMark reads the Invalid value from Mono's file-based registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using hpCASL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built CASLExec.exe under Mono against its own firmware store, HOME and registry.
    /// </summary>
    public class CASLExecTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own uniquely named
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "caslexec-" + Guid.NewGuid().ToString("N"));
        private readonly string store;

        public CASLExecTests()
        {
            Directory.CreateDirectory(dir);
            store = Path.Combine(dir, "store");
        }

        public void Dispose()
        {
            // A recursive delete removes the store together with the home and registry folders the
            // process created.
            Directory.Delete(dir, true);
        }

        private int Run(string stored, bool legacy, params string[] args)
        {
            File.WriteAllText(store, stored);
            // Arguments are joined with single spaces and are not quoted, so each one must be a
            // single token.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CASLExec.exe") + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false
            };
            info.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
            // Removing XDG_DATA_HOME makes local application data fall back to HOME/.local/share,
            // which is where SavedDate looks.
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            // With MONO_IOMAP set to "all", Mono maps backslash paths and ignores case in file
            // names for the child process.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            // The "legacy:" prefix is how these tests select legacy firmware behaviour; the rest
            // of the value is the store path.
            info.EnvironmentVariables["HPCASL_STORE"] = (legacy ? "legacy:" : "") + store;
            using (Process process = Process.Start(info))
            {
                // A hung process is killed after 60 seconds and the test fails with a timeout
                // instead of blocking.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("CASLExec did not end");
                }
                // Only the low byte is compared, matching a Unix exit status, so an exit of -1 is
                // seen as 255.
                return process.ExitCode & 0xFF;
            }
        }

        private string Stored => File.ReadAllText(store);

        private string SavedDate => File.ReadAllText(Path.Combine(dir, "home", ".local", "share", "MellaDor", "HP Support Framework", "Warranty", "HPCASL.dat"));

        private string InvalidMark
        {
            get
            {
                string registry = Path.Combine(dir, "registry");
                // Mono keeps each registry key as a folder holding a values.xml file. The key is
                // found by a lower-case path segment, and null is returned when the key was never
                // written.
                string values = Directory.Exists(registry)
                    ? Directory.GetFiles(registry, "values.xml", SearchOption.AllDirectories).FirstOrDefault(f => f.Contains("mellador" + Path.DirectorySeparatorChar + "caslexec"))
                    : null;
                if (values == null)
                {
                    return null;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(values);
                return doc.SelectSingleNode("/values/value[@name='Invalid']")?.InnerText;
            }
        }

        /// <summary>
        /// One modern case and one legacy case; argument "1" reads the store and saves the date it
        /// holds.
        /// </summary>
        [Theory]
        [InlineData("313330333231", false, "20130321")]
        [InlineData("303332313300", true, "20030321")]
        public void ReadSavesTheFirmwareDate(string stored, bool legacy, string expected)
        {
            Assert.Equal(0, Run(stored, legacy, "1"));
            Assert.Equal(expected, SavedDate);
        }

        [Fact]
        public void WriteStoresTheDateOnModernFirmware()
        {
            // Argument "2" followed by a date writes that date into the store.
            Assert.Equal(0, Run("303030303030", false, "2", "20130321"));
            Assert.Equal("313330333231", Stored);
            Assert.Null(InvalidMark);
        }

        [Fact]
        public void WriteOnLegacyFirmwareMarksALostYear()
        {
            // On legacy firmware 2013 is not kept as written: the store ends as in the legacy read
            // case, which reads back as 20030321, and that date is recorded as the Invalid mark.
            Assert.Equal(0, Run("303030303000", true, "2", "20130321"));
            Assert.Equal("303332313300", Stored);
            Assert.Equal("20030321", InvalidMark);
        }

        [Fact]
        public void WriteOnLegacyFirmwareKeepsADateOfItsDecade()
        {
            // 2005 survives the legacy write unchanged, so no Invalid mark is written.
            Assert.Equal(0, Run("303030303000", true, "2", "20050321"));
            Assert.Equal("303332313500", Stored);
            Assert.Null(InvalidMark);
        }

        [Fact]
        public void BadArgumentsLeaveTheStoreAlone()
        {
            // With no arguments the process exits with -1, and with a non-date argument it exits
            // with CASL_ERR_FATAL. The store is unchanged in both cases.
            Assert.Equal(-1 & 0xFF, Run("313330333231", false));
            Assert.Equal("313330333231", Stored);
            Assert.Equal((int)enReturnCode.CASL_ERR_FATAL, Run("313330333231", false, "2", "x"));
            Assert.Equal("313330333231", Stored);
        }
    }
}
