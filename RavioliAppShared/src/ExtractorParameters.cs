using System;
using System.Collections.Generic;

namespace Ravioli.AppShared
{
	/// <summary>
	/// This class stores all parameters for the Ravioli Extractor.
	/// </summary>
	public class ExtractorParameters
	{
		/// <summary>
		/// Gets or sets the input files, separated by semicolons; wildcards are allowed.
		/// </summary>
		public string InputFiles { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the output directory.
		/// </summary>
		public string OutputDir { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the extension that images are converted to, or an empty string.
		/// </summary>
		public string ImageFormat { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the extension that sounds are converted to, or an empty string.
		/// </summary>
		public string SoundFormat { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the extension that sounds are converted to where
		/// <see cref="SoundFormat"/> cannot hold them, or an empty string.
		/// </summary>
		public string FallbackSoundFormat { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the type name of the archive plug-in to use, or an empty string.
		/// </summary>
		public string ArchiveType { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the root directories, separated by semicolons, one per input file.
		/// </summary>
		public string RootDirs { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets whether each input file gets a subdirectory of the output directory.
		/// </summary>
		public bool InputFileSubDir { get; set; }

		/// <summary>
		/// Gets or sets whether extraction starts by itself and the program ends when finished.
		/// </summary>
		public bool AutoExtract { get; set; }

		/// <summary>
		/// Gets or sets whether files of no known format are scanned.
		/// </summary>
		public bool AllowScanning { get; set; }

		/// <summary>
		/// Gets or sets whether help should be given.
		/// </summary>
		public bool Help { get; set; }

		/// <summary>
		/// Gets the input file entries.
		/// </summary>
		/// <returns>The entries, trimmed, without empty ones.</returns>
		public string[] GetParsedInputFiles()
		{
			return Split(this.InputFiles);
		}

		/// <summary>
		/// Gets the root directory entries.
		/// </summary>
		/// <returns>The entries, trimmed, without empty ones.</returns>
		public string[] GetParsedRootDirs()
		{
			return Split(this.RootDirs);
		}

		/// <summary>
		/// Splits a list on semicolons.
		/// </summary>
		private static string[] Split(string list)
		{
			List<string> parts = new List<string>();
			foreach (string part in list.Split(';')) {
				if (part.Trim().Length > 0) {
					parts.Add(part.Trim());
				}
			}
			return parts.ToArray();
		}
	}
}
