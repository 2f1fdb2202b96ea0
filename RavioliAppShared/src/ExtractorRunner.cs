using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Ravioli.ArchiveInterface;
using Ravioli.Scanner;

namespace Ravioli.AppShared
{
	/// <summary>
	/// Handles an event of a job.
	/// </summary>
	public delegate void JobEventHandler(object sender, JobEventArgs e);

	/// <summary>
	/// Handles the information about a job.
	/// </summary>
	public delegate void JobInfoEventHandler(object sender, JobInfoEventArgs e);

	/// <summary>
	/// Handles the error of a job.
	/// </summary>
	public delegate void JobErrorEventHandler(object sender, JobErrorEventArgs e);

	/// <summary>
	/// Handles the scan progress of a job.
	/// </summary>
	public delegate void JobScanProgressEventHandler(object sender, JobScanProgressEventArgs e);

	/// <summary>
	/// Handles the end of the scan of a job.
	/// </summary>
	public delegate void JobScanCompletedEventHandler(object sender, JobScanCompletedEventArgs e);

	/// <summary>
	/// An event of a job.
	/// </summary>
	public class JobEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JobEventArgs"/> class.
		/// </summary>
		/// <param name="job">The job.</param>
		public JobEventArgs(ExtractJob job)
		{
			this.Job = job;
		}

