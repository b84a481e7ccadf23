/*
 * Checks how WavesFileHelper derives its output folder and file names from the folder it is given,
 * and how its write methods splice generated XML into existing files. A Contents folder in a
 * bundle, a SeProject folder, and a folder under the assembly-named project folder each give a
 * different layout. Names come from the Alg file in Resources when it exists, and from fixed
 * fallbacks otherwise. The write methods return an empty string on success and error text on
 * failure.
 */
using System;
using System.IO;
using CalviVia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Export (File > Export Waves...): where WavesFileHelper finds a project's files and how it
    /// splices the generated sections into them.
    /// </summary>
    public class WavesFileHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own temporary folder, and
        /// Dispose removes it with all its contents.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("waves").FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The second project-folder name that WavesFileHelper looks for: the program's own
        /// assembly name followed by "Project".
        /// </summary>
        static string JuceFolderName => typeof(WavesFileHelper).Assembly.GetName().Name + "Project";

        [Fact]
        public void BundleFolderUsesContentsResources()
        {
            string bundle = Path.Combine(dir, "Synth.bundle");
            // Given a Contents folder inside Synth.bundle, the helper reports a bundle, places
            // output under Contents\Resources and uses fixed relative names for the DSP and
            // parameter files.
            var helper = new WavesFileHelper(Path.Combine(bundle, "Contents"));

            Assert.True(helper.isBundle);
            Assert.Equal(Path.Combine(bundle, "Contents\\Resources"), helper.outputFolder);
            Assert.Equal("Xsth\\1001", helper.DspFile);
            Assert.Equal("ParamXML\\1000.xml", helper.ParameterFile);
        }

        [Fact]
        public void ProjectFolderTakesNamesFromTheAlgFile()
        {
            Directory.CreateDirectory(Path.Combine(dir, "Resources"));
            File.WriteAllLines(Path.Combine(dir, "Resources", "MySynthAlg.xml"), new[]
            {
                "<Alg>", "  <AlgType>'plugin:synth_simple'</AlgType>", "  <AlgName>My Synth</AlgName>", "</Alg>"
            });

            // The helper takes the folder above SeProject as its output folder and reads
            // Resources\MySynthAlg.xml from there.
            var helper = new WavesFileHelper(dir + "\\SeProject");

            Assert.False(helper.isBundle);
            Assert.False(helper.isJuce);
            Assert.Equal(dir, helper.outputFolder);
            // The name MySynthAlg.xml yields the project name MySynth, which then prefixes the
            // Param and Gui file names, and the quotes around the AlgType value are dropped.
            Assert.Equal("MySynth", helper.projectFileName);
            Assert.Equal("plugin:synth_simple", helper.AlgType);
            Assert.Equal("My Synth", helper.AlgName);
            Assert.Equal(@"Resources\MySynthParam.xml", helper.ParameterFile);
            Assert.Equal(@"Resources\MySynthGui.xml", helper.GuiFile);

            // Without quotes, as in the example the helper's comment gives, AlgType lies between the tags.
            string unquoted = Path.Combine(dir, "Unquoted");
            Directory.CreateDirectory(Path.Combine(unquoted, "Resources"));
            File.WriteAllLines(Path.Combine(unquoted, "Resources", "ClipAlg.xml"), new[] { "<AlgType>plugin:distortion_simple_clip</AlgType>" });
            Assert.Equal("plugin:distortion_simple_clip", new WavesFileHelper(unquoted + "\\SeProject").AlgType);
        }

        [Fact]
        public void SecondProjectFolderNameIsJuceAndFallsBackWithoutAlgFile()
        {
            var helper = new WavesFileHelper(dir + "\\" + JuceFolderName + "\\Builds");

            Assert.True(helper.isJuce);
            Assert.Equal(dir, helper.outputFolder);
            Assert.Equal("Plugin", helper.projectFileName);
            Assert.Equal("Instrument", helper.AlgName);
            Assert.Equal("TODO", helper.AlgType);
            Assert.Equal(@"Resources\PluginPreset.xml", helper.PresetFile);
        }

        [Fact]
        public void WriteParamFileReplacesTheGeneratedSection()
        {
            var helper = new WavesFileHelper(dir);
            string file = Path.Combine(helper.outputFolder, helper.ParameterFile);
            File.WriteAllLines(file, new[]
            {
                "<ParamList>", "<!-- START Generated Parameters -->", "  <Old/>", "<!-- END Generated Parameters -->", "</ParamList>"
            });

            // Only the lines between the generated text's XML declaration and its Parameter_List
            // tags are kept. They replace the old lines between the START and END markers, and
            // lines outside the markers stay as they were.
            string result = helper.WriteParamFile("<?xml version=\"1.0\"?>\n<Parameter_List>\n  <New/>\n</Parameter_List>\n");

            Assert.Equal("", result);
            Assert.Equal(new[] { "<ParamList>", "<!-- START Generated Parameters -->", "  <New/>", "<!-- END Generated Parameters -->", "</ParamList>" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void WriteParamFileWithoutEndMarkerEndsWithTheError()
        {
            var helper = new WavesFileHelper(dir);
            string file = Path.Combine(helper.outputFolder, helper.ParameterFile);
            File.WriteAllLines(file, new[] { "<ParamList>", "<!-- START Generated Parameters -->", "  <Old/>", "</ParamList>" });

            // With no END marker, the new lines still follow START, and the file then ends with a
            // line that starts with the error text.
            helper.WriteParamFile("<Parameter_List>\n  <New/>\n</Parameter_List>\n");

            var lines = File.ReadAllLines(file);
            Assert.Equal("  <New/>", lines[2]);
            Assert.StartsWith("ERROR: Expected 'END Generated Parameters'", lines[lines.Length - 1]);
        }

        [Fact]
        public void WriteGuiFileReplacesControlsAfterTheToolBar()
        {
            var helper = new WavesFileHelper(dir);
            string file = Path.Combine(helper.outputFolder, helper.GuiFile);
            File.WriteAllLines(file, new[]
            {
                "<Gui>", "  </ToolBarControl_List>", "  <OldControl/>", "<!-- END Generated -->", "</Gui>"
            });

            // Lines after the </ToolBarControl_List> line, up to the END Generated marker, are
            // replaced. The generated text's declaration and its closing </Control_List> are left
            // out.
            string result = helper.WriteGuiFile("<?xml version=\"1.0\"?>\n  <Control Index=\"0\"/>\n</Control_List>\n");

            Assert.Equal("", result);
            Assert.Equal(new[] { "<Gui>", "  </ToolBarControl_List>", "  <Control Index=\"0\"/>", "<!-- END Generated -->", "</Gui>" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void WriteFileReportsWhatItCannotWrite()
        {
            var helper = new WavesFileHelper(dir);

            // writeFile takes a path relative to the output folder, writes the text unchanged and
            // returns an empty string on success.
            Assert.Equal("", helper.writeFile("a,b", "DSP.csv"));
            Assert.Equal("a,b", File.ReadAllText(Path.Combine(dir, "DSP.csv")));
            // The missing sub-folder makes the write fail, and a non-empty message ending in a
            // newline is returned rather than an exception.
            string error = helper.writeFile("a,b", Path.Combine("missing", "DSP.csv"));
            Assert.NotEqual("", error);
            Assert.EndsWith("\n", error);
        }
    }
}
