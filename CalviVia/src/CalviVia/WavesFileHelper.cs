/*
 * Works out a plugin project's output folder and file paths from a project folder path. It reads
 * the algorithm type and name from the project's XML description, writes whole files, and rewrites
 * generated sections of the parameter and GUI files. The constructor picks a bundle layout when
 * the path contains ".bundle" and a Resources-folder layout otherwise. WriteGuiFile and
 * WriteParamFile splice lines from generated content between markers kept in the existing file,
 * building the result in memory before overwriting it. Each write method returns an empty string
 * on success, or the exception message plus a newline on failure.
 */
using System;
using System.IO;
using System.Text;

namespace CalviVia {
	class WavesFileHelper {

        /// <summary>
        /// Every relative file path below is combined with this folder before reading or writing.
        /// </summary>
        public string outputFolder;
		public string projectFileName;
		public string AlgType;
		public string AlgName;
	    public bool isBundle;
	    /// <summary>
	    /// isJuce becomes true only in the non-bundle layout, when the path contains
	    /// "\SynthEditProject" but not "\SeProject".
	    /// </summary>
	    public bool isJuce;

		/// <summary>
		/// These four paths are relative to outputFolder, and the constructor sets each of them in
		/// both layouts.
		/// </summary>
		public string DspFile;
		public string PresetFile;
		public string ParameterFile;
		public string GuiFile;
		
		public WavesFileHelper(string projectFileFolder) {
			projectFileName = "Instrument";
			AlgName = projectFileName;
			// These defaults stay when no XML file is read or it lacks the matching tags.
			AlgType = "TODO";
		    isJuce = false;

            var xmlFile = "";
		    // ind + 7 keeps the path up to the end of ".bundle", which is seven characters long.
		    // For example, "C:\x.bundle\y" gives "C:\x.bundle".
		    var ind = projectFileFolder.IndexOf(".bundle");
            if ( ind > 0)
            {
                outputFolder = projectFileFolder.Substring(0, ind + 7);
                outputFolder = Path.Combine(outputFolder, "Contents\\Resources");
                // The bundle layout uses fixed numbered XML names under Contents\Resources, and
                // projectFileName stays "Instrument".
                xmlFile = Path.Combine(outputFolder, "AlgXML\\1001.xml");
                DspFile = "Xsth\\1001";
                PresetFile = "Presets\\1000.xml";
                ParameterFile = "ParamXML\\1000.xml";
                GuiFile = "GUIXML\\1000.xml";
                isBundle = true;
            } else
            {
                isBundle = false;
                outputFolder = projectFileFolder;
                // "\SeProject" is checked before "\SynthEditProject". With neither, the given
                // folder is used whole.
                ind = projectFileFolder.IndexOf("\\SeProject");
                if (ind > 0)
                {
                    outputFolder = projectFileFolder.Substring(0, ind);
                }
                else
                {
                    ind = projectFileFolder.IndexOf("\\SynthEditProject");
                    if (ind > 0)
                    {
                        outputFolder = projectFileFolder.Substring(0, ind);
                        isJuce = true;
                    } 
                }

                var resourceFolder = Path.Combine(outputFolder, "Resources");

                // Find our Alg.xml file 
                if (Directory.Exists(resourceFolder))
                {
                    // When several files match, the first one in the order Directory.GetFiles
                    // returns is used.
                    var algfiles = Directory.GetFiles(resourceFolder, "*Alg.xml");
                    if (algfiles.GetLength(0) > 0)
                        xmlFile = algfiles[0];
                }

                if (xmlFile == "")
                    xmlFile = "PluginAlg";

                projectFileName = Path.GetFileNameWithoutExtension(xmlFile);
                // Dropping the last three characters removes the "Alg" suffix. For example,
                // "MyAlg.xml" gives "MyAlg" and then "My", so the files become
                // Resources\MyPreset.xml, MyParam.xml and MyGui.xml.
                projectFileName = projectFileName.Substring(0, projectFileName.Length - 3);

                DspFile = @"Resources\DSP.xml";
                PresetFile = @"Resources\" + projectFileName + @"Preset.xml";
                ParameterFile = @"Resources\" + projectFileName + @"Param.xml";
                GuiFile = @"Resources\" + projectFileName + @"Gui.xml";
            }
            if (File.Exists(xmlFile))
            {
		        var inStream = new StreamReader(new FileStream(xmlFile, FileMode.Open, FileAccess.Read));
		        string input;
		        while ((input = inStream.ReadLine()) != null) {
			        // AlgType is taken between the line's first and last single quotes, or, without
			        // a pair of them, between its first '>' and last '<' as AlgName is. In both
			        // cases the last matching line in the file wins.
			        if (input.Contains("<AlgType>")) {
				        //<AlgType>plugin:distortion_simple_clip</AlgType>
				        var istart = input.IndexOf("'") + 1;
				        // With no quote or only one quote on the line, len comes out as -1, which
				        // sends it to the fallback. For example, "<AlgType>plugin:x</AlgType>"
				        // gives "plugin:x".
				        var len = input.LastIndexOf("'") - istart;
				        if (len < 0) {
					        istart = input.IndexOf(">") + 1;
					        len = input.LastIndexOf("<") - istart;
				        }
				        AlgType = input.Substring(istart, len);
			        }
			        if (input.Contains("<AlgName>")) {
				        // For example, "<AlgName>Clip</AlgName>" gives "Clip".
				        var istart = input.IndexOf(">") + 1;
				        var len = input.LastIndexOf("<") - istart;
				        AlgName = input.Substring(istart, len);
			        }
		        }
		        inStream.Close();
	        }
        }

