/*
 * Runs the scanner console over data.bin, a file whose layout MakeData fixes, and checks its
 * listing, statistics, options and exit codes. The bitmap and Wave detectors,
 * PostProcessing.AddUnknownEntries and FileScanner are also called directly. Every expected offset
 * and name in the assertions follows from that layout, which is 845 bytes long in all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Ravioli.AppShared;
using Ravioli.Plugins;
using Ravioli.Scanner;
using Xunit;

namespace Ravioli.Tests
{
	/// <summary>
	/// The scanner console's jobs and the scanning rules.
	/// </summary>
	public class ScannerTests
	{
		private const string Scanner = "RScannerConsole.exe";

		/// <summary>
		/// Writes data.bin: 100 bytes, a BMP of 90 bytes at 100, 300 bytes, a WAV of 104 bytes
		/// at 490, 50 bytes, a WAV at 644, 77 bytes.
		/// </summary>
		private static string MakeData(string folder)
		{
			// Each Wave is a 44-byte header plus its samples, so 60 sample bytes give 104 bytes
			// and 80 give 124.
			byte[] data = TestFiles.Filler(100).Concat(TestFiles.Bmp()).Concat(TestFiles.Filler(300))
				.Concat(TestFiles.Wav(8000, 8, 1, 60)).Concat(TestFiles.Filler(50))
				.Concat(TestFiles.Wav(22050, 16, 2, 80)).Concat(TestFiles.Filler(77)).ToArray();
			File.WriteAllBytes(Path.Combine(folder, "data.bin"), data);
			return folder;
		}

		[Fact]
		public void ListsFoundFilesWithStatistics()
		{
			string output;
			Assert.Equal(0, TestFiles.Run(Scanner, MakeData(TestFiles.NewFolder()), out output, "data.bin"));
			Assert.Contains("Progress: 100% completed, 3 items found.", output);
			// Items are named after their offset in eight hex digits (100 is 0x64), while the
			// offset and length columns are decimal.
			Assert.Contains(" 00000064.bmp         Windows Bitmap                 100          90", output);
			Assert.Contains(" 000001EA.wav         Wave audio                     490          104", output);
			Assert.Contains(" Wave audio                     2", output);
			Assert.Contains(" Windows Bitmap                 1", output);
		}

		[Fact]
		public void HexShowsOffsetsAndLengthsInHex()
		{
			string output;
			Assert.Equal(0, TestFiles.Run(Scanner, MakeData(TestFiles.NewFolder()), out output, "data.bin", "/hex"));
			// With /hex both columns turn hexadecimal, so the length 90 shows as 0x5A.
			Assert.Contains(" 00000064.bmp         Windows Bitmap                 0x00000064   0x0000005A", output);
		}

		[Fact]
		public void UnknownsListsTheGaps()
		{
			string output;
			Assert.Equal(0, TestFiles.Run(Scanner, MakeData(TestFiles.NewFolder()), out output, "data.bin", "/u"));
			Assert.Contains(" 00000000.dat         Unknown                        0            100", output);
			// The gaps around the found items become Unknown entries named after their offsets.
			// The four gaps start at 0, 190 (0xBE), 594 and 768.
			Assert.Contains(" 000000BE.dat         Unknown                        190          300", output);
			Assert.Contains(" Unknown                        4", output);
		}

		[Fact]
		public void RangeScansOnlyThere()
		{
			string folder = MakeData(TestFiles.NewFolder());
			string output;
			// The range end may be written in hex; the Wave at 644 (0x284) lies past 0x200 = 512,
			// so only the Wave at 490 is found.
			Assert.Equal(0, TestFiles.Run(Scanner, folder, out output, "data.bin", "/range:100-0x200"));
			Assert.Contains(" Wave audio                     1", output);
			Assert.DoesNotContain("00000284.wav", output);
			// A single number with no end is refused with exit code 1, and so is a start that lies
			// after the end.
			Assert.Equal(1, TestFiles.Run(Scanner, folder, out output, "data.bin", "/range:5"));
			Assert.Contains("Error: Invalid value for option \"/range\".", output);
			Assert.NotEqual(0, TestFiles.Run(Scanner, folder, out output, "data.bin", "/range:9-3"));
			Assert.Contains("Error: ", output);
		}

		[Fact]
		public void SavedResultsAreLoadedAndExtractFromTheScannedFile()
		{
			string folder = MakeData(TestFiles.NewFolder());
			string output;
			Assert.Equal(0, TestFiles.Run(Scanner, folder, out output, "data.bin", "/save"));
			Assert.True(File.Exists(Path.Combine(folder, "data.rsr")));
			Assert.Equal(0, TestFiles.Run(Scanner, folder, out output, "data.bin", "/save:x.rsr"));
			string other = TestFiles.NewFolder();
			// Run from another folder, the saved results are loaded without a new scan, and the
			// bitmap is still read out of data.bin, which lies beside the results file.
			Assert.Equal(0, TestFiles.Run(Scanner, other, out output, Path.Combine("..", Path.GetFileName(folder), "x.rsr"), "/extract:out"));
			Assert.Contains("Loading ", output);
			Assert.DoesNotContain("Scanning ", output);
			Assert.Equal(TestFiles.Bmp(), File.ReadAllBytes(Path.Combine(other, "out", "00000064.bmp")));
		}

		[Fact]
		public void ExtractWritesIntoAFolderNamedAfterTheInput()
		{
			string folder = MakeData(TestFiles.NewFolder());
			string output;
			Assert.Equal(0, TestFiles.Run(Scanner, folder, out output, "data.bin", "/e"));
			// /e writes into a folder named after the input without its extension, and it holds
			// only the three found items, no gap files.
			Assert.Equal(TestFiles.Wav(22050, 16, 2, 80), File.ReadAllBytes(Path.Combine(folder, "data", "00000284.wav")));
			Assert.Equal(3, Directory.GetFiles(Path.Combine(folder, "data")).Length);
		}

		[Fact]
		public void DetectorsAndHelpAreShown()
		{
			string output;
			Assert.Equal(0, TestFiles.Run(Scanner, TestFiles.NewFolder(), out output, "/detectors"));
			Assert.Contains(" Windows Bitmap                 .bmp       RavioliPlugins.dll", output);
			Assert.Contains("Sounds:", output);
			Assert.Equal(0, TestFiles.Run(Scanner, TestFiles.NewFolder(), out output, "/?"));
			Assert.Contains("Syntax: RScannerConsole.exe", output);
		}

		[Fact]
		public void ErrorsEndWithTheirExitCodes()
		{
			string output;
			Assert.Equal(1, TestFiles.Run(Scanner, TestFiles.NewFolder(), out output));
			Assert.Contains("Error: Invalid number of parameters.", output);
			Assert.Equal(1, TestFiles.Run(Scanner, TestFiles.NewFolder(), out output, "x.bin", "/bad"));
			// A missing input file has its own exit code, 2, unlike the argument errors, which
			// give 1.
			Assert.Equal(2, TestFiles.Run(Scanner, TestFiles.NewFolder(), out output, "missing.bin"));
			Assert.Contains("Error: ", output);
		}

		[Fact]
		public void DetectorsRejectLengthsOutsideTheData()
		{
			byte[] bmp = TestFiles.Bmp();
			BmpImage bmpDetector = new BmpImage();
			Assert.Equal(bmp.Length, bmpDetector.Detect(new MemoryStream(bmp)));
			// Detect returns the whole length of a found file, and 0 when the stream ends before
			// the length the header declares.
			Assert.Equal(0, bmpDetector.Detect(new MemoryStream(bmp, 0, bmp.Length - 1)));
			bmp[2] = 25;
			bmp[3] = 0;
			// Bytes 2 and 3 make the declared file size 25, smaller than the bitmap's own 54-byte
			// header, and that is rejected; a stream of only 20 bytes is rejected too.
			Assert.Equal(0, bmpDetector.Detect(new MemoryStream(bmp)));
			Assert.Equal(0, bmpDetector.Detect(new MemoryStream(bmp, 0, 20)));

			byte[] wav = TestFiles.Wav(8000, 8, 1, 10);
			WaveSound wavDetector = new WaveSound();
			Assert.Equal(wav.Length, wavDetector.Detect(new MemoryStream(wav)));
			Assert.Equal(0, wavDetector.Detect(new MemoryStream(wav, 0, wav.Length - 1)));
			// Byte 8 starts the WAVE tag after the RIFF header, so a changed tag is not detected.
			wav[8] = (byte)'X';
			Assert.Equal(0, wavDetector.Detect(new MemoryStream(wav)));
		}

		[Fact]
		public void UnknownEntriesFillEveryGapInOffsetOrder()
		{
			List<ScanDirectoryEntry> entries = new List<ScanDirectoryEntry> {
				new ScanDirectoryEntry { Name = "b", TypeName = "B", Offset = 50, Length = 10 },
				new ScanDirectoryEntry { Name = "a", TypeName = "A", Offset = 0, Length = 20 },
				new ScanDirectoryEntry { Name = "c", TypeName = "C", Offset = 60, Length = 40 },
			};
			List<ScanDirectoryEntry> result = PostProcessing.AddUnknownEntries(entries, 100);
			// Entries come back sorted by offset, with one unknown entry for the gap from 20 to
			// 50. No other gaps arise, because b and c touch and c ends at the total length.
			Assert.Equal(new[] { "a", "00000014.dat", "b", "c" }, result.Select(e => e.Name));
			Assert.Equal(30, result[1].Length);
			Assert.True(((DirectoryEntryWithUnknowns)result[1]).IsUnknown);
			// With no entries at all, the whole length becomes one unknown entry at offset 0.
			Assert.Equal("00000000.dat", PostProcessing.AddUnknownEntries(new ScanDirectoryEntry[0], 5).Single().Name);
		}

		[Fact]
		public void RangesOutsideTheFileAreRejected()
		{
			string fileName = Path.Combine(MakeData(TestFiles.NewFolder()), "data.bin");
			ScanPluginManager manager = new ScanPluginManager();
			manager.EnumeratePlugins();
			FileScanner scanner = new FileScanner(manager);
			long size = new FileInfo(fileName).Length;
			// A range that reaches the file size, 845 here, a negative start and an end before the
			// start are refused. A range from 100 to 100 still yields one entry, from the bitmap
			// that starts there.
			Assert.Throws<ArgumentException>(() => scanner.Scan(fileName, new ScanRange(0, size)));
			Assert.Throws<ArgumentException>(() => scanner.Scan(fileName, new ScanRange(-1, 10)));
			Assert.Throws<ArgumentException>(() => scanner.Scan(fileName, new ScanRange(10, 9)));
			Assert.Single(scanner.Scan(fileName, new ScanRange(100, 100)).Entries);
		}
	}
}
