/*
 * Checks the console extractor from outside, by running it on PAK archives in a fresh temporary
 * folder and reading its output and exit code. It is also checked from inside, through
 * CommandLineParser and through an ExtractorRunner that CreateRunner builds over a BaseExtractor.
 * The runner tests answer the FileExtractError and JobError events and record the order in which
 * files and errors are reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Ravioli.AppShared;
using Xunit;

namespace Ravioli.Tests
{
	/// <summary>
	/// The console extractor's jobs, its parser and the runner's error branches.
	/// </summary>
	public class ExtractorConsoleTests
	{
		private const string Extractor = "RExtractorConsole.exe";

		private static readonly byte[] Readme = Encoding.ASCII.GetBytes("hello");

		/// <summary>
		/// Writes a.pak (readme.txt, maps/e1m1.bsp) and b.pak (x/y/z.txt) into dir/.
		/// </summary>
		private static string MakeArchives()
		{
			string folder = TestFiles.NewFolder();
			Directory.CreateDirectory(Path.Combine(folder, "dir"));
			// The 300 sample bytes sit under a path with a folder, so extraction must create
			// out/maps.
			TestFiles.Pak(Path.Combine(folder, "dir", "a.pak"), "readme.txt", Readme, "maps/e1m1.bsp", TestFiles.Samples(300));
			TestFiles.Pak(Path.Combine(folder, "dir", "b.pak"), "x/y/z.txt", TestFiles.Samples(5));
			return folder;
		}

		[Fact]
		public void ExtractsEveryFileOfAnArchive()
		{
			string folder = MakeArchives();
			string output;
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "dir/a.pak", "out"));
			Assert.Contains("Extracting maps/e1m1.bsp...OK", output);
			Assert.Contains("2 file(s) extracted, 0 error(s), 0 warning(s)", output);
			Assert.Equal(Readme, File.ReadAllBytes(Path.Combine(folder, "out", "readme.txt")));
			Assert.Equal(TestFiles.Samples(300), File.ReadAllBytes(Path.Combine(folder, "out", "maps", "e1m1.bsp")));
		}

		[Fact]
		public void ExtractsSeveralArchivesIntoSubdirectories()
		{
			string folder = MakeArchives();
			string output;
			// The list form and the wildcard form, with the long and short option names, must give
			// the same layout: one folder per archive, named after it without its extension.
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "dir/a.pak;dir/b.pak", "out1", "/subdir"));
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "dir/*.pak", "out2", "/s"));
			foreach (string outputDir in new string[] { "out1", "out2" }) {
				Assert.True(File.Exists(Path.Combine(folder, outputDir, "a", "readme.txt")));
				Assert.True(File.Exists(Path.Combine(folder, outputDir, "b", "x", "y", "z.txt")));
			}
		}

		[Fact]
		public void ArchiveTypeIsForcedOrRejected()
		{
			string folder = MakeArchives();
			string output;
			// The archive type name matches in any case; Run quotes each argument, so the name
			// with its space stays one argument.
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "dir/a.pak", "out", "/archivetype:pak ARCHIVE"));
			Assert.Contains("2 file(s) extracted", output);
			Assert.Equal(1, TestFiles.Run(Extractor, folder, out output, "dir/a.pak", "out", "/at:ZIP"));
			Assert.Contains("Error: Unknown archive type \"ZIP\".", output);
			Assert.Equal(1, TestFiles.Run(Extractor, folder, out output, "dir/*.zip", "out"));
			Assert.Contains("Error: ", output);
		}

		[Fact]
		public void UnknownFileIsAnErrorOrScanned()
		{
			string folder = MakeArchives();
			// Ten filler bytes come before a whole bitmap: no archive plugin recognises the file,
			// but a scan finds the bitmap at offset 10.
			File.WriteAllBytes(Path.Combine(folder, "dir", "c.bin"), TestFiles.Filler(10).Concat(TestFiles.Bmp()).ToArray());
			string output;
			Assert.Equal(1, TestFiles.Run(Extractor, folder, out output, "dir/a.pak;dir/c.bin;dir/b.pak", "out"));
			Assert.Contains("Error: Unknown file format.", output);
			// The failed input does not stop the others: the two files of a.pak and the one of
			// b.pak are extracted, yet the exit code is 1.
			Assert.Contains("3 file(s) extracted, 1 error(s)", output);
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "dir/c.bin", "scanned", "/allowscanning"));
			Assert.Contains("Scanning completed, 1 item found.", output);
			// Scanned items are named after their offset in eight hex digits, so offset 10 gives
			// 0000000A.
			Assert.Equal(TestFiles.Bmp(), File.ReadAllBytes(Path.Combine(folder, "scanned", "0000000A.bmp")));
		}

		[Fact]
		public void EntryPastTheEndIsReportedAndSkipped()
		{
			string folder = TestFiles.NewFolder();
			string pak = Path.Combine(folder, "bad.pak");
			TestFiles.Pak(pak, "ok.txt", Readme, "broken.txt", Readme, "ok2.txt", Readme);
			byte[] data = File.ReadAllBytes(pak);
			// The directory is the last 3 × 64 bytes, and data.Length − 128 starts the second
			// entry, broken.txt, whose 56-byte name comes before its offset field. Byte 2 of that
			// little-endian offset becomes 0x7F, which turns offset 17 (the 12-byte header plus
			// the 5 bytes of ok.txt) into 0x7F0011, far past the end of the file.
			data[data.Length - 128 + 56 + 2] = 0x7F;
			File.WriteAllBytes(pak, data);
			string output;
			Assert.Equal(1, TestFiles.Run(Extractor, folder, out output, "bad.pak", "out"));
			Assert.Contains("Extracting broken.txt...Error: ", output);
			// Only the entry that points outside the file is missing; the entries before and after
			// it are still written.
			Assert.Equal(new[] { "ok.txt", "ok2.txt" }, Directory.GetFiles(Path.Combine(folder, "out")).Select(Path.GetFileName).OrderBy(n => n));
		}

		[Fact]
		public void HelpAndArgumentErrors()
		{
			string output;
			Assert.Equal(0, TestFiles.Run(Extractor, TestFiles.NewFolder(), out output, "/help"));
			Assert.Contains("/fallbacksoundformat:<extension>", output);
			Assert.Equal(1, TestFiles.Run(Extractor, TestFiles.NewFolder(), out output));
			Assert.Contains("Error: Invalid number of parameters.", output);
			Assert.Equal(1, TestFiles.Run(Extractor, TestFiles.NewFolder(), out output, "a.pak", "out", "/zip"));
			Assert.Contains("Error: Invalid option \"/zip\".", output);
		}

		[Fact]
		public void ParserReadsOptionsAndRejectsBadOnes()
		{
			ExtractorParameters parameters = CommandLineParser.Parse(new string[] {
				" a.pak ; ;b.pak", @"C:\out", "/IF:png", "/rd:C:\\x;y", "/AS", "/e" });
			Assert.Equal(new[] { "a.pak", "b.pak" }, parameters.GetParsedInputFiles());
			Assert.Equal(new[] { "C:\\x", "y" }, parameters.GetParsedRootDirs());
			Assert.Equal("png", parameters.ImageFormat);
			Assert.True(parameters.AllowScanning && parameters.AutoExtract && !parameters.InputFileSubDir);
			Assert.True(CommandLineParser.Parse(new string[] { "/?" }).Help);
			// Each of these is refused in turn: an option that needs a value but has none, a third
			// positional argument, a missing output folder, and one root directory for two input
			// files.
			foreach (string[] args in new string[][] {
				new string[] { "a.pak", "out", "/sf" },
				new string[] { "a.pak", "out", "extra" },
				new string[] { "a.pak" },
				new string[] { "out", "/s" },
				new string[] { "a.pak;b.pak", "out", "/rootdir:x" },
			}) {
				Assert.Throws<ArgumentException>(() => CommandLineParser.Parse(args));
			}
		}

		[Fact]
		public void FileErrorsAreRetriedSkippedOrAbortTheRun()
		{
			string folder = TestFiles.NewFolder();
			TestFiles.Pak(Path.Combine(folder, "1.pak"), "a", Readme, "b", Readme);
			TestFiles.Pak(Path.Combine(folder, "2.pak"), "c", Readme);
			foreach (ErrorAction action in new ErrorAction[] { ErrorAction.Retry, ErrorAction.Skip, ErrorAction.Abort }) {
				string outputDir = Path.Combine(folder, action.ToString());
				List<string> events = new List<string>();
				BaseExtractor extractor = new BaseExtractor();
				extractor.FileExtracted += (s, e) => events.Add(e.FileName);
				extractor.ArchiveProgress += (s, e) => Assert.True(e.Done <= e.Total);
				extractor.FileExtractError += (s, e) => {
					events.Add("error " + e.FileName);
					// The first error is answered with the action; a retry then succeeds.
					e.Action = action;
					Directory.Delete(Path.Combine(outputDir, "a"));
				};
				// A folder where the file "a" goes makes its extraction fail.
				Directory.CreateDirectory(Path.Combine(outputDir, "a"));
				CreateRunner(extractor, folder, outputDir).Run();
				// Retry extracts a again after the error and Skip goes on with b. Abort ends the
				// whole run, so neither b nor c, which is in the second archive, is reported.
				string expected = action == ErrorAction.Retry ? "error a,a,b,c" : action == ErrorAction.Skip ? "error a,b,c" : "error a";
				Assert.Equal(expected, string.Join(",", events));
			}
		}

		[Fact]
		public void JobErrorRetryRunsTheJobAgain()
		{
			string folder = TestFiles.NewFolder();
			// Five ASCII bytes under a .pak name are accepted by no archive plugin, so the job
			// fails with Unknown file format.
			File.WriteAllBytes(Path.Combine(folder, "1.pak"), Readme);
			ExtractorRunner runner = CreateRunner(new BaseExtractor(), folder, Path.Combine(folder, "out"));
			int errors = 0;
			runner.JobError += (s, e) => {
				Assert.Equal("Unknown file format.", e.Message);
				// A retry is asked for after the first and second errors, so the job runs three
				// times in all, and Finished is still raised once the third error is not retried.
				e.Retry = ++errors < 3;
			};
			bool finished = false;
			runner.Finished += (s, e) => finished = true;
			runner.Run();
			Assert.Equal(3, errors);
			Assert.True(finished);
		}

		/// <summary>
		/// Creates the runner of the jobs for every PAK file of a folder, as the programs do.
		/// </summary>
		private static ExtractorRunner CreateRunner(BaseExtractor extractor, string folder, string outputDir)
		{
			ExtractorParameters parameters = new ExtractorParameters();
			parameters.InputFiles = Path.Combine(folder, "*.pak");
			parameters.OutputDir = outputDir;
			ArchivePluginManager archives = new ArchivePluginManager();
			// Only the archive plugins are enumerated here; the job queue comes from the wildcard
			// in InputFiles.
			archives.EnumeratePlugins();
			ImagePluginManager images = new ImagePluginManager();
			SoundPluginManager sounds = new SoundPluginManager();
			Queue<ExtractJob> jobs = new JobQueueCreator().CreateJobQueue(parameters, archives, images, sounds);
			return new ExtractorRunner(jobs, extractor, archives, images, sounds, new ScanPluginManager());
		}
	}
}
