namespace Ravioli.ArchiveInterface
{
	/// <summary>
	/// One file held in an archive or found by a scan.
	/// </summary>
	public class DirectoryEntry
	{
		/// <summary>
		/// Gets or sets the file name. It may contain "/" for sub-folders.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the position of the file's data.
		/// </summary>
		public long Offset { get; set; }

		/// <summary>
		/// Gets or sets the length of the file's data in bytes.
		/// </summary>
		public long Length { get; set; }
	}
}
