using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using Ravioli.AppShared;

namespace Ravioli.Scanner
{
	/// <summary>
	/// The Ravioli Scanner Console entry point.
	/// </summary>
	internal class Program
	{
		private static int Main(string[] args)
		{
			Console.WriteLine(About.GetLogoText());
			Console.WriteLine();

			ScannerParameters parameters;

			// Parse command line
			try {
				// A parse failure returns 1, kept separate from the 2 returned for failures during
				// scanning.
				parameters = CommandLineParser.Parse(args);
			} catch (Exception ex) {
				Console.WriteLine("Error: " + ex.Message);
				return 1;
			}

			// Check whether help or the detectors should be displayed
			if (parameters.Help) {
				Console.WriteLine(About.GetHelpText());
				return 0;
			}
			if (parameters.Detectors) {
				ShowDetectors();
				return 0;
			}

			// Scan or load the input file and perform the requested actions
			try {
				PerformConsoleScanning(parameters);
				Console.WriteLine("Done.");
			} catch (Exception ex) {
				Console.WriteLine("Error: " + ex.Message);
				return 2;
			}

			return 0;
		}

		/// <summary>
		/// Performs scanning according to the specified parameters.
		/// </summary>
		/// <param name="parameters">Parameters for scanning process (command line input)</param>
		private static void PerformConsoleScanning(ScannerParameters parameters)
		{
			string fileName = parameters.InputFileName;

			// Scan file or load scan results
			ScanResults results;
			// The extension check ignores case, so "x.RSR" is loaded too.
			if (String.Compare(Path.GetExtension(fileName), ".rsr", true) != 0) {
				// The input file is not a scan results file, so we scan it now
				ScanPluginManager manager = new ScanPluginManager();
				manager.EnumeratePlugins();
				// Without any detector a scan cannot find anything, so the run stops here rather
				// than produce empty results.
				if (manager.AvailableDetectors.Length == 0) {
					throw new InvalidOperationException("Scanning cannot be performed because there are no scanning plug-ins available.");
				}

				Console.WriteLine("Scanning \"" + fileName + "\"...");
				FileScanner scanner = new FileScanner(manager);
				// Progress rewrites the same console line, so the WriteLine after Scan moves the
				// output past it.
				scanner.ScanProgressChanged += new ScanProgressChangedEventHandler(scanner_ScanProgressChanged);
				results = scanner.Scan(fileName, parameters.Range);
				Console.WriteLine();
			} else {
				// The input file is a scan results file
				Console.WriteLine("Loading \"" + fileName + "\"...");
				results = FileOperations.LoadScanResults(fileName);
			}

			// Save results if requested
			IList <ScanDirectoryEntry> customFileList = null;
			if (parameters.Save) {
				string saveFileName;
				if (string.IsNullOrEmpty(parameters.SaveFileName)) {
					// The default result file goes into the current directory, named after the
					// input file, e.g. "C:\d\a.bin" gives "a.rsr".
					saveFileName = Path.ChangeExtension(Path.GetFileName(fileName), ".rsr");
				} else {
					saveFileName = parameters.SaveFileName;
				}
				// This prevents a loaded .rsr file from being overwritten by itself when /save is
				// given without a name.
				if (Path.GetFullPath(fileName) != Path.GetFullPath(saveFileName)) {
					Console.WriteLine("Saving results to \"" + saveFileName + "\"...");
					FileOperations.SaveScanResults(results, saveFileName);
				} else {
					Console.WriteLine("Skipping save - input file is same as output file.");
				}
			}

			// Extract or list files if requested
			if (parameters.Unknowns) {
				Console.WriteLine("Calculating unknowns...");
				// Unknown entries need the total file size to describe the gaps between and around
				// the found entries.
				customFileList = PostProcessing.AddUnknownEntries(results.Entries,
					results.FileSize);
			} else {
				customFileList = PostProcessing.CopyEntries(results.Entries);
			}
			if (customFileList != null && customFileList.Count > 0) {
				// Extract the files found
				if (parameters.Extract) {
					string parentDirectory;
					if (string.IsNullOrEmpty(parameters.ExtractDirectory)) {
						// The default extract folder is relative to the current directory and uses
						// the input file's base name.
						parentDirectory = Path.GetFileNameWithoutExtension(fileName);
					} else {
						parentDirectory = parameters.ExtractDirectory;
					}
					Console.WriteLine("Extracting " + customFileList.Count +
						" files to directory \"" + parentDirectory + "\"...");
					if (!Directory.Exists(parentDirectory)) {
						Directory.CreateDirectory(parentDirectory);
					}
					// The data is read from the file named in the results, so an .rsr file that
					// was loaded extracts from the file that was originally scanned.
					FileOperations.Extract(results.FileName, customFileList, parentDirectory);
				}

				// List the files found
				if (parameters.List) {
					ListFiles(parameters.Hex, customFileList);
				}
			}
		}

