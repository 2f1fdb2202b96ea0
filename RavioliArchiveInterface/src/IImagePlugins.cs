using System.Drawing;
using System.IO;

namespace Ravioli.ArchiveInterface
{
	/// <summary>
	/// A plug-in that reads an image format.
	/// </summary>
	public interface IImageLoader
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
		/// Reads an image.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <returns>The image, independent of the stream.</returns>
		Image LoadImage(Stream stream);
	}

	/// <summary>
	/// A plug-in that writes an image format.
	/// </summary>
	public interface IImageSaver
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
		/// Writes an image.
		/// </summary>
		/// <param name="image">Image to write.</param>
		/// <param name="stream">Stream to write to.</param>
		void SaveImage(Image image, Stream stream);
	}
}
