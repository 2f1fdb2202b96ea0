namespace Ravioli.Scanner
{
	/// <summary>
	/// This class stores all parameters for the Ravioli Scanner.
	/// </summary>
	internal class ScannerParameters
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScannerParameters"/> class.
		/// </summary>
		public ScannerParameters()
		{
			// String members start empty instead of null, so callers can test them with
			// IsNullOrEmpty without a null case.
			this.inputFileName = string.Empty;
			this.save = false;
			this.saveFileName = string.Empty;
			this.unknowns = false;
			this.extract = false;
			this.extractDirectory = string.Empty;
			this.list = false;
			this.hex = false;
			// A null range means the whole file is scanned.
			this.range = null;
			this.help = false;
			this.detectors = false;
		}

		/// <summary>
		/// Gets or sets the input file name.
		/// </summary>
		public string InputFileName {
			get { return this.inputFileName; }
			// The parser sets this only from the first argument that does not begin with '/'.
			set { this.inputFileName = value; }
		}

		/// <summary>
		/// The name of the input file.
		/// </summary>
		private string inputFileName;

		/// <summary>
		/// Gets or sets whether scan results should be saved.
		/// </summary>
		public bool Save {
			get { return this.save; }
			set { this.save = value; }
		}

		/// <summary>
		/// Whether scan results should be saved.
		/// </summary>
		private bool save;

		/// <summary>
		/// Gets or sets the output file name for <b>/save</b>.
		/// </summary>
		public string SaveFileName {
			get { return this.saveFileName; }
			// An empty value means the name is derived from the input file with a ".rsr"
			// extension.
			set { this.saveFileName = value; }
		}

		/// <summary>
		/// The output file name for <b>/save</b>.
		/// </summary>
		private string saveFileName;

		/// <summary>
		/// Gets or sets whether the file list should include unknown entries.
		/// </summary>
		public bool Unknowns {
			get { return this.unknowns; }
			set { this.unknowns = value; }
		}

		/// <summary>
		/// Whether the file list should include unknown entries.
		/// </summary>
		private bool unknowns;

		/// <summary>
		/// Gets or sets whether detected files should be extracted.
		/// </summary>
		public bool Extract {
			get { return this.extract; }
			set { this.extract = value; }
		}

		/// <summary>
		/// Whether detected files should be extracted.
		/// </summary>
		private bool extract;

		/// <summary>
		/// Gets or sets the output directory for extracted files.
		/// </summary>
		public string ExtractDirectory {
			get { return this.extractDirectory; }
			// An empty value means a folder named after the input file's base name, created when
			// missing.
			set { this.extractDirectory = value; }
		}

		/// <summary>
		/// The output directory for extracted files.
		/// </summary>
		private string extractDirectory;

		/// <summary>
		/// Gets or sets whether the list of detected files should be displayed.
		/// </summary>
		public bool List {
			// This is forced to true when an input file is given and none of save, extract or list
			// was requested.
			get { return this.list; }
			set { this.list = value; }
		}

		/// <summary>
		/// Whether the list of detected files should be displayed.
		/// </summary>
		private bool list;

		/// <summary>
		/// Gets or sets whether file locations should be displayed as hex
		/// when listing files.
		/// </summary>
		public bool Hex {
			get { return this.hex; }
			set { this.hex = value; }
		}

		/// <summary>
		/// Whether file locations should be displayed as hex
		/// when listing files.
		/// </summary>
		private bool hex;

		/// <summary>
		/// Gets or sets the scan range if scanning should not be performed for the
		/// whole file.
		/// </summary>
		public ScanRange Range {
			get { return this.range; }
			set { this.range = value; }
		}

		/// <summary>
		/// The scan range if scanning should not be performed for the
		/// whole file.
		/// </summary>
		private ScanRange range;

		/// <summary>
		/// Gets or sets whether help about the syntax of the command line
		/// parameters should be given.
		/// </summary>
		public bool Help {
			// When set, Parse does not require an input file.
			get { return this.help; }
			set { this.help = value; }
		}

		/// <summary>
		/// Whether help about the syntax of the command line parameters
		/// should be given.
		/// </summary>
		private bool help;

		/// <summary>
		/// Gets or sets whether detectors have been requested.
		/// </summary>
		public bool Detectors {
			get { return this.detectors; }
			set { this.detectors = value; }
		}

		/// <summary>
		/// Whether detectors have been requested.
		/// </summary>
		private bool detectors;

	}
}
