/*
 * Runs the console extractor on one PAK archive of pictures and sounds with the image and sound
 * format options, and compares the written files byte for byte with what TestFiles builds. The
 * Wave and Creative Voice plugins are also driven directly for load and save round trips. Each
 * test builds its own archive in a fresh folder through MakeMedia.
 */
using System;
using System.Drawing;
using System.IO;

using Ravioli.ArchiveInterface;
using Ravioli.Plugins;
using Xunit;

namespace Ravioli.Tests
{
	/// <summary>
	/// Image and sound conversion during extraction, and the sound formats' rules.
	/// </summary>
	public class ConversionTests
	{
		private const string Extractor = "RExtractorConsole.exe";

		/// <summary>
		/// Writes media.pak: a.bmp, b.png, c.wav (8-bit mono), d.wav (16-bit stereo), e.voc, broken.bmp.
		/// </summary>
		private static string MakeMedia()
		{
			string folder = TestFiles.NewFolder();
			MemoryStream png = new MemoryStream();
			using (Bitmap bitmap = new Bitmap(2, 2)) {
				bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			}
			// The last entry has the bitmap signature but only five bytes, fewer than the 54-byte
			// header of TestFiles.Bmp, and it is the entry the image test expects to be kept with
			// a warning.
			TestFiles.Pak(Path.Combine(folder, "media.pak"), "a.bmp", TestFiles.Bmp(), "b.png", png.ToArray(),
				"c.wav", TestFiles.Wav(8000, 8, 1, 50), "d.wav", TestFiles.Wav(22050, 16, 2, 40),
				"e.voc", TestFiles.Voc(30), "broken.bmp", new byte[] { (byte)'B', (byte)'M', 1, 2, 3 });
			return folder;
		}

		[Fact]
		public void ImagesAreConvertedAndBrokenOnesKeptWithAWarning()
		{
			string folder = MakeMedia();
			string output;
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "media.pak", "out", "/imageformat:png"));
			Assert.Contains("6 file(s) extracted, 0 error(s), 1 warning(s)", output);
			Assert.Contains("Warning: broken.bmp: ", output);
			Assert.False(File.Exists(Path.Combine(folder, "out", "a.bmp")));
			using (Bitmap converted = new Bitmap(Path.Combine(folder, "out", "a.png")))
			using (Bitmap original = new Bitmap(new MemoryStream(TestFiles.Bmp()))) {
				Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, converted.RawFormat);
				// Bmp gives each pixel its own colour, so a match at (3, 1), the last column of
				// the middle row, shows that the conversion kept pixels in their places.
				Assert.Equal(original.GetPixel(3, 1), converted.GetPixel(3, 1));
			}
			Assert.Equal(5, File.ReadAllBytes(Path.Combine(folder, "out", "broken.bmp")).Length);
		}

		[Fact]
		public void VocIsConvertedToWave()
		{
			string folder = MakeMedia();
			string output;
			// The format name works in upper case; the VOC of 30 sample bytes comes out as the
			// 8000 Hz, 8-bit mono Wave of the same bytes (44 + 30 = 74 bytes), while c.wav,
			// already Wave, stays as it was.
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "media.pak", "out", "/soundformat:WAV"));
			Assert.Equal(TestFiles.Wav(8000, 8, 1, 30), File.ReadAllBytes(Path.Combine(folder, "out", "e.wav")));
			Assert.Equal(TestFiles.Wav(8000, 8, 1, 50), File.ReadAllBytes(Path.Combine(folder, "out", "c.wav")));
		}

		[Fact]
		public void FallbackFormatTakesWhatVocCannotHold()
		{
			string folder = MakeMedia();
			string output;
			// The short option names are used here; d.wav is 16-bit stereo, which VOC cannot hold,
			// so it goes to the fallback format, and because that is Wave again it keeps its exact
			// bytes with no warning.
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "media.pak", "out", "/sf:voc", "/fsf:wav"));
			Assert.Contains("0 warning(s)", output);
			Assert.Equal(TestFiles.Voc(50), File.ReadAllBytes(Path.Combine(folder, "out", "c.voc")));
			Assert.Equal(TestFiles.Wav(22050, 16, 2, 40), File.ReadAllBytes(Path.Combine(folder, "out", "d.wav")));
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "media.pak", "nofallback", "/sf:voc"));
			Assert.Contains("Warning: d.wav: ", output);
			Assert.Equal(TestFiles.Wav(22050, 16, 2, 40), File.ReadAllBytes(Path.Combine(folder, "nofallback", "d.wav")));
		}

		[Fact]
		public void UnknownFormatsAreRejected()
		{
			string folder = MakeMedia();
			string output;
			Assert.Equal(1, TestFiles.Run(Extractor, folder, out output, "media.pak", "out", "/if:xyz"));
			Assert.Contains("Error: Unknown image format \"xyz\".", output);
			Assert.Equal(1, TestFiles.Run(Extractor, folder, out output, "media.pak", "out", "/sf:xyz"));
			Assert.Contains("Error: Unknown sound format \"xyz\".", output);
		}

		[Fact]
		public void SoundsSurviveARoundTrip()
		{
			// 41 sample bytes is not a whole number of 4-byte stereo frames, yet saving and
			// reloading gives back the same samples.
			SoundData stereo = new WaveSound().LoadSound(new MemoryStream(TestFiles.Wav(44100, 16, 2, 41)));
			Assert.Equal(new[] { 44100, 16, 2 }, new[] { stereo.SampleRate, stereo.BitsPerSample, stereo.Channels });
			MemoryStream wav = new MemoryStream();
			new WaveSound().SaveSound(stereo, wav);
			Assert.Equal(stereo.Samples, new WaveSound().LoadSound(new MemoryStream(wav.ToArray())).Samples);

			SoundData mono = new VocSound().LoadSound(new MemoryStream(TestFiles.Voc(20)));
			Assert.Equal(8000, mono.SampleRate);
			MemoryStream voc = new MemoryStream();
			new VocSound().SaveSound(mono, voc);
			Assert.Equal(TestFiles.Voc(20), voc.ToArray());
			// VOC saving takes only 8-bit mono: the stereo sound fails, and so does the mono one
			// once it claims 16 bits per sample.
			Assert.Throws<NotSupportedException>(() => new VocSound().SaveSound(stereo, new MemoryStream()));
			mono.BitsPerSample = 16;
			Assert.Throws<NotSupportedException>(() => new VocSound().SaveSound(mono, new MemoryStream()));
		}
	}
}