		static void scanner_ScanProgressChanged(object sender, ScanProgressChangedEventArgs e)
		{
			// Writing to the console may fail with an IOException; the scanning result is not affected.
			try {
				// Putting the cursor back to column 0 overwrites the previous progress text; with
				// redirected output this may throw an IOException.
				Console.CursorLeft = 0;
				Console.Write(string.Format("Progress: {0}% completed, {1} {2}.",
					e.ProgressPercentage, e.ItemsFound, e.ItemsFound == 1 ? "item found" : "items found"));
			} catch (IOException) {
			}
		}

		/// <summary>
		/// Lists the files found and some basic statistical information 
		/// about the scanning process.
		/// </summary>
		/// <param name="hex">Hexa-decimal flag.</param>
		/// <param name="customFileList">File list.</param>
		private static void ListFiles(bool hex, IList<ScanDirectoryEntry> customFileList)
		{
			ScanStatistics statistics = new ScanStatistics();
			Console.WriteLine("Listing files...");
			Console.WriteLine();
			Console.WriteLine(string.Format(" {0,-20} {1,-30} {2,-12} {3,-12}", "Name", "Type", "Offset", "Length"));
			Console.WriteLine(new string('-', 78));
			// Every entry is cast to DirectoryEntryWithUnknowns, so the list must hold only that
			// type, which covers the copied entries as well.
			foreach (DirectoryEntryWithUnknowns entry in customFileList) {
				if (entry.IsUnknown) {
					Console.ForegroundColor = ConsoleColor.Red;
				}
				statistics.Update(entry);
				if (hex) {
					Console.WriteLine(string.Format(" {0,-20} {1,-30} 0x{2,-10:X8} 0x{3,-10:X8}", entry.Name,
						entry.TypeName, entry.Offset, entry.Length));
				} else {
					Console.WriteLine(string.Format(" {0,-20} {1,-30} {2,-12:N0} {3,-12:N0}", entry.Name,
						entry.TypeName, entry.Offset, entry.Length));
				}
				// The colour is reset after each row so red appears only on unknown entries.
				Console.ResetColor();
			}
			Console.WriteLine();

			Console.WriteLine("Statistics:");
			Console.WriteLine();
			Console.WriteLine(string.Format(" {0,-30} {1}", "Type", "Count"));
			Console.WriteLine(new string('-', 78));
			foreach (ScanStatisticsItem item in statistics.GetStatisticsItems()) {
				// The name "Unknown" must match the type name that statistics gives to unknown
				// entries, or those rows lose their red colour.
				if (item.TypeName == "Unknown") {
					Console.ForegroundColor = ConsoleColor.Red;
				}
				Console.WriteLine(string.Format(" {0,-30} {1}", item.TypeName, item.Count));
				Console.ResetColor();
			}
			Console.WriteLine();
		}

		/// <summary>
		/// Shows the list of detectable file formats.
		/// </summary>
		private static void ShowDetectors()
		{
			ScanPluginManager manager = new ScanPluginManager();
			manager.EnumeratePlugins();
			PluginMetadataWithCategory[] detectorMetadata = manager.GetDetectorMetadata();
			Console.WriteLine("The following file types can be detected:");
			Console.WriteLine();
			foreach (PluginMetadataWithCategory category in detectorMetadata) {
				Console.WriteLine(category.Category + ":");
				string headline = string.Format(" {0,-30} {1,-10} {2,-20}", "Type", "Extension", "File");
				Console.WriteLine(headline);
				Console.WriteLine(new string('-', 64));
				foreach (PluginMetadata metadata in category.Data) {
					string line = string.Format(" {0,-30} {1,-10} {2,-20}", metadata.Name,
						metadata.Extensions[0], metadata.File);
					Console.WriteLine(line);
				}
				Console.WriteLine();
			}
		}
	}
}
