using System;
using System.Collections.Generic;
using System.IO;

using Ravioli.AppShared;
using Ravioli.ArchiveInterface;

namespace Ravioli.Scanner
{
	/// <summary>
	/// Handles the progress of a scan.
	/// </summary>
	public delegate void ScanProgressChangedEventHandler(object sender, ScanProgressChangedEventArgs e);

	/// <summary>
	/// The progress of a scan.
	/// </summary>
	public class ScanProgressChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScanProgressChangedEventArgs"/> class.
		/// </summary>
		/// <param name="progressPercentage">The percentage done.</param>
		/// <param name="itemsFound">The number of files found so far.</param>
		public ScanProgressChangedEventArgs(int progressPercentage, int itemsFound)
		{
			this.ProgressPercentage = progressPercentage;
			this.ItemsFound = itemsFound;
		}

		/// <summary>
		/// Gets the percentage done.
		/// </summary>
		public int ProgressPercentage { get; private set; }

		/// <summary>
		/// Gets the number of files found so far.
		/// </summary>
		public int ItemsFound { get; private set; }
	}

	/// <summary>
	/// Finds files of known formats inside a file, using the detectors.
	/// </summary>
	public class FileScanner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileScanner"/> class.
		/// </summary>
		/// <param name="manager">Manager that holds the detectors.</param>
		public FileScanner(ScanPluginManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// Raised when the percentage done changes.
		/// </summary>
		public event ScanProgressChangedEventHandler ScanProgressChanged;

		/// <summary>
		/// Scans a file.
		/// </summary>
		/// <param name="fileName">The file to scan.</param>
		/// <param name="range">The part to scan, or <c>null</c> for the whole file.</param>
		/// <returns>The files found.</returns>
		public ScanResults Scan(string fileName, ScanRange range)
		{
			ScanResults results = new ScanResults();
			results.FileName = Path.GetFullPath(fileName);
			results.Entries = new List<ScanDirectoryEntry>();
			using (FileStream stream = File.OpenRead(fileName)) {
				results.FileSize = stream.Length;
				long from = 0;
				long to = stream.Length - 1;
				if (range != null) {
					if (range.From < 0 || range.From > range.To || range.To >= stream.Length) {
						throw new ArgumentException("The scan range " + range.From + "-" + range.To + " is not within the file (0-" + to + ").");
					}
					from = range.From;
					to = range.To;
				}
				IFileDetector[] detectors = this.manager.AvailableDetectors;
				int signatureLength = 0;
				foreach (IFileDetector detector in detectors) {
					signatureLength = Math.Max(signatureLength, detector.Signature.Length);
				}
				byte[] buffer = new byte[65536 + signatureLength];
				long bufferStart = 0;
				int bufferLength = 0;
				int lastPercent = -1;
				long position = from;
				while (position <= to) {
					if (position < bufferStart || position + signatureLength > bufferStart + bufferLength) {
						// Refill the buffer from the current position.
						stream.Position = bufferStart = position;
						bufferLength = 0;
						int read;
						while (bufferLength < buffer.Length && (read = stream.Read(buffer, bufferLength, buffer.Length - bufferLength)) > 0) {
							bufferLength += read;
						}
					}
					long length = 0;
					foreach (IFileDetector detector in detectors) {
						if (this.Matches(detector.Signature, buffer, (int)(position - bufferStart), bufferLength)) {
							stream.Position = position;
							length = detector.Detect(stream);
							if (length > 0) {
								ScanDirectoryEntry entry = new ScanDirectoryEntry();
								entry.Name = position.ToString("X8") + detector.Extensions[0];
								entry.Offset = position;
								entry.Length = length;
								entry.TypeName = detector.TypeName;
								results.Entries.Add(entry);
								break;
							}
						}
					}
					position += Math.Max(length, 1);
					int percent = (int)((Math.Min(position, to + 1) - from) * 100 / (to - from + 1));
					if (percent != lastPercent && this.ScanProgressChanged != null) {
						this.ScanProgressChanged(this, new ScanProgressChangedEventArgs(percent, results.Entries.Count));
					}
					lastPercent = percent;
				}
			}
			return results;
		}

		/// <summary>
		/// Checks whether a signature stands in the buffer at an index.
		/// </summary>
		private bool Matches(byte[] signature, byte[] buffer, int index, int bufferLength)
		{
			if (index + signature.Length > bufferLength) {
				return false;
			}
			for (int i = 0; i < signature.Length; i++) {
				if (buffer[index + i] != signature[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Manager that holds the detectors.
		/// </summary>
		private ScanPluginManager manager;
	}
}
