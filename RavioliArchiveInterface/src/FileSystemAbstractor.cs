using System;
using System.IO;

namespace Ravioli.ArchiveInterface
{
	/// <summary>
	/// Gives a game viewer access to the files of a game's root directory.
	/// </summary>
	public class FileSystemAbstractor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileSystemAbstractor"/> class.
		/// </summary>
		/// <param name="inputFile">The game's input file.</param>
		/// <param name="rootDirectory">The game's root directory.</param>
		public FileSystemAbstractor(string inputFile, string rootDirectory)
		{
			this.inputFile = inputFile;
			this.rootDirectory = rootDirectory;
		}

		/// <summary>
		/// Gets the input file's name followed by the root directory in brackets.
		/// </summary>
		public string DisplayFileName {
			get { return Path.GetFileName(this.inputFile) + " (" + this.rootDirectory + ")"; }
		}

		/// <summary>
		/// Gets the names of the files in the root directory that match a pattern,
		/// relative to the root directory and sorted.
		/// </summary>
		/// <param name="searchPattern">Search pattern, e.g. "*.pak".</param>
		/// <returns>The file names.</returns>
		public string[] GetFiles(string searchPattern)
		{
			string[] files = Directory.GetFiles(this.rootDirectory, searchPattern);
			for (int i = 0; i < files.Length; i++) {
				files[i] = Path.GetFileName(files[i]);
			}
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		/// <summary>
		/// Opens a file of the root directory for reading.
		/// </summary>
		/// <param name="fileName">File name relative to the root directory.</param>
		/// <returns>The opened stream.</returns>
		public Stream OpenFile(string fileName)
		{
			return File.OpenRead(Path.Combine(this.rootDirectory, fileName));
		}

		/// <summary>
		/// The game's input file.
		/// </summary>
		private string inputFile;

		/// <summary>
		/// The game's root directory.
		/// </summary>
		private string rootDirectory;
	}
}
