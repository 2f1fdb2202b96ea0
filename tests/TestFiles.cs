using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

using Xunit;

namespace Ravioli.Tests
{
	/// <summary>
	/// Makes test input files and runs the built programs.
	/// </summary>
	internal static class TestFiles
	{
		/// <summary>
		/// Creates a new empty folder.
		/// </summary>
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ravioli-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Runs a program of the test's folder under Mono in a working folder.
		/// </summary>
		public static int Run(string program, string folder, out string output, params string[] args)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program);
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			info.WorkingDirectory = folder;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info)) {
				output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(60000), program + " did not end");
				return process.ExitCode;
			}
		}

		/// <summary>
		/// Writes a PAK archive.
		/// </summary>
		public static void Pak(string path, params object[] namesAndData)
		{
			MemoryStream data = new MemoryStream();
			MemoryStream directory = new MemoryStream();
			BinaryWriter entries = new BinaryWriter(directory);
			for (int i = 0; i < namesAndData.Length; i += 2) {
				byte[] content = (byte[])namesAndData[i + 1];
				byte[] name = new byte[56];
				Encoding.ASCII.GetBytes((string)namesAndData[i]).CopyTo(name, 0);
				entries.Write(name);
				entries.Write(12 + (int)data.Length);
				entries.Write(content.Length);
				data.Write(content, 0, content.Length);
			}
			BinaryWriter writer = new BinaryWriter(File.Create(path));
			writer.Write(Encoding.ASCII.GetBytes("PACK"));
			writer.Write(12 + (int)data.Length);
			writer.Write((int)directory.Length);
			writer.Write(data.ToArray());
			writer.Write(directory.ToArray());
			writer.Close();
		}

		/// <summary>
		/// A 24-bit bitmap of 4 x 3 pixels, each pixel a different colour.
		/// </summary>
		public static byte[] Bmp()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("BM"));
			writer.Write(54 + 36);
			writer.Write(0);
			writer.Write(54);
			foreach (int value in new int[] { 40, 4, 3, 0x180001, 0, 36, 2835, 2835, 0, 0 }) {
				writer.Write(value);
			}
			for (int i = 0; i < 12; i++) {
				writer.Write(new byte[] { (byte)(i * 20), (byte)(200 - i * 10), (byte)(i * 7) });
			}
			return stream.ToArray();
		}

		/// <summary>
		/// A PCM Wave file.
		/// </summary>
		public static byte[] Wav(int rate, int bits, int channels, int sampleBytes)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(36 + sampleBytes);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)channels);
			writer.Write(rate);
			writer.Write(rate * channels * bits / 8);
			writer.Write((short)(channels * bits / 8));
			writer.Write((short)bits);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(sampleBytes);
			writer.Write(Samples(sampleBytes));
			return stream.ToArray();
		}

		/// <summary>
		/// A Creative Voice file of 8-bit mono samples at 8000 Hz.
		/// </summary>
		public static byte[] Voc(int sampleBytes)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("Creative Voice File\x1A"));
			writer.Write(new byte[] { 26, 0, 0x0A, 0x01, 0x29, 0x11, 1 });
			writer.Write(sampleBytes + 2);
			stream.Position -= 1;
			writer.Write(new byte[] { 256 - 125, 0 });
			writer.Write(Samples(sampleBytes));
			writer.Write((byte)0);
			return stream.ToArray();
		}

		/// <summary>
		/// Sample bytes that differ from each other.
		/// </summary>
		public static byte[] Samples(int count)
		{
			return Enumerable.Range(0, count).Select(i => (byte)(i * 7)).ToArray();
		}

		/// <summary>
		/// Bytes that hold none of the detectors' signatures.
		/// </summary>
		public static byte[] Filler(int count)
		{
			return Enumerable.Repeat((byte)'x', count).ToArray();
		}
	}
}
