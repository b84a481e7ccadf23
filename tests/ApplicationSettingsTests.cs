/*
 * Checks that the application's stored settings come back unchanged after a save and load. It also
 * checks that Load falls back to fixed defaults when nothing is stored or when the stored file no
 * longer holds XML. Each test instance points XDG_DATA_HOME at its own new temporary folder in the
 * constructor. Dispose restores the earlier value and deletes that folder, so no test reads
 * another test's store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SynthEdit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main window's settings across a restart. The store lives in the per-user local
    /// application-data folder, which the environment points at a temporary folder here.
    /// </summary>
    public class ApplicationSettingsTests : IDisposable
    {
        readonly string dir = Directory.CreateTempSubdirectory("settings").FullName;
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value from
        /// before the constructor replaces it, possibly null, and Dispose puts that value back.
        /// </summary>
        readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ApplicationSettingsTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoadGivesTheDefaultsWhenNothingIsStored()
        {
            var settings = ApplicationSettings.Load();

            Assert.Equal(1000, settings.WindowWidth);
            Assert.Equal(700, settings.WindowHeight);
            Assert.Equal(0, settings.WindowState);
            Assert.True(settings.SnapEnabled);
            Assert.Empty(settings.recentFiles);
        }

        [Fact]
        public void SaveAndLoadKeepEverySetting()
        {
            var settings = ApplicationSettings.Load();
            settings.WindowTop = 12;
            settings.WindowLeft = 34;
            settings.WindowWidth = 800;
            settings.WindowHeight = 600;
            settings.WindowState = 1;
            settings.SnapEnabled = false;
            settings.ProgramVersion = "1.5.0.0";
            settings.recentFiles.AddRange(new[] { "old.se1", "new.se1" });
            settings.Save();

            var loaded = ApplicationSettings.Load();

            // The 12.0 literal makes this a double array, so the integer literals and the four
            // window values all compare as doubles.
            Assert.Equal(new[] { 12.0, 34, 800, 600 }, new[] { loaded.WindowTop, loaded.WindowLeft, loaded.WindowWidth, loaded.WindowHeight });
            Assert.Equal(1, loaded.WindowState);
            Assert.False(loaded.SnapEnabled);
            Assert.Equal("1.5.0.0", loaded.ProgramVersion);
            Assert.Equal(new List<string> { "old.se1", "new.se1" }, loaded.recentFiles);
        }

        [Fact]
        public void LoadGivesTheDefaultsWhenTheStoreCannotBeRead()
        {
            ApplicationSettings.Load().Save();
            // The store's file name and sub-folder are not fixed by this test, so the first XML
            // file found anywhere under the temporary folder is taken as the store.
            string file = Directory.GetFiles(dir, "*.xml", SearchOption.AllDirectories)[0];
            File.WriteAllText(file, "not xml");

            // The overwritten file cannot be parsed, and Load must return the default width rather
            // than throw.
            Assert.Equal(1000, ApplicationSettings.Load().WindowWidth);
        }
    }
}
