/*
 * Reads and writes Creative Voice sound as 8-bit unsigned mono SoundData. LoadSound checks the
 * header text and the 0x1A byte, then jumps to the first block using the header's offset field. It
 * then walks typed blocks until a zero type or the end of the stream, appending the samples of
 * type 1 blocks and skipping all others. SaveSound writes the same layout: a header, a single type
 * 1 block holding every sample, and a zero terminator.
 */
using System;
using System.IO;
using System.Text;

using Ravioli.ArchiveInterface;

namespace Ravioli.Plugins
{
	/// <summary>
	/// Creative Voice files of 8-bit unsigned mono sound data blocks.
	/// </summary>
	public class VocSound : ISoundPlayer
	{
		/// <summary>
		/// The text that every Creative Voice file starts with, before the byte 0x1A.
		/// </summary>
		private const string Header = "Creative Voice File";

		/// <inheritdoc/>
		public string TypeName {
			get { return "Creative Voice"; }
		}

		/// <inheritdoc/>
		public string[] Extensions {
			get { return new string[] { ".voc" }; }
		}

		/// <inheritdoc/>
		public SoundData LoadSound(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			long start = stream.Position;
			if (Encoding.ASCII.GetString(reader.ReadBytes(Header.Length)) != Header || reader.ReadByte() != 0x1A) {
				throw new InvalidDataException("The file is no Creative Voice file.");
			}
			// The offset is counted from the file's start, so it is added to start and the stream
			// need not begin at position 0.
			stream.Position = start + reader.ReadUInt16();
			SoundData sound = new SoundData();
			sound.Channels = 1;
			sound.BitsPerSample = 8;
			MemoryStream samples = new MemoryStream();
			int type;
			while ((type = stream.ReadByte()) > 0) {
				byte[] size = reader.ReadBytes(3);
				// The block length is a 24-bit little-endian value; for example, bytes 02 10 00
				// give 4098.
				int length = size[0] | size[1] << 8 | size[2] << 16;
				if (type == 1) {
					int timeConstant = reader.ReadByte();
					if (reader.ReadByte() != 0) {
						throw new NotSupportedException("Only 8-bit unsigned PCM is supported.");
					}
					// For example, a time constant of 156 gives 1000000 / 100 = 10000 Hz; if there
					// are several type 1 blocks, the last one sets the rate.
					sound.SampleRate = 1000000 / (256 - timeConstant);
					// The block length includes the time constant and codec bytes already read,
					// hence the minus 2.
					samples.Write(reader.ReadBytes(length - 2), 0, length - 2);
				} else {
					reader.ReadBytes(length);
				}
			}
			sound.Samples = samples.ToArray();
			return sound;
		}

		/// <inheritdoc/>
		public void SaveSound(SoundData sound, Stream stream)
		{
			if (sound.BitsPerSample != 8 || sound.Channels != 1) {
				throw new NotSupportedException("Creative Voice files hold only 8-bit mono sound.");
			}
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes(Header));
			writer.Write((byte)0x1A);
			// 26 is the header's own size: 19 text bytes, the marker, this offset, the version and
			// the check value.
			writer.Write((ushort)26);
			writer.Write((ushort)0x010A);
			writer.Write((ushort)(~0x010A + 0x1234));
			int length = sound.Samples.Length + 2;
			writer.Write((byte)1);
			writer.Write(new byte[] { (byte)length, (byte)(length >> 8), (byte)(length >> 16) });
			// This inverts LoadSound's rate formula and rounds down; for example, 11025 Hz writes
			// 166, which loads back as 11111 Hz.
			writer.Write((byte)(256 - 1000000 / sound.SampleRate));
			writer.Write((byte)0);
			writer.Write(sound.Samples);
			// This zero block type ends LoadSound's loop.
			writer.Write((byte)0);
			writer.Flush();
		}
	}
}
