using System;
using System.Drawing;
using System.IO;

using Ravioli.ArchiveInterface;

namespace Ravioli.AppShared
{
	/// <summary>
	/// What the extractor does after a file could not be extracted.
	/// </summary>
	public enum ErrorAction
	{
		/// <summary>End the run.</summary>
		Abort,
		/// <summary>Extract the file again.</summary>
		Retry,
		/// <summary>Go on with the next file.</summary>
		Ignore,
		/// <summary>Go on with the next file.</summary>
		Skip
	}

	/// <summary>
	/// Handles an event of a file.
	/// </summary>
	public delegate void ExtractEventHandler(object sender, ExtractEventArgs e);

	/// <summary>
	/// Handles the progress of the current file.
	/// </summary>
	public delegate void PercentProgressEventHandler(object sender, PercentProgressEventArgs e);

	/// <summary>
	/// Handles the progress of an archive.
	/// </summary>
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	/// <summary>
	/// Handles a file that could not be extracted.
	/// </summary>
	public delegate void ExtractErrorEventHandler(object sender, ExtractErrorEventArgs e);

	/// <summary>
	/// Handles a file that was extracted without conversion.
	/// </summary>
	public delegate void ExtractWarningEventHandler(object sender, ExtractWarningEventArgs e);

	/// <summary>
	/// An event of a file.
	/// </summary>
	public class ExtractEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExtractEventArgs"/> class.
		/// </summary>
		/// <param name="fileName">The file's name in the archive.</param>
		public ExtractEventArgs(string fileName)
		{
			this.FileName = fileName;
		}

