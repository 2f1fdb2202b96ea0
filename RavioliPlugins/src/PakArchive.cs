using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ravioli.ArchiveInterface;

namespace Ravioli.Plugins
{
	/// <summary>
	/// PAK archives: header "PACK", int32 directory offset, int32 directory length; 64-byte
	/// entries of a 56-byte zero-padded name, int32 offset and int32 length (little-endian).
	/// </summary>
	public class PakArchive : IArchive
	{
		/// <inheritdoc/>
		public string TypeName {
			get { return "PAK archive"; }
		}

		/// <inheritdoc/>
		public string[] Extensions {
			get { return new string[] { ".pak" }; }
		}

		/// <inheritdoc/>
		public DirectoryEntry[] Files {
			get { return this.files; }
		}

		/// <inheritdoc/>
		public bool IsValidFormat(Stream stream)
		{
			stream.Position = 0;
			BinaryReader reader = new BinaryReader(stream);
			if (stream.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "PACK") {
				return false;
			}
			long directoryOffset = reader.ReadInt32();
			long directoryLength = reader.ReadInt32();
			return directoryOffset >= 12 && directoryLength >= 0 && directoryLength % 64 == 0 &&
				directoryOffset + directoryLength <= stream.Length;
		}

		/// <inheritdoc/>
		public void Open(Stream stream)
		{
			if (!this.IsValidFormat(stream)) {
				throw new InvalidDataException("The file is no PAK archive.");
			}
			BinaryReader reader = new BinaryReader(stream);
			stream.Position = 4;
			int directoryOffset = reader.ReadInt32();
			int count = reader.ReadInt32() / 64;
			stream.Position = directoryOffset;
			List<DirectoryEntry> files = new List<DirectoryEntry>();
			for (int i = 0; i < count; i++) {
				DirectoryEntry file = new DirectoryEntry();
				file.Name = Encoding.ASCII.GetString(reader.ReadBytes(56)).TrimEnd('\0');
				file.Offset = reader.ReadInt32();
				file.Length = reader.ReadInt32();
				files.Add(file);
			}
			this.stream = stream;
			this.files = files.ToArray();
		}

		/// <inheritdoc/>
		public void ExtractFile(DirectoryEntry file, Stream output)
		{
			if (file.Offset < 0 || file.Length < 0 || file.Offset + file.Length > this.stream.Length) {
				throw new InvalidDataException("The data of \"" + file.Name + "\" lies outside the archive.");
			}
			this.stream.Position = file.Offset;
			byte[] data = new BinaryReader(this.stream).ReadBytes((int)file.Length);
			output.Write(data, 0, data.Length);
		}

		/// <inheritdoc/>
		public void Dispose()
		{
			// The stream belongs to the caller.
			this.stream = null;
		}

		/// <summary>
		/// The opened archive.
		/// </summary>
		private Stream stream;

		/// <summary>
		/// The files of the archive.
		/// </summary>
		private DirectoryEntry[] files = new DirectoryEntry[0];
	}
}
