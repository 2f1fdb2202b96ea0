using System;

namespace Ravioli.AppShared
{
	/// <summary>
	/// This class parses the command line arguments of the Ravioli Extractor.
	/// </summary>
	public static class CommandLineParser
	{
		/// <summary>
		/// Parses the command line arguments. In case of invalid parameters,
		/// an <see cref="ArgumentException"/> will be thrown.
		/// </summary>
		/// <param name="args">Command line arguments</param>
		/// <returns>Extractor parameters</returns>
		public static ExtractorParameters Parse(string[] args)
		{
			ExtractorParameters parameters = new ExtractorParameters();

			if (args.Length == 0) {
				throw new ArgumentException("Invalid number of parameters. Use /help or /? for help.");
			}
			int plainArguments = 0;
			foreach (string arg in args) {
				if (arg.StartsWith("/")) {
					// Only the first colon splits name from value.
					string name = arg;
					string value = string.Empty;
					int colonPosition = arg.IndexOf(':');
					if (colonPosition >= 0) {
						name = arg.Substring(0, colonPosition);
						value = arg.Substring(colonPosition + 1);
					}
					if (IsOption(name, "/subdir", "/s")) {
						parameters.InputFileSubDir = true;
					} else if (IsOption(name, "/imageformat", "/if")) {
						parameters.ImageFormat = GetValue(name, value);
					} else if (IsOption(name, "/soundformat", "/sf")) {
						parameters.SoundFormat = GetValue(name, value);
					} else if (IsOption(name, "/fallbacksoundformat", "/fsf")) {
						parameters.FallbackSoundFormat = GetValue(name, value);
					} else if (IsOption(name, "/extract", "/e")) {
						parameters.AutoExtract = true;
					} else if (IsOption(name, "/archivetype", "/at")) {
						parameters.ArchiveType = GetValue(name, value);
					} else if (IsOption(name, "/allowscanning", "/as")) {
						parameters.AllowScanning = true;
					} else if (IsOption(name, "/rootdir", "/rd")) {
						parameters.RootDirs = GetValue(name, value);
					} else if (IsOption(arg, "/help", "/?")) {
						parameters.Help = true;
					} else {
						throw new ArgumentException("Invalid option \"" + arg + "\".");
					}
				} else {
					// The first plain argument is the input, the second the output directory.
					plainArguments++;
					if (plainArguments == 1) {
						parameters.InputFiles = arg;
					} else if (plainArguments == 2) {
						parameters.OutputDir = arg;
					} else {
						throw new ArgumentException("Too many parameters: \"" + arg + "\".");
					}
				}
			}

			if (!parameters.Help) {
				if (parameters.GetParsedInputFiles().Length == 0) {
					throw new ArgumentException("An input file name is required.");
				}
				if (parameters.OutputDir.Length == 0) {
					throw new ArgumentException("An output directory is required.");
				}
				if (parameters.RootDirs.Length > 0 &&
					parameters.GetParsedRootDirs().Length < parameters.GetParsedInputFiles().Length) {
					throw new ArgumentException("A root directory is required for each input file.");
				}
			}

			return parameters;
		}

		/// <summary>
		/// Checks whether a name is the long or short form of an option, ignoring case.
		/// </summary>
		private static bool IsOption(string name, string longForm, string shortForm)
		{
			return String.Compare(name, longForm, true) == 0 || String.Compare(name, shortForm, true) == 0;
		}

		/// <summary>
		/// Gets the value of an option that requires one.
		/// </summary>
		private static string GetValue(string name, string value)
		{
			if (value.Length == 0) {
				throw new ArgumentException("A value is required for option \"" + name + "\".");
			}
			return value;
		}
	}
}