		public string writeFile(string content, string shortFilename) {
			try {
				// shortFilename is relative to outputFolder, and File.WriteAllText replaces any
				// existing file.
				File.WriteAllText(Path.Combine(outputFolder,shortFilename), content);
			} catch (Exception ex) {
				return ex.Message + "\n";
			}
			return "";
		}


		//  <ToolBarControl_List RefersTo="1001">
		//       ....
		//  </Control_List>  

		public string WriteGuiFile(string content) {
			// Write the content
			try { 
				// The output keeps the GUI file up to and including its first
				// "</ToolBarControl_List>" line. It then adds the content's lines after its "<?xml
				// version" line, stopping before "</Control_List>". Finally it resumes the file at
				// its first later line containing "END Generated" and copies to the end. If the
				// content has no declaration line, nothing of it is inserted.
				string tfile = Path.Combine(outputFolder, GuiFile);

				MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
				var inStream = new StreamReader(stream);
				// Opening a missing file throws, and its message is returned.
				var inStreamFile = new StreamReader(new FileStream(tfile, FileMode.Open, FileAccess.Read));

				// The result is built in memory so that the file is read completely before it is
				// overwritten.
				var outStreamMemory = new MemoryStream();
				var outWriter = new StreamWriter(outStreamMemory);

				string input;
				bool found = false;

                while ((input = inStreamFile.ReadLine()) != null) {
					outWriter.WriteLine(input);
					if (input.Contains("</ToolBarControl_List>")) {
						found = true;
						break;
					}
				}
                while ((input = inStream.ReadLine()) != null) {
                    if (input.Contains("<?xml version"))
                        break;
                }
				while ((input = inStream.ReadLine()) != null) {
					if (input.Contains("</Control_List>"))
						break;
					outWriter.WriteLine(input);
				}

                // Old lines between the insertion point and the end marker are dropped, so the
                // content takes their place. Without the marker, the error line stands in for the
                // rest of the file.
                found = false;
                while ((input = inStreamFile.ReadLine()) != null) { 
					if (input.Contains("END Generated")) {
						outWriter.WriteLine(input);
						found = true;
						break;
					}
				}
				if (!found)
					outWriter.WriteLine("ERROR: Expected 'END Generated Parameters' comment somewhere in file."); 
                while ((input = inStreamFile.ReadLine()) != null)
                    outWriter.WriteLine(input);

				// Flush moves the writer's buffered text into the memory stream; without it the
				// copy below could come out short.
				outWriter.Flush();

				// Now make a stream that maybe overrite the file
				inStreamFile.Close();
				// The read stream on the file is closed before the same path is reopened for
				// writing.
				inStream.Close();
				stream.Close();

				// FileMode.Create truncates the existing file before the buffered result is copied
				// in from position zero.
				var outStream = new FileStream(tfile, FileMode.Create);
				outStreamMemory.Position = 0;
				outStreamMemory.CopyTo(outStream);
				outStream.Flush();
				outStream.Close();
			} catch (Exception ex) {
				return ex.Message + "\n";
			}
			return "";
		}


		//  <ParamList RefersTo="1001">
		//       ....
		//  </ParamList>  

		public string WriteParamFile(string content) {
			// Write the content
			try { 
				// This is the same splice as in WriteGuiFile, with other markers. The file is kept
				// through its "<!-- START Generated Parameters -->" line. Next come the content's
				// lines strictly between "<Parameter_List>" and "</Parameter_List>". The file then
				// resumes at its first later line containing "END Generated Parameters".
				string tfile = Path.Combine(outputFolder, ParameterFile);

				MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
				var inStream = new StreamReader(stream);
				var inStreamFile = new StreamReader(new FileStream(tfile, FileMode.Open, FileAccess.Read));

				var outStreamMemory = new MemoryStream();
				var outWriter = new StreamWriter(outStreamMemory);

				string input;
				bool found = false;

				while ((input = inStreamFile.ReadLine()) != null) {
					outWriter.WriteLine(input);
					if (input.Contains(@"<!-- START Generated Parameters -->"))
						break;
				}
				// will continue on from the generated tag
				while ((input = inStream.ReadLine()) != null) {
					// Content up to and including the opening list tag is skipped. If the content
					// has no such tag, nothing is inserted.
					if (input.Contains(@"<Parameter_List>")) {
						break;
					}
				}
				while ((input = inStream.ReadLine()) != null) {
					if (input.Contains(@"</Parameter_List>"))
						break;
					outWriter.WriteLine(input);
				}

				found = false;
				while ((input = inStreamFile.ReadLine()) != null) { 
					if (input.Contains("END Generated Parameters")) {
						outWriter.WriteLine(input);
						found = true;
						break;
					}
				}
				// When the end marker is missing, the scan has used up the file, so the error line
				// ends the output.
				if (!found)
					outWriter.WriteLine("ERROR: Expected 'END Generated Parameters' comment somewhere in file."); 
				while ((input = inStreamFile.ReadLine()) != null)
					outWriter.WriteLine(input);

				outWriter.Flush();

				// Now make a stream that maybe overrite the file
				inStreamFile.Close();
				inStream.Close();
				stream.Close();

				var outStream = new FileStream(tfile, FileMode.Create);
				outStreamMemory.Position = 0;
				outStreamMemory.CopyTo(outStream);
				outStream.Flush();
				outStream.Close();
			} catch (Exception ex) {
				return ex.Message + "\n";
			}
			return "";
		}

	}
}
