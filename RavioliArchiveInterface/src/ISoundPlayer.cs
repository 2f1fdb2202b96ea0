using System.IO;

namespace Ravioli.ArchiveInterface
{
	/// <summary>
	/// PCM sound data as in a WAV file: 8-bit unsigned or 16-bit signed little-endian samples,
	/// channels interleaved.
	/// </summary>
	public class SoundData
	{
		/// <summary>
		/// Gets or sets the samples per second.
		/// </summary>
		public int SampleRate { get; set; }

		/// <summary>
		/// Gets or sets the bits of one sample (8 or 16).
		/// </summary>
		public int BitsPerSample { get; set; }

		/// <summary>
		/// Gets or sets the number of channels.
		/// </summary>
		public int Channels { get; set; }

		/// <summary>
		/// Gets or sets the sample bytes.
		/// </summary>
		public byte[] Samples { get; set; }
	}

	/// <summary>
	/// A plug-in that reads and writes a sound format.
	/// </summary>
	public interface ISoundPlayer
	{
		/// <summary>
		/// Gets the name of the format.
		/// </summary>
		string TypeName { get; }

		/// <summary>
		/// Gets the file extensions of the format, each with its period.
		/// </summary>
		string[] Extensions { get; }

		/// <summary>
		/// Reads a sound.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <returns>The sound.</returns>
		SoundData LoadSound(Stream stream);

		/// <summary>
		/// Writes a sound. Throws <see cref="System.NotSupportedException"/> where the format
		/// cannot hold that sound.
		/// </summary>
		/// <param name="sound">Sound to write.</param>
		/// <param name="stream">Stream to write to.</param>
		void SaveSound(SoundData sound, Stream stream);
	}
}
