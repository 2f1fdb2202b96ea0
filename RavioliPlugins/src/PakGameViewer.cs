using System.Collections.Generic;
using System.IO;

using Ravioli.ArchiveInterface;

namespace Ravioli.Plugins
{
	/// <summary>
	/// Games whose files are the PAK archives of their root directory, read in name order;
	/// a later archive's file replaces an earlier one's of the same name.
	/// </summary>
	public class PakGameViewer : IGameViewer
	{
		/// <inheritdoc/>
		public string TypeName {
			get { return "PAK game"; }
		}

		/// <inheritdoc/>
		public string[] Extensions {
			get { return new string[] { ".exe" }; }
		}

		/// <inheritdoc/>
		public DirectoryEntry[] Files {
			get { return new List<DirectoryEntry>(this.files.Values).ToArray(); }
		}

		/// <inheritdoc/>
		public void Open(FileSystemAbstractor fileSystem)
		{
			foreach (string fileName in fileSystem.GetFiles("*.pak")) {
				Stream stream = fileSystem.OpenFile(fileName);
				this.streams.Add(stream);
				PakArchive archive = new PakArchive();
				archive.Open(stream);
				foreach (DirectoryEntry file in archive.Files) {
					this.files[file.Name] = file;
					this.archives[file] = archive;
				}
			}
		}

		/// <inheritdoc/>
		public void ExtractFile(DirectoryEntry file, Stream output)
		{
			this.archives[file].ExtractFile(file, output);
		}

		/// <inheritdoc/>
		public void Dispose()
		{
			foreach (Stream stream in this.streams) {
				stream.Close();
			}
			this.streams.Clear();
		}

		/// <summary>
		/// The files by name, each from the last archive that holds it.
		/// </summary>
		private Dictionary<string, DirectoryEntry> files = new Dictionary<string, DirectoryEntry>();

		/// <summary>
		/// The archive that holds each file.
		/// </summary>
		private Dictionary<DirectoryEntry, PakArchive> archives = new Dictionary<DirectoryEntry, PakArchive>();

		/// <summary>
		/// The opened archives' streams.
		/// </summary>
		private List<Stream> streams = new List<Stream>();
	}
}
