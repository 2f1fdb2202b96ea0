using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Ravioli.Scanner
{
	/// <summary>
	/// Saves, loads and extracts scan results.
	/// </summary>
	public static class FileOperations
	{
		/// <summary>
		/// Saves scan results to a .rsr file.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <param name="fileName">The file to write.</param>
		public static void SaveScanResults(ScanResults results, string fileName)
		{
			using (FileStream stream = File.Create(fileName)) {
				new XmlSerializer(typeof(ScanResults)).Serialize(stream, results);
			}
		}

		/// <summary>
		/// Loads scan results from a .rsr file.
		/// </summary>
		/// <param name="fileName">The file to read.</param>
		/// <returns>The results.</returns>
		public static ScanResults LoadScanResults(string fileName)
		{
			using (FileStream stream = File.OpenRead(fileName)) {
				return (ScanResults)new XmlSerializer(typeof(ScanResults)).Deserialize(stream);
			}
		}

		/// <summary>
		/// Writes the bytes of each entry into a file of the entry's name.
		/// </summary>
		/// <param name="fileName">The scanned file.</param>
		/// <param name="entries">The entries to extract.</param>
		/// <param name="directory">The directory to write to.</param>
		public static void Extract(string fileName, IList<ScanDirectoryEntry> entries, string directory)
		{
			using (FileStream input = File.OpenRead(fileName)) {
				foreach (ScanDirectoryEntry entry in entries) {
					input.Position = entry.Offset;
					using (FileStream output = File.Create(Path.Combine(directory, entry.Name))) {
						CopyBytes(input, output, entry.Length);
					}
				}
			}
		}

		/// <summary>
		/// Copies bytes from one stream to another.
		/// </summary>
		/// <param name="input">Stream to read from.</param>
		/// <param name="output">Stream to write to.</param>
		/// <param name="length">Number of bytes to copy.</param>
		private static void CopyBytes(Stream input, Stream output, long length)
		{
			byte[] buffer = new byte[65536];
			while (length > 0) {
				int read = input.Read(buffer, 0, (int)System.Math.Min(length, buffer.Length));
				if (read == 0) {
					throw new EndOfStreamException();
				}
				output.Write(buffer, 0, read);
				length -= read;
			}
		}
	}

	/// <summary>
	/// Prepares scan results for listing and extracting.
	/// </summary>
	public static class PostProcessing
	{
		/// <summary>
		/// Copies entries into <see cref="DirectoryEntryWithUnknowns"/> entries.
		/// </summary>
		/// <param name="entries">The entries.</param>
		/// <returns>The copies.</returns>
		public static List<ScanDirectoryEntry> CopyEntries(IEnumerable<ScanDirectoryEntry> entries)
		{
			List<ScanDirectoryEntry> copies = new List<ScanDirectoryEntry>();
			foreach (ScanDirectoryEntry entry in entries) {
				copies.Add(CreateEntry(entry.Name, entry.TypeName, entry.Offset, entry.Length, false));
			}
			return copies;
		}

		/// <summary>
		/// Copies entries and adds an unknown entry for every gap before, between and after
		/// them, ordered by offset.
		/// </summary>
		/// <param name="entries">The entries.</param>
		/// <param name="fileSize">The size of the scanned file.</param>
		/// <returns>The copies with the unknown entries.</returns>
		public static List<ScanDirectoryEntry> AddUnknownEntries(IEnumerable<ScanDirectoryEntry> entries, long fileSize)
		{
			List<ScanDirectoryEntry> copies = CopyEntries(entries);
			copies.Sort(delegate(ScanDirectoryEntry a, ScanDirectoryEntry b) { return a.Offset.CompareTo(b.Offset); });
			List<ScanDirectoryEntry> result = new List<ScanDirectoryEntry>();
			long position = 0;
			foreach (ScanDirectoryEntry entry in copies) {
				if (entry.Offset > position) {
					result.Add(CreateUnknownEntry(position, entry.Offset - position));
				}
				result.Add(entry);
				position = System.Math.Max(position, entry.Offset + entry.Length);
			}
			if (position < fileSize) {
				result.Add(CreateUnknownEntry(position, fileSize - position));
			}
			return result;
		}

		/// <summary>
		/// Creates an entry for a gap.
		/// </summary>
		private static DirectoryEntryWithUnknowns CreateUnknownEntry(long offset, long length)
		{
			return CreateEntry(offset.ToString("X8") + ".dat", "Unknown", offset, length, true);
		}

		/// <summary>
		/// Creates an entry.
		/// </summary>
		private static DirectoryEntryWithUnknowns CreateEntry(string name, string typeName, long offset, long length, bool isUnknown)
		{
			DirectoryEntryWithUnknowns entry = new DirectoryEntryWithUnknowns();
			entry.Name = name;
			entry.TypeName = typeName;
			entry.Offset = offset;
			entry.Length = length;
			entry.IsUnknown = isUnknown;
			return entry;
		}
	}
}