		/// <summary>
		/// Gets the job.
		/// </summary>
		public ExtractJob Job { get; private set; }
	}

	/// <summary>
	/// Information about a job whose input was opened.
	/// </summary>
	public class JobInfoEventArgs : JobEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JobInfoEventArgs"/> class.
		/// </summary>
		public JobInfoEventArgs(ExtractJob job, FileSystemAbstractor fileSystemAbstractor, bool supportsCurrentFileProgress) : base(job)
		{
			this.FileSystemAbstractor = fileSystemAbstractor;
			this.SupportsCurrentFileProgress = supportsCurrentFileProgress;
		}

		/// <summary>
		/// Gets the file system of a game viewer job, else <c>null</c>.
		/// </summary>
		public FileSystemAbstractor FileSystemAbstractor { get; private set; }

		/// <summary>
		/// Gets whether the sizes of the files are known.
		/// </summary>
		public bool SupportsCurrentFileProgress { get; private set; }
	}

	/// <summary>
	/// The error of a job.
	/// </summary>
	public class JobErrorEventArgs : JobEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JobErrorEventArgs"/> class.
		/// </summary>
		public JobErrorEventArgs(ExtractJob job, string message) : base(job)
		{
			this.Message = message;
		}

		/// <summary>
		/// Gets the error message.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Gets or sets whether the job is run again.
		/// </summary>
		public bool Retry { get; set; }
	}

	/// <summary>
	/// The scan progress of a job.
	/// </summary>
	public class JobScanProgressEventArgs : JobEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JobScanProgressEventArgs"/> class.
		/// </summary>
		public JobScanProgressEventArgs(ExtractJob job, int progressPercentage) : base(job)
		{
			this.ProgressPercentage = progressPercentage;
		}

		/// <summary>
		/// Gets the percentage scanned.
		/// </summary>
		public int ProgressPercentage { get; private set; }
	}

	/// <summary>
	/// The end of the scan of a job.
	/// </summary>
	public class JobScanCompletedEventArgs : JobEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JobScanCompletedEventArgs"/> class.
		/// </summary>
		public JobScanCompletedEventArgs(ExtractJob job, int itemsFound) : base(job)
		{
			this.ItemsFound = itemsFound;
		}

		/// <summary>
		/// Gets the number of files found.
		/// </summary>
		public int ItemsFound { get; private set; }
	}

	/// <summary>
	/// Runs the extraction jobs.
	/// </summary>
	public class ExtractorRunner
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExtractorRunner"/> class.
		/// </summary>
		public ExtractorRunner(Queue<ExtractJob> jobs, BaseExtractor extractor, ArchivePluginManager archiveManager,
			ImagePluginManager imageManager, SoundPluginManager soundManager, ScanPluginManager scanManager)
		{
			this.jobs = jobs;
			this.extractor = extractor;
			this.imageManager = imageManager;
			this.soundManager = soundManager;
			this.scanManager = scanManager;
		}

		/// <summary>
		/// Raised before a job starts.
		/// </summary>
		public event JobEventHandler JobStarting;

		/// <summary>
		/// Raised when the input of a job was opened.
		/// </summary>
		public event JobInfoEventHandler JobInfo;

		/// <summary>
		/// Raised when a job fails.
		/// </summary>
		public event JobErrorEventHandler JobError;

		/// <summary>
		/// Raised while the input of a job is scanned.
		/// </summary>
		public event JobScanProgressEventHandler JobScanProgress;

		/// <summary>
		/// Raised when the input of a job was scanned.
		/// </summary>
		public event JobScanCompletedEventHandler JobScanCompleted;

		/// <summary>
		/// Raised when all jobs are done or the run was stopped.
		/// </summary>
		public event EventHandler Finished;

		/// <summary>
		/// Runs every job, then raises <see cref="Finished"/>.
		/// </summary>
		public void Run()
		{
			this.extractor.Stopped = false;
			while (this.jobs.Count > 0 && !this.extractor.Stopped) {
				this.RunJob(this.jobs.Dequeue());
			}
			if (this.Finished != null) {
				this.Finished(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Runs every job on a background thread and returns at once.
		/// </summary>
		public void RunAsync()
		{
			Thread thread = new Thread(this.Run);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Asks the run to stop: the current file finishes, the rest is skipped.
		/// </summary>
		public void RunCancelAsync()
		{
			this.extractor.Stopped = true;
		}

		/// <summary>
		/// Runs one job, again as long as a <see cref="JobError"/> handler asks for it.
		/// </summary>
		private void RunJob(ExtractJob job)
		{
			bool retry;
			do {
				retry = false;
				if (this.JobStarting != null) {
					this.JobStarting(this, new JobEventArgs(job));
				}
				Stream stream = null;
				IArchivePlugin archive = null;
				try {
					FileSystemAbstractor fileSystem = null;
					if (job.PluginMapping != null) {
						archive = (IArchivePlugin)Activator.CreateInstance(job.PluginMapping.PluginType);
						if (archive is IGameViewer) {
							fileSystem = new FileSystemAbstractor(job.InputFile, job.RootDirectory);
							((IGameViewer)archive).Open(fileSystem);
						} else {
							stream = File.OpenRead(job.InputFile);
							((IArchive)archive).Open(stream);
						}
					} else if (job.AllowScanning) {
						archive = this.Scan(job);
					} else {
						throw new InvalidDataException("Unknown file format.");
					}
					if (this.JobInfo != null) {
						bool sizesKnown = Array.TrueForAll(archive.Files, delegate(DirectoryEntry file) { return file.Length >= 0; });
						this.JobInfo(this, new JobInfoEventArgs(job, fileSystem, sizesKnown));
					}
					this.extractor.Extract(archive, job, this.imageManager, this.soundManager);
				} catch (Exception ex) {
					JobErrorEventArgs e = new JobErrorEventArgs(job, ex.Message);
					if (this.JobError != null) {
						this.JobError(this, e);
					}
					retry = e.Retry;
				} finally {
					if (archive != null) {
						archive.Dispose();
					}
					if (stream != null) {
						stream.Close();
					}
				}
			} while (retry && !this.extractor.Stopped);
		}

		/// <summary>
		/// Scans the input of a job and gives the files found as an archive.
		/// </summary>
		private IArchivePlugin Scan(ExtractJob job)
		{
			FileScanner scanner = new FileScanner(this.scanManager);
			scanner.ScanProgressChanged += delegate(object sender, ScanProgressChangedEventArgs e) {
				if (this.JobScanProgress != null) {
					this.JobScanProgress(this, new JobScanProgressEventArgs(job, e.ProgressPercentage));
				}
			};
			ScanResults results = scanner.Scan(job.InputFile, null);
			if (this.JobScanCompleted != null) {
				this.JobScanCompleted(this, new JobScanCompletedEventArgs(job, results.Entries.Count));
			}
			return new ScannedArchive(results);
		}

		/// <summary>
		/// The jobs to run.
		/// </summary>
		private Queue<ExtractJob> jobs;

		/// <summary>
		/// The extractor that writes the files.
		/// </summary>
		private BaseExtractor extractor;

		/// <summary>
		/// Image plug-ins.
		/// </summary>
		private ImagePluginManager imageManager;

		/// <summary>
		/// Sound plug-ins.
		/// </summary>
		private SoundPluginManager soundManager;

		/// <summary>
		/// Scan plug-ins.
		/// </summary>
		private ScanPluginManager scanManager;

		/// <summary>
		/// Gives the files found by a scan as an archive.
		/// </summary>
		private class ScannedArchive : IArchivePlugin
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ScannedArchive"/> class.
			/// </summary>
			/// <param name="results">The scan results.</param>
			public ScannedArchive(ScanResults results)
			{
				this.stream = File.OpenRead(results.FileName);
				this.files = results.Entries.ToArray();
			}

			/// <inheritdoc/>
			public string TypeName {
				get { return "Scan results"; }
			}

			/// <inheritdoc/>
			public string[] Extensions {
				get { return new string[0]; }
			}

			/// <inheritdoc/>
			public DirectoryEntry[] Files {
				get { return this.files; }
			}

			/// <inheritdoc/>
			public void ExtractFile(DirectoryEntry file, Stream output)
			{
				byte[] data = new byte[file.Length];
				this.stream.Position = file.Offset;
				if (this.stream.Read(data, 0, data.Length) != data.Length) {
					throw new EndOfStreamException();
				}
				output.Write(data, 0, data.Length);
			}

			/// <inheritdoc/>
			public void Dispose()
			{
				this.stream.Close();
			}

			/// <summary>
			/// The scanned file.
			/// </summary>
			private FileStream stream;

			/// <summary>
			/// The files found.
			/// </summary>
			private DirectoryEntry[] files;
		}
	}
}
