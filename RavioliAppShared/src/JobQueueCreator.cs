using System;
using System.Collections.Generic;
using System.IO;

namespace Ravioli.AppShared
{
	/// <summary>
	/// One input file to extract.
	/// </summary>
	public class ExtractJob
	{
		/// <summary>
		/// The input file.
		/// </summary>
		public string InputFile;

		/// <summary>
		/// The directory to extract into.
		/// </summary>
		public string OutputDirectory;

		/// <summary>
		/// The plug-in that reads the input file, or <c>null</c> for an unknown format.
		/// </summary>
		public ArchivePluginMapping PluginMapping;

		/// <summary>
		/// The root directory for a game viewer, or an empty string.
		/// </summary>
		public string RootDirectory;

		/// <summary>
		/// The extension that images are converted to, or an empty string.
		/// </summary>
		public string ImageFormat;

		/// <summary>
		/// The extension that sounds are converted to, or an empty string.
		/// </summary>
		public string SoundFormat;

		/// <summary>
		/// The extension that sounds are converted to where <see cref="SoundFormat"/> cannot
		/// hold them, or an empty string.
		/// </summary>
		public string FallbackSoundFormat;

		/// <summary>
		/// Whether the input file is scanned when its format is unknown.
		/// </summary>
		public bool AllowScanning;
	}

	/// <summary>
	/// Handles the request for a root directory.
	/// </summary>
	public delegate void RootDirectoryHandler(object sender, RootDirectoryEventArgs e);

	/// <summary>
	/// The request for the root directory of an input file.
	/// </summary>
	public class RootDirectoryEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RootDirectoryEventArgs"/> class.
		/// </summary>
		/// <param name="pluginMapping">The plug-in that needs the root directory.</param>
		/// <param name="inputFile">The input file.</param>
		public RootDirectoryEventArgs(ArchivePluginMapping pluginMapping, string inputFile)
		{
			this.PluginMapping = pluginMapping;
			this.InputFile = inputFile;
			this.RootDirectory = string.Empty;
		}

		/// <summary>
		/// Gets the plug-in that needs the root directory.
		/// </summary>
		public ArchivePluginMapping PluginMapping { get; private set; }

		/// <summary>
		/// Gets the input file.
		/// </summary>
		public string InputFile { get; private set; }

		/// <summary>
		/// Gets or sets the root directory; it stays empty when none is given.
		/// </summary>
		public string RootDirectory { get; set; }
	}

	/// <summary>
	/// Creates the extraction jobs from the parameters.
	/// </summary>
	public class JobQueueCreator
	{
		/// <summary>
		/// Raised when a plug-in needs a root directory that the parameters do not give.
		/// </summary>
		public event RootDirectoryHandler RootDirectoryNeeded;

		/// <summary>
		/// Creates one job per input file. Throws an <see cref="ArgumentException"/> for an
		/// unknown format or archive type and for an input entry that matches no file.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		/// <param name="archiveManager">Archive plug-ins.</param>
		/// <param name="imageManager">Image plug-ins.</param>
		/// <param name="soundManager">Sound plug-ins.</param>
		/// <returns>The jobs.</returns>
		public Queue<ExtractJob> CreateJobQueue(ExtractorParameters parameters, ArchivePluginManager archiveManager,
			ImagePluginManager imageManager, SoundPluginManager soundManager)
		{
			string imageFormat = string.Empty;
			if (parameters.ImageFormat.Length > 0) {
				imageFormat = imageManager.EnsurePeriod(parameters.ImageFormat).ToLowerInvariant();
				if (imageManager.FindSaverPlugin(imageFormat) == null) {
					throw new ArgumentException("Unknown image format \"" + parameters.ImageFormat + "\".");
				}
			}
			string soundFormat = GetSoundFormat(parameters.SoundFormat, soundManager);
			string fallbackSoundFormat = GetSoundFormat(parameters.FallbackSoundFormat, soundManager);
			ArchivePluginMapping archiveType = null;
			if (parameters.ArchiveType.Length > 0) {
				archiveType = archiveManager.FindPluginByName(parameters.ArchiveType);
				if (archiveType == null) {
					throw new ArgumentException("Unknown archive type \"" + parameters.ArchiveType + "\".");
				}
			}

			Queue<ExtractJob> jobs = new Queue<ExtractJob>();
			string[] inputFiles = parameters.GetParsedInputFiles();
			string[] rootDirs = parameters.GetParsedRootDirs();
			for (int i = 0; i < inputFiles.Length; i++) {
				foreach (string inputFile in ExpandInputFile(inputFiles[i])) {
					ExtractJob job = new ExtractJob();
					job.InputFile = inputFile;
					job.OutputDirectory = parameters.InputFileSubDir ?
						Path.Combine(parameters.OutputDir, Path.GetFileNameWithoutExtension(inputFile)) : parameters.OutputDir;
					job.PluginMapping = archiveType ?? archiveManager.DetectPlugin(inputFile);
					job.RootDirectory = string.Empty;
					if (job.PluginMapping != null && job.PluginMapping.NeedsRootDirectory) {
						if (i < rootDirs.Length) {
							job.RootDirectory = rootDirs[i];
						} else if (this.RootDirectoryNeeded != null) {
							RootDirectoryEventArgs e = new RootDirectoryEventArgs(job.PluginMapping, inputFile);
							this.RootDirectoryNeeded(this, e);
							job.RootDirectory = e.RootDirectory;
						}
						if (string.IsNullOrEmpty(job.RootDirectory)) {
							throw new ArgumentException("A root directory is required for \"" + inputFile + "\".");
						}
					}
					job.ImageFormat = imageFormat;
					job.SoundFormat = soundFormat;
					job.FallbackSoundFormat = fallbackSoundFormat;
					job.AllowScanning = parameters.AllowScanning;
					jobs.Enqueue(job);
				}
			}
			return jobs;
		}

		/// <summary>
		/// Checks a sound format and gives the export format's extension.
		/// </summary>
		private static string GetSoundFormat(string format, SoundPluginManager soundManager)
		{
			if (format.Length == 0) {
				return string.Empty;
			}
			SoundExportFormat exportFormat = soundManager.FindExportFormat(soundManager.EnsurePeriod(format));
			if (exportFormat == null) {
				throw new ArgumentException("Unknown sound format \"" + format + "\".");
			}
			return exportFormat.Extension;
		}

		/// <summary>
		/// Gets the files that an input entry names. Wildcards are allowed in the file name
		/// part; an entry without them is taken as written.
		/// </summary>
		private static string[] ExpandInputFile(string entry)
		{
			string fileName = Path.GetFileName(entry);
			if (fileName.IndexOfAny(new char[] { '?', '*' }) < 0) {
				if (!File.Exists(entry)) {
					throw new ArgumentException("The input file \"" + entry + "\" does not exist.");
				}
				return new string[] { entry };
			}
			string directory = Path.GetDirectoryName(entry);
			string searchDirectory = directory.Length > 0 ? directory : ".";
			string[] files = Directory.Exists(searchDirectory) ? Directory.GetFiles(searchDirectory, fileName) : new string[0];
			if (files.Length == 0) {
				throw new ArgumentException("No file matches \"" + entry + "\".");
			}
			for (int i = 0; i < files.Length; i++) {
				files[i] = Path.Combine(directory, Path.GetFileName(files[i]));
			}
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}
	}
}
