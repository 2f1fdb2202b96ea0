using System.IO;

namespace Ravioli.ArchiveInterface
{
	/// <summary>
	/// A plug-in that finds files of its format inside other data.
	/// </summary>
	public interface IFileDetector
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
		/// Gets the category of the format ("Images", "Sounds").
		/// </summary>
		string Category { get; }

		/// <summary>
		/// Gets the bytes that every file of the format starts with.
		/// </summary>
		byte[] Signature { get; }

		/// <summary>
		/// Checks the data where <see cref="Signature"/> matched.
		/// </summary>
		/// <param name="stream">Stream standing where the signature matched.</param>
		/// <returns>The length of the file that starts there, or 0 where it is not one.</returns>
		long Detect(Stream stream);
	}
}
