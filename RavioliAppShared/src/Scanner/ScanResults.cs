using System.Collections.Generic;

using Ravioli.ArchiveInterface;

namespace Ravioli.Scanner
{
	/// <summary>
	/// A part of a file to scan.
	/// </summary>
	public class ScanRange
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScanRange"/> class.
		/// </summary>
		/// <param name="from">First position.</param>
		/// <param name="to">Last position (inclusive).</param>
		public ScanRange(long from, long to)
		{
			this.From = from;
			this.To = to;
		}

		/// <summary>
		/// Gets the first position.
		/// </summary>
		public long From { get; private set; }

		/// <summary>
		/// Gets the last position (inclusive).
		/// </summary>
		public long To { get; private set; }
	}

	/// <summary>
	/// A file found by a scan.
	/// </summary>
	public class ScanDirectoryEntry : DirectoryEntry
	{
		/// <summary>
		/// Gets or sets the name of the format that was found.
		/// </summary>
		public string TypeName { get; set; }
	}

	/// <summary>
	/// A file found by a scan, or a gap between the files found.
	/// </summary>
	public class DirectoryEntryWithUnknowns : ScanDirectoryEntry
	{
		/// <summary>
		/// Gets or sets whether this is a gap of unknown data.
		/// </summary>
		public bool IsUnknown { get; set; }
	}

	/// <summary>
	/// The results of a scan.
	/// </summary>
	public class ScanResults
	{
		/// <summary>
		/// Gets or sets the full path of the scanned file.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Gets or sets the size of the scanned file.
		/// </summary>
		public long FileSize { get; set; }

		/// <summary>
		/// Gets or sets the files found.
		/// </summary>
		public List<ScanDirectoryEntry> Entries { get; set; }
	}

	/// <summary>
	/// Counts the files found per type.
	/// </summary>
	public class ScanStatistics
	{
		/// <summary>
		/// Counts an entry.
		/// </summary>
		/// <param name="entry">The entry.</param>
		public void Update(ScanDirectoryEntry entry)
		{
			ScanStatisticsItem item = this.items.Find(delegate(ScanStatisticsItem i) { return i.TypeName == entry.TypeName; });
			if (item == null) {
				item = new ScanStatisticsItem();
				item.TypeName = entry.TypeName;
				this.items.Add(item);
			}
			item.Count++;
		}

		/// <summary>
		/// Gets the counts, one per type name in the order first seen.
		/// </summary>
		/// <returns>The counts.</returns>
		public List<ScanStatisticsItem> GetStatisticsItems()
		{
			return this.items;
		}

		/// <summary>
		/// The counts.
		/// </summary>
		private List<ScanStatisticsItem> items = new List<ScanStatisticsItem>();
	}

	/// <summary>
	/// The count of one type.
	/// </summary>
	public class ScanStatisticsItem
	{
		/// <summary>
		/// Gets or sets the type name.
		/// </summary>
		public string TypeName { get; set; }

		/// <summary>
		/// Gets or sets the number of entries of the type.
		/// </summary>
		public int Count { get; set; }
	}
}
