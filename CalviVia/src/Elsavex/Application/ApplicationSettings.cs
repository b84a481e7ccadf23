using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SynthEdit
{
	/// <summary>
	/// The main window's own settings: placement, state, snap, program version and recent files
	/// (oldest first), kept as XML in the user's local application-data folder, where the crash
	/// flag of MainWindow lives too.
	/// </summary>
	public class ApplicationSettings
	{
		public double WindowTop { get; set; } = double.NaN;
		public double WindowLeft { get; set; } = double.NaN;
		public double WindowWidth { get; set; } = 1000;
		public double WindowHeight { get; set; } = 700;
		public int WindowState { get; set; }
		public bool SnapEnabled { get; set; } = true;
		public string ProgramVersion { get; set; } = "";
		public List<string> recentFiles { get; set; } = new List<string>();

		static string Folder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SynthEdit"); }
		}

		static string FileName
		{
			get { return Path.Combine(Folder, "settings.xml"); }
		}

		/// <summary>
		/// The stored settings, or the defaults when none are stored or they can't be read.
		/// </summary>
		public static ApplicationSettings Load()
		{
			Directory.CreateDirectory(Folder);
			try
			{
				using (var stream = File.OpenRead(FileName))
				{
					return (ApplicationSettings)new XmlSerializer(typeof(ApplicationSettings)).Deserialize(stream);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
			{
				return new ApplicationSettings();
			}
		}

		public void Save()
		{
			Directory.CreateDirectory(Folder);
			using (var stream = File.Create(FileName))
			{
				new XmlSerializer(typeof(ApplicationSettings)).Serialize(stream, this);
			}
		}
	}
}
