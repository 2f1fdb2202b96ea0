using System;
using System.IO;

namespace Ravioli.ArchiveInterface
{
	/// <summary>
	/// A plug-in that lists and extracts the files of an archive or a game.
	/// </summary>
	public interface IArchivePlugin : IDisposable
	{
		/// <summary>
		/// Gets the name of the format.
		/// </summary>
		string TypeName { get; }

		/// <summary>
		/// Gets the file extensions of the format, each with its period (".pak").
		/// </summary>
		string[] Extensions { get; }

		/// <summary>
		/// Gets the files held, after the plug-in was opened.
		/// </summary>
		DirectoryEntry[] Files { get; }

		/// <summary>
		/// Writes the data of a file to the output stream.
		/// </summary>
		/// <param name="file">One of <see cref="Files"/>.</param>
		/// <param name="output">Stream to write to.</param>
		void ExtractFile(DirectoryEntry file, Stream output);
	}

	/// <summary>
	/// An archive plug-in that reads one archive file.
	/// </summary>
	public interface IArchive : IArchivePlugin
	{
		/// <summary>
		/// Checks whether the stream holds this format, reading from its start.
		/// </summary>
		/// <param name="stream">Stream to check.</param>
		/// <returns><c>true</c> if the format is recognized.</returns>
		bool IsValidFormat(Stream stream);

		/// <summary>
		/// Reads the directory and keeps the stream for <see cref="IArchivePlugin.ExtractFile"/>.
		/// The caller closes the stream.
		/// </summary>
		/// <param name="stream">Stream of the archive.</param>
		void Open(Stream stream);
	}

	/// <summary>
	/// An archive plug-in that reads a game's files from the game's root directory.
	/// </summary>
	public interface IGameViewer : IArchivePlugin
	{
		/// <summary>
		/// Reads the game's files.
		/// </summary>
		/// <param name="fileSystem">Access to the game's root directory.</param>
		void Open(FileSystemAbstractor fileSystem);
	}
}