		/// <summary>
		/// Gets the file's name in the archive.
		/// </summary>
		public string FileName { get; private set; }
	}

	/// <summary>
	/// A file that was extracted without conversion.
	/// </summary>
	public class ExtractWarningEventArgs : ExtractEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExtractWarningEventArgs"/> class.
		/// </summary>
		public ExtractWarningEventArgs(string fileName, Exception exception) : base(fileName)
		{
			this.Exception = exception;
		}

		/// <summary>
		/// Gets the reason.
		/// </summary>
		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// A file that could not be extracted.
	/// </summary>
	public class ExtractErrorEventArgs : ExtractWarningEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExtractErrorEventArgs"/> class.
		/// </summary>
		public ExtractErrorEventArgs(string fileName, Exception exception) : base(fileName, exception)
		{
			this.Action = ErrorAction.Abort;
		}

		/// <summary>
		/// Gets or sets what the extractor does next.
		/// </summary>
		public ErrorAction Action { get; set; }
	}

	/// <summary>
	/// The progress of the current file.
	/// </summary>
	public class PercentProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PercentProgressEventArgs"/> class.
		/// </summary>
		public PercentProgressEventArgs(int percent)
		{
			this.Percent = percent;
		}

		/// <summary>
		/// Gets the percentage done.
		/// </summary>
		public int Percent { get; private set; }
	}

	/// <summary>
	/// The progress of an archive.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressEventArgs"/> class.
		/// </summary>
		public ProgressEventArgs(int done, int total)
		{
			this.Done = done;
			this.Total = total;
		}

		/// <summary>
		/// Gets the number of files done.
		/// </summary>
		public int Done { get; private set; }

		/// <summary>
		/// Gets the number of files.
		/// </summary>
		public int Total { get; private set; }
	}

	/// <summary>
	/// Writes the files of an archive, converting images and sounds on request.
	/// </summary>
	public class BaseExtractor
	{
		/// <summary>
		/// Raised before a file is extracted.
		/// </summary>
		public event ExtractEventHandler FileExtracting;

		/// <summary>
		/// Raised after a file was extracted.
		/// </summary>
		public event ExtractEventHandler FileExtracted;

		/// <summary>
		/// Raised while a file is written.
		/// </summary>
		public event PercentProgressEventHandler CurrentFileProgress;

		/// <summary>
		/// Raised after each file of an archive.
		/// </summary>
		public event ProgressEventHandler ArchiveProgress;

		/// <summary>
		/// Raised when a file cannot be extracted.
		/// </summary>
		public event ExtractErrorEventHandler FileExtractError;

		/// <summary>
		/// Raised when a file is written without the conversion asked for.
		/// </summary>
		public event ExtractWarningEventHandler FileExtractWarning;

		/// <summary>
		/// Raised once per archive when its extraction ends.
		/// </summary>
		public event EventHandler Finished;

		/// <summary>
		/// Gets or sets whether the run stops after the current file. Abort sets it.
		/// </summary>
		public bool Stopped {
			get { return this.stopped; }
			set { this.stopped = value; }
		}

		/// <summary>
		/// Extracts every file of an archive into the job's output directory.
		/// </summary>
		/// <param name="archive">The opened archive.</param>
		/// <param name="job">The job.</param>
		/// <param name="imageManager">Image plug-ins.</param>
		/// <param name="soundManager">Sound plug-ins.</param>
		public void Extract(IArchivePlugin archive, ExtractJob job, ImagePluginManager imageManager, SoundPluginManager soundManager)
		{
			DirectoryEntry[] files = archive.Files;
			this.OnArchiveProgress(0, files.Length);
			for (int i = 0; i < files.Length && !this.stopped; i++) {
				bool retry;
				do {
					retry = false;
					if (this.FileExtracting != null) {
						this.FileExtracting(this, new ExtractEventArgs(files[i].Name));
					}
					try {
						this.ExtractFile(archive, files[i], job, imageManager, soundManager);
						if (this.FileExtracted != null) {
							this.FileExtracted(this, new ExtractEventArgs(files[i].Name));
						}
					} catch (Exception ex) {
						ExtractErrorEventArgs e = new ExtractErrorEventArgs(files[i].Name, ex);
						if (this.FileExtractError != null) {
							this.FileExtractError(this, e);
						}
						retry = e.Action == ErrorAction.Retry;
						if (e.Action == ErrorAction.Abort) {
							this.stopped = true;
						}
					}
				} while (retry);
				this.OnArchiveProgress(i + 1, files.Length);
			}
			if (this.Finished != null) {
				this.Finished(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Extracts one file, converted where the job asks for it.
		/// </summary>
		private void ExtractFile(IArchivePlugin archive, DirectoryEntry file, ExtractJob job,
			ImagePluginManager imageManager, SoundPluginManager soundManager)
		{
			MemoryStream original = new MemoryStream();
			archive.ExtractFile(file, original);
			byte[] data = original.ToArray();
			string fileName = file.Name;
			string extension = Path.GetExtension(fileName);
			try {
				if (job.ImageFormat.Length > 0 && !IsExtension(extension, job.ImageFormat) &&
					imageManager.FindLoaderPlugin(extension) != null) {
					IImageLoader loader = (IImageLoader)Activator.CreateInstance(imageManager.FindLoaderPlugin(extension).PluginType);
					IImageSaver saver = (IImageSaver)Activator.CreateInstance(imageManager.FindSaverPlugin(job.ImageFormat).PluginType);
					MemoryStream output = new MemoryStream();
					using (Image image = loader.LoadImage(new MemoryStream(data))) {
						saver.SaveImage(image, output);
					}
					data = output.ToArray();
					fileName = Path.ChangeExtension(fileName, job.ImageFormat);
				} else if (job.SoundFormat.Length > 0 && !IsExtension(extension, job.SoundFormat) &&
					soundManager.FindPlayer(extension) != null) {
					ISoundPlayer player = (ISoundPlayer)Activator.CreateInstance(soundManager.FindPlayer(extension).PluginType);
					SoundData sound = player.LoadSound(new MemoryStream(data));
					string format = job.SoundFormat;
					try {
						data = SaveSound(sound, format, soundManager);
					} catch (NotSupportedException) {
						// The fallback format is tried the same way; it may be the file's own.
						if (job.FallbackSoundFormat.Length == 0) {
							throw;
						}
						format = job.FallbackSoundFormat;
						if (!IsExtension(extension, format)) {
							data = SaveSound(sound, format, soundManager);
						}
					}
					fileName = Path.ChangeExtension(fileName, format);
				}
			} catch (Exception ex) {
				// The file is written unchanged.
				data = original.ToArray();
				fileName = file.Name;
				if (this.FileExtractWarning != null) {
					this.FileExtractWarning(this, new ExtractWarningEventArgs(file.Name, ex));
				}
			}

			string outputFile = Path.Combine(job.OutputDirectory, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(outputFile));
			using (FileStream output = File.Create(outputFile)) {
				int blockSize = 65536;
				for (int position = 0; position < data.Length; position += blockSize) {
					output.Write(data, position, Math.Min(blockSize, data.Length - position));
					if (this.CurrentFileProgress != null) {
						this.CurrentFileProgress(this, new PercentProgressEventArgs((int)(Math.Min(position + blockSize, data.Length) * 100L / data.Length)));
					}
				}
			}
		}

		/// <summary>
		/// Writes a sound in a format.
		/// </summary>
		private static byte[] SaveSound(SoundData sound, string format, SoundPluginManager soundManager)
		{
			ISoundPlayer player = (ISoundPlayer)Activator.CreateInstance(soundManager.FindPlayer(format).PluginType);
			MemoryStream output = new MemoryStream();
			player.SaveSound(sound, output);
			return output.ToArray();
		}

		/// <summary>
		/// Checks whether two extensions are the same, ignoring case.
		/// </summary>
		private static bool IsExtension(string extension, string format)
		{
			return string.Compare(extension, format, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Raises <see cref="ArchiveProgress"/>.
		/// </summary>
		private void OnArchiveProgress(int done, int total)
		{
			if (this.ArchiveProgress != null) {
				this.ArchiveProgress(this, new ProgressEventArgs(done, total));
			}
		}

		/// <summary>
		/// Whether the run stops after the current file.
		/// </summary>
		private volatile bool stopped;
	}
}
