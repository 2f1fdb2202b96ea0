using System.Collections.Generic;

namespace Ravioli.AppShared
{
	/// <summary>
	/// What is remembered of an input file: its root directory.
	/// </summary>
	public class InputFileInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputFileInfo"/> class.
		/// </summary>
		/// <param name="inputFile">The input file.</param>
		public InputFileInfo(string inputFile)
		{
			this.InputFile = inputFile;
			this.RootDirectory = string.Empty;
		}

		/// <summary>
		/// Gets the input file.
		/// </summary>
		public string InputFile { get; private set; }

		/// <summary>
		/// Gets or sets the root directory.
		/// </summary>
		public string RootDirectory { get; set; }
	}

	/// <summary>
	/// Remembers the root directories of input files.
	/// </summary>
	public class InputFileInfoCache
	{
		/// <summary>
		/// Adds an input file.
		/// </summary>
		/// <param name="item">The input file's information.</param>
		public void Add(InputFileInfo item)
		{
			this.items[item.InputFile] = item;
		}

		/// <summary>
		/// Checks whether an input file is remembered.
		/// </summary>
		/// <param name="inputFile">The input file.</param>
		/// <returns><c>true</c> if the input file is remembered.</returns>
		public bool Exists(string inputFile)
		{
			return this.items.ContainsKey(inputFile);
		}

		/// <summary>
		/// Finds the information of an input file.
		/// </summary>
		/// <param name="inputFile">The input file.</param>
		/// <returns>The information, or <c>null</c> if the file is not remembered.</returns>
		public InputFileInfo Find(string inputFile)
		{
			InputFileInfo item;
			this.items.TryGetValue(inputFile, out item);
			return item;
		}

		/// <summary>
		/// The remembered input files.
		/// </summary>
		private Dictionary<string, InputFileInfo> items = new Dictionary<string, InputFileInfo>();
	}
}
