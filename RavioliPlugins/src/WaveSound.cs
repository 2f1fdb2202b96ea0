/*
 * Reads, writes and detects PCM Wave files. The scanner calls Detect where "RIFF" matched; Detect
 * accepts the data when the form type is WAVE and the length from the RIFF size field fits in the
 * stream. LoadSound walks the chunks after the RIFF header, takes the format from "fmt ", and
 * returns at the first "data" chunk after it. SaveSound writes a 44-byte header followed by the
 * samples.
 */
using System;
using System.IO;
using System.Text;

using Ravioli.ArchiveInterface;

namespace Ravioli.Plugins
{
	/// <summary>
	/// PCM Wave audio: "RIFF" and "WAVE" with "fmt " and "data" chunks.
	/// </summary>
	public class WaveSound : ISoundPlayer, IFileDetector
	{
		/// <inheritdoc/>
		public string TypeName {
			get { return "Wave audio"; }
		}

		/// <inheritdoc/>
		public string[] Extensions {
			get { return new string[] { ".wav" }; }
		}

		/// <inheritdoc/>
		public string Category {
			get { return "Sounds"; }
		}

		/// <inheritdoc/>
		public byte[] Signature {
			get { return Encoding.ASCII.GetBytes("RIFF"); }
		}

		/// <inheritdoc/>
		public long Detect(Stream stream)
		{
			long start = stream.Position;
			byte[] header = new BinaryReader(stream).ReadBytes(12);
			if (header.Length < 12 || Encoding.ASCII.GetString(header, 8, 4) != "WAVE") {
				return 0;
			}
			// The RIFF size excludes "RIFF" and the size field itself; for example, a size of 1000
			// gives a length of 1008.
			long length = BitConverter.ToUInt32(header, 4) + 8L;
			return start + length <= stream.Length ? length : 0;
		}

		/// <inheritdoc/>
		public SoundData LoadSound(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF" || reader.ReadInt32() < 4 ||
				Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE") {
				throw new InvalidDataException("The file is no Wave file.");
			}
			SoundData sound = null;
			// The loop ends only by returning; without a data chunk after "fmt ", reading past the
			// end throws from the reader.
			while (true) {
				string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
				int size = reader.ReadInt32();
				if (chunk == "fmt ") {
					byte[] format = reader.ReadBytes(size);
					// Only format tag 1 is accepted; the fields that follow are read at offsets 2,
					// 4 and 14 of the chunk.
					if (BitConverter.ToInt16(format, 0) != 1) {
						throw new NotSupportedException("Only PCM Wave files are supported.");
					}
					sound = new SoundData();
					sound.Channels = BitConverter.ToInt16(format, 2);
					sound.SampleRate = BitConverter.ToInt32(format, 4);
					sound.BitsPerSample = BitConverter.ToInt16(format, 14);
				} else if (chunk == "data" && sound != null) {
					sound.Samples = reader.ReadBytes(size);
					return sound;
				} else {
					reader.ReadBytes(size);
				}
				// Chunks with an odd size are followed by a pad byte that the size does not count.
				if (size % 2 == 1) {
					reader.ReadByte();
				}
			}
		}

		/// <inheritdoc/>
		public void SaveSound(SoundData sound, Stream stream)
		{
			// Bytes per frame; for example, 2 channels at 16 bits give 4.
			int blockAlign = sound.Channels * sound.BitsPerSample / 8;
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			// 36 counts "WAVE", the 24-byte fmt chunk and the data chunk's 8-byte header; for
			// example, 1001 sample bytes give 36 + 1001 + 1 = 1038.
			writer.Write(36 + sound.Samples.Length + sound.Samples.Length % 2);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)sound.Channels);
			writer.Write(sound.SampleRate);
			// Bytes per second; for example, 22050 Hz with a 4-byte frame gives 88200.
			writer.Write(sound.SampleRate * blockAlign);
			writer.Write((short)blockAlign);
			writer.Write((short)sound.BitsPerSample);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(sound.Samples.Length);
			writer.Write(sound.Samples);
			if (sound.Samples.Length % 2 == 1) {
				writer.Write((byte)0);
			}
			writer.Flush();
		}
	}
}
