using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Ravioli.AppShared;
using Ravioli.AppShared.Forms;
using Ravioli.ArchiveInterface;

namespace Ravioli.Extractor
{
	/// <summary>
	/// Main form.
	/// </summary>
	internal class frmMain : Form
	{
		// Delegates for thread invocations.
		private delegate void ShowProgressCallback(int jobScanProgressPercent, int jobExtractProgress,
			int jobExtractProgressMax, int jobsDone, int jobsTotal);

		private delegate void ShowStatusCallback(string text, string scanFile,
			string extractArchiveFile, string extractFileInArchive);

		private delegate void ShowCurrentFileProgressCallback(int percent);

		private delegate void EnableDisableCallback(bool enable);

		private delegate void NotifyCallback();

		private delegate DialogResult AskRetryCancelCallback(string message);

		private delegate DialogResult AskAbortRetryIgnoreCallback(string message, string caption);

#region Fields

		/// <summary>
		/// False while a run is active. FormClosing then asks to abort instead of closing.
		/// </summary>
		private bool allowClose;
		/// <summary>
		/// Set when the user confirms an abort by closing. runner_Finished then closes the form.
		/// </summary>
		private bool threadCloseWhenFinished;

		private ExtractorParameters startupParameters;

		private BaseExtractor extractor;

		private Queue<ExtractJob> workerQueue;
		private int jobsDone;
		private int jobsTotal;

		private bool autoExtract;

		private string imageFormat;
		private string soundFormat;
		private string fallbackSoundFormat;
		private string archiveType;

		/// <summary>
		/// Maps input files to their root directories. It persists across runs, so a directory is
		/// asked for at most once per file in automatic mode.
		/// </summary>
		private InputFileInfoCache inputFileInfoCache;

		private ArchivePluginManager archivePluginManager;
		private ImagePluginManager imagePluginManager;
		private SoundPluginManager soundPluginManager;
		private ScanPluginManager scanPluginManager;
		private ExtractorRunner runner;

		private StringCollection warningMessages;

		private IContainer components;
		private Label lblInputFile;
		private Label lblOutputDir;
		private ProgressBar extractProgressBar;
		private Button btnStart;
		private Label lblExtractPercent;
		private Button btnExit;
		private Button btnBrowseOutputDir;
		private Button btnBrowseInputFile;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel toolStripStatusLabel;
		private OpenFileDialog openFileDialog;
		private FolderBrowserDialog folderBrowserDialog;
		private Button btnStop;
		private Label label1;
		private Label lblCurrentArchiveFile;
		private Label lblJobsPercent;
		private ProgressBar jobsProgressBar;
		private Label lblCurrentFile;
		private Label label4;
		private Label lblOverallProgress;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblCurrentFilePercent;
		private ProgressBar currentFileProgress;
		private TextBox txtInputFiles;
		private TextBox txtOutputDir;
		private CheckBox chkInputFileSubDir;
		private Button btnAbout;
		private ComboBox cboImageFormat;
		private CheckBox chkConvertImages;
		private ComboBox cboArchiveType;
		private CheckBox chkUseArchiveType;
		private ComboBox cboSoundFormat;
		private CheckBox chkConvertSounds;
		private CheckBox chkAllowScanning;
		private GroupBox gbOptions;
		private GroupBox gbFiles;
		private Label lblScanning;
		private Label lblCurrentScanFile;
		private ProgressBar scanProgressBar;
		private Label lblScanPercent;
		private GroupBox gbStatus;
		private ComboBox cboFallbackSoundFormat;
		private CheckBox chkUseFallbackSoundFormat;
#endregion

#region Constructors and destructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public frmMain()
		{
			InitializeComponent();

			this.allowClose = true;
			this.extractor = null;
			workerQueue = new Queue<ExtractJob>();
			this.jobsDone = 0;
			this.jobsTotal = 0;

			this.autoExtract = false;
			this.imageFormat = String.Empty;
			this.soundFormat = String.Empty;
			this.fallbackSoundFormat = String.Empty;

			this.inputFileInfoCache = new InputFileInfoCache();

			this.warningMessages = null;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">
		/// True if managed resources should be disposed; otherwise, false.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
#endregion

#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
			this.txtInputFiles = new TextBox();
			this.lblInputFile = new Label();
			this.lblOutputDir = new Label();
			this.txtOutputDir = new TextBox();
			this.extractProgressBar = new ProgressBar();
			this.btnStart = new Button();
			this.lblExtractPercent = new Label();
			this.btnExit = new Button();
			this.btnBrowseOutputDir = new Button();
			this.btnBrowseInputFile = new Button();
			this.statusStrip = new StatusStrip();
			this.toolStripStatusLabel = new ToolStripStatusLabel();
			this.openFileDialog = new OpenFileDialog();
			this.folderBrowserDialog = new FolderBrowserDialog();
			this.btnStop = new Button();
			this.chkInputFileSubDir = new CheckBox();
			this.label1 = new Label();
			this.lblCurrentArchiveFile = new Label();
			this.lblJobsPercent = new Label();
			this.jobsProgressBar = new ProgressBar();
			this.lblCurrentFile = new Label();
			this.lblOverallProgress = new Label();
			this.label4 = new Label();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.currentFileProgress = new ProgressBar();
			this.lblCurrentFilePercent = new Label();
			this.lblScanning = new Label();
			this.lblCurrentScanFile = new Label();
			this.scanProgressBar = new ProgressBar();
			this.lblScanPercent = new Label();
			this.btnAbout = new Button();
			this.cboImageFormat = new ComboBox();
			this.chkConvertImages = new CheckBox();
			this.cboArchiveType = new ComboBox();
			this.chkUseArchiveType = new CheckBox();
			this.cboSoundFormat = new ComboBox();
			this.chkConvertSounds = new CheckBox();
			this.chkAllowScanning = new CheckBox();
			this.gbOptions = new GroupBox();
			this.gbFiles = new GroupBox();
			this.gbStatus = new GroupBox();
			this.cboFallbackSoundFormat = new ComboBox();
			this.chkUseFallbackSoundFormat = new CheckBox();
			this.statusStrip.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.gbOptions.SuspendLayout();
			this.gbFiles.SuspendLayout();
			this.gbStatus.SuspendLayout();
			this.SuspendLayout();
			//
			// txtInputFiles
			//
			this.txtInputFiles.Location = new Point(100, 13);
			this.txtInputFiles.Name = "txtInputFiles";
			this.txtInputFiles.Size = new Size(311, 20);
			this.txtInputFiles.TabIndex = 1;
			this.txtInputFiles.TextChanged += new EventHandler(this.txtInputFile_TextChanged);
			//
			// lblInputFile
			//
			this.lblInputFile.AutoSize = true;
			this.lblInputFile.Location = new Point(6, 16);
			this.lblInputFile.Name = "lblInputFile";
			this.lblInputFile.Size = new Size(61, 13);
			this.lblInputFile.TabIndex = 0;
			this.lblInputFile.Text = "&Input file(s):";
			//
			// lblOutputDir
			//
			this.lblOutputDir.AutoSize = true;
			this.lblOutputDir.Location = new Point(6, 42);
			this.lblOutputDir.Name = "lblOutputDir";
			this.lblOutputDir.Size = new Size(85, 13);
			this.lblOutputDir.TabIndex = 3;
			this.lblOutputDir.Text = "&Output directory:";
			//
			// txtOutputDir
			//
			this.txtOutputDir.Location = new Point(100, 39);
			this.txtOutputDir.Name = "txtOutputDir";
			this.txtOutputDir.Size = new Size(311, 20);
			this.txtOutputDir.TabIndex = 4;
			this.txtOutputDir.TextChanged += new EventHandler(this.txtOutputDir_TextChanged);
			//
			// extractProgressBar
			//
			this.extractProgressBar.Dock = DockStyle.Fill;
			this.extractProgressBar.Location = new Point(341, 33);
			this.extractProgressBar.Name = "extractProgressBar";
			this.extractProgressBar.Size = new Size(94, 24);
			this.extractProgressBar.TabIndex = 6;
			//
			// btnStart
			//
			this.btnStart.Location = new Point(429, 101);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new Size(75, 23);
			this.btnStart.TabIndex = 2;
			this.btnStart.Text = "&Start";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new EventHandler(this.btnStart_Click);
			//
			// lblExtractPercent
			//
			this.lblExtractPercent.Dock = DockStyle.Fill;
			this.lblExtractPercent.Location = new Point(441, 30);
			this.lblExtractPercent.Name = "lblExtractPercent";
			this.lblExtractPercent.Size = new Size(34, 30);
			this.lblExtractPercent.TabIndex = 7;
			this.lblExtractPercent.Text = "100%";
			this.lblExtractPercent.TextAlign = ContentAlignment.MiddleLeft;
			//
			// btnExit
			//
			this.btnExit.DialogResult = DialogResult.Cancel;
			this.btnExit.Location = new Point(429, 175);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new Size(75, 23);
			this.btnExit.TabIndex = 4;
			this.btnExit.Text = "&Exit";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new EventHandler(this.btnExit_Click);
			//
			// btnBrowseOutputDir
			//
			this.btnBrowseOutputDir.Location = new Point(417, 36);
			this.btnBrowseOutputDir.Name = "btnBrowseOutputDir";
			this.btnBrowseOutputDir.Size = new Size(75, 23);
			this.btnBrowseOutputDir.TabIndex = 5;
			this.btnBrowseOutputDir.Text = "B&rowse...";
			this.btnBrowseOutputDir.UseVisualStyleBackColor = true;
			this.btnBrowseOutputDir.Click += new EventHandler(this.btnBrowseOutputDir_Click);
			//
			// btnBrowseInputFile
			//
			this.btnBrowseInputFile.Location = new Point(417, 10);
			this.btnBrowseInputFile.Name = "btnBrowseInputFile";
			this.btnBrowseInputFile.Size = new Size(75, 23);
			this.btnBrowseInputFile.TabIndex = 2;
			this.btnBrowseInputFile.Text = "&Browse...";
			this.btnBrowseInputFile.UseVisualStyleBackColor = true;
			this.btnBrowseInputFile.Click += new EventHandler(this.btnBrowseInputFile_Click);
			//
			// statusStrip
			//
			this.statusStrip.Items.AddRange(new ToolStripItem[] {
				this.toolStripStatusLabel});
			this.statusStrip.Location = new Point(0, 457);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new Size(519, 22);
			this.statusStrip.SizingGrip = false;
			this.statusStrip.TabIndex = 7;
			this.statusStrip.Text = "statusStrip";
			//
			// toolStripStatusLabel
			//
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new Size(504, 17);
			this.toolStripStatusLabel.Spring = true;
			this.toolStripStatusLabel.Text = "<<status text>>";
			this.toolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			// openFileDialog
			//
			this.openFileDialog.Multiselect = true;
			//
			// btnStop
			//
			this.btnStop.Location = new Point(429, 138);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new Size(75, 23);
			this.btnStop.TabIndex = 3;
			this.btnStop.Text = "S&top";
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new EventHandler(this.btnStop_Click);
			//
			// chkInputFileSubDir
			//
			this.chkInputFileSubDir.AutoSize = true;
			this.chkInputFileSubDir.Location = new Point(6, 19);
			this.chkInputFileSubDir.Name = "chkInputFileSubDir";
			this.chkInputFileSubDir.Size = new Size(201, 17);
			this.chkInputFileSubDir.TabIndex = 0;
			this.chkInputFileSubDir.Text = "&Create subdirectory for each input file";
			this.chkInputFileSubDir.UseVisualStyleBackColor = true;
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Dock = DockStyle.Fill;
			this.label1.Location = new Point(3, 30);
			this.label1.Name = "label1";
			this.label1.Size = new Size(94, 30);
			this.label1.TabIndex = 4;
			this.label1.Text = "Extracting from:";
			//
			// lblCurrentArchiveFile
			//
			this.lblCurrentArchiveFile.Dock = DockStyle.Fill;
			this.lblCurrentArchiveFile.Location = new Point(103, 30);
			this.lblCurrentArchiveFile.Name = "lblCurrentArchiveFile";
			this.lblCurrentArchiveFile.Padding = new Padding(0, 0, 3, 3);
			this.lblCurrentArchiveFile.Size = new Size(232, 30);
			this.lblCurrentArchiveFile.TabIndex = 5;
			this.lblCurrentArchiveFile.Text = "<<current archive file>>";
			//
			// lblJobsPercent
			//
			this.lblJobsPercent.Location = new Point(447, 19);
			this.lblJobsPercent.Name = "lblJobsPercent";
			this.lblJobsPercent.Size = new Size(34, 30);
			this.lblJobsPercent.TabIndex = 2;
			this.lblJobsPercent.Text = "100%";
			this.lblJobsPercent.TextAlign = ContentAlignment.MiddleLeft;
			//
			// jobsProgressBar
			//
			this.jobsProgressBar.Location = new Point(112, 23);
			this.jobsProgressBar.Name = "jobsProgressBar";
			this.jobsProgressBar.Size = new Size(326, 23);
			this.jobsProgressBar.TabIndex = 1;
			//
			// lblCurrentFile
			//
			this.lblCurrentFile.Dock = DockStyle.Fill;
			this.lblCurrentFile.Location = new Point(103, 60);
			this.lblCurrentFile.Name = "lblCurrentFile";
			this.lblCurrentFile.Padding = new Padding(0, 0, 3, 3);
			this.lblCurrentFile.Size = new Size(232, 30);
			this.lblCurrentFile.TabIndex = 9;
			this.lblCurrentFile.Text = "<<current file>>";
			//
			// lblOverallProgress
			//
			this.lblOverallProgress.Location = new Point(9, 19);
			this.lblOverallProgress.Name = "lblOverallProgress";
			this.lblOverallProgress.Padding = new Padding(0, 0, 3, 3);
			this.lblOverallProgress.Size = new Size(97, 30);
			this.lblOverallProgress.TabIndex = 0;
			this.lblOverallProgress.Text = "<<overall progress>>";
			this.lblOverallProgress.TextAlign = ContentAlignment.MiddleLeft;
			//
			// label4
			//
			this.label4.AutoSize = true;
			this.label4.Dock = DockStyle.Fill;
			this.label4.Location = new Point(3, 60);
			this.label4.Name = "label4";
			this.label4.Size = new Size(94, 30);
			this.label4.TabIndex = 8;
			this.label4.Text = "Extracting:";
			//
			// tableLayoutPanel1
			//
			this.tableLayoutPanel1.ColumnCount = 5;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblCurrentFile, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.currentFileProgress, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblCurrentFilePercent, 3, 2);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblCurrentArchiveFile, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.extractProgressBar, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblExtractPercent, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblScanning, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblCurrentScanFile, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.scanProgressBar, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblScanPercent, 3, 0);
			this.tableLayoutPanel1.Location = new Point(6, 62);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.tableLayoutPanel1.Size = new Size(486, 96);
			this.tableLayoutPanel1.TabIndex = 3;
			//
			// currentFileProgress
			//
			this.currentFileProgress.Dock = DockStyle.Fill;
			this.currentFileProgress.Location = new Point(341, 63);
			this.currentFileProgress.Name = "currentFileProgress";
			this.currentFileProgress.Size = new Size(94, 24);
			this.currentFileProgress.TabIndex = 10;
			//
			// lblCurrentFilePercent
			//
			this.lblCurrentFilePercent.Dock = DockStyle.Fill;
			this.lblCurrentFilePercent.Location = new Point(441, 60);
			this.lblCurrentFilePercent.Name = "lblCurrentFilePercent";
			this.lblCurrentFilePercent.Size = new Size(34, 30);
			this.lblCurrentFilePercent.TabIndex = 11;
			this.lblCurrentFilePercent.Text = "100%";
			this.lblCurrentFilePercent.TextAlign = ContentAlignment.MiddleLeft;
			//
			// lblScanning
			//
			this.lblScanning.AutoSize = true;
			this.lblScanning.Location = new Point(3, 0);
			this.lblScanning.Name = "lblScanning";
			this.lblScanning.Size = new Size(55, 13);
			this.lblScanning.TabIndex = 0;
			this.lblScanning.Text = "Scanning:";
			//
			// lblCurrentScanFile
			//
			this.lblCurrentScanFile.Dock = DockStyle.Fill;
			this.lblCurrentScanFile.Location = new Point(103, 0);
			this.lblCurrentScanFile.Name = "lblCurrentScanFile";
			this.lblCurrentScanFile.Padding = new Padding(0, 0, 3, 3);
			this.lblCurrentScanFile.Size = new Size(232, 30);
			this.lblCurrentScanFile.TabIndex = 1;
			this.lblCurrentScanFile.Text = "<<scan file>>";
			//
			// scanProgressBar
			//
			this.scanProgressBar.Location = new Point(341, 3);
			this.scanProgressBar.Name = "scanProgressBar";
			this.scanProgressBar.Size = new Size(94, 24);
			this.scanProgressBar.TabIndex = 2;
			//
			// lblScanPercent
			//
			this.lblScanPercent.Location = new Point(441, 0);
			this.lblScanPercent.Name = "lblScanPercent";
			this.lblScanPercent.Size = new Size(34, 30);
			this.lblScanPercent.TabIndex = 3;
			this.lblScanPercent.Text = "100%";
			this.lblScanPercent.TextAlign = ContentAlignment.MiddleLeft;
			//
			// btnAbout
			//
			this.btnAbout.Location = new Point(429, 212);
			this.btnAbout.Name = "btnAbout";
			this.btnAbout.Size = new Size(75, 23);
			this.btnAbout.TabIndex = 5;
			this.btnAbout.Text = "&Abo&ut...";
			this.btnAbout.UseVisualStyleBackColor = true;
			this.btnAbout.Click += new EventHandler(this.btnAbout_Click);
			//
			// cboImageFormat
			//
			this.cboImageFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboImageFormat.FormattingEnabled = true;
			this.cboImageFormat.Location = new Point(149, 42);
			this.cboImageFormat.Name = "cboImageFormat";
			this.cboImageFormat.Size = new Size(176, 21);
			this.cboImageFormat.TabIndex = 2;
			//
			// chkConvertImages
			//
			this.chkConvertImages.AutoSize = true;
			this.chkConvertImages.Location = new Point(6, 44);
			this.chkConvertImages.Name = "chkConvertImages";
			this.chkConvertImages.Size = new Size(114, 17);
			this.chkConvertImages.TabIndex = 1;
			this.chkConvertImages.Text = "Co&nvert images to:";
			this.chkConvertImages.UseVisualStyleBackColor = true;
			this.chkConvertImages.CheckedChanged += new EventHandler(this.chkConvertImages_CheckedChanged);
			//
			// cboArchiveType
			//
			this.cboArchiveType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboArchiveType.FormattingEnabled = true;
			this.cboArchiveType.Location = new Point(149, 123);
			this.cboArchiveType.Name = "cboArchiveType";
			this.cboArchiveType.Size = new Size(176, 21);
			this.cboArchiveType.TabIndex = 8;
			//
			// chkUseArchiveType
			//
			this.chkUseArchiveType.AutoSize = true;
			this.chkUseArchiveType.Location = new Point(6, 125);
			this.chkUseArchiveType.Name = "chkUseArchiveType";
			this.chkUseArchiveType.Size = new Size(88, 17);
			this.chkUseArchiveType.TabIndex = 7;
			this.chkUseArchiveType.Text = "&Archive type:";
			this.chkUseArchiveType.UseVisualStyleBackColor = true;
			this.chkUseArchiveType.CheckedChanged += new EventHandler(this.chkUseArchiveType_CheckedChanged);
			//
			// cboSoundFormat
			//
			this.cboSoundFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboSoundFormat.FormattingEnabled = true;
			this.cboSoundFormat.Location = new Point(149, 69);
			this.cboSoundFormat.Name = "cboSoundFormat";
			this.cboSoundFormat.Size = new Size(176, 21);
			this.cboSoundFormat.TabIndex = 4;
			//
			// chkConvertSounds
			//
			this.chkConvertSounds.AutoSize = true;
			this.chkConvertSounds.Location = new Point(6, 71);
			this.chkConvertSounds.Name = "chkConvertSounds";
			this.chkConvertSounds.Size = new Size(115, 17);
			this.chkConvertSounds.TabIndex = 3;
			this.chkConvertSounds.Text = "Con&vert sounds to:";
			this.chkConvertSounds.UseVisualStyleBackColor = true;
			this.chkConvertSounds.CheckedChanged += new EventHandler(this.chkConvertSounds_CheckedChanged);
			//
			// chkAllowScanning
			//
			this.chkAllowScanning.AutoSize = true;
			this.chkAllowScanning.Location = new Point(6, 150);
			this.chkAllowScanning.Name = "chkAllowScanning";
			this.chkAllowScanning.Size = new Size(177, 17);
			this.chkAllowScanning.TabIndex = 9;
			this.chkAllowScanning.Text = "Allo&w scanning of unknown files";
			this.chkAllowScanning.UseVisualStyleBackColor = true;
			//
			// gbOptions
			//
			this.gbOptions.Controls.Add(this.cboFallbackSoundFormat);
			this.gbOptions.Controls.Add(this.chkUseFallbackSoundFormat);
			this.gbOptions.Controls.Add(this.chkInputFileSubDir);
			this.gbOptions.Controls.Add(this.chkAllowScanning);
			this.gbOptions.Controls.Add(this.chkConvertImages);
			this.gbOptions.Controls.Add(this.cboSoundFormat);
			this.gbOptions.Controls.Add(this.cboImageFormat);
			this.gbOptions.Controls.Add(this.chkConvertSounds);
			this.gbOptions.Controls.Add(this.cboArchiveType);
			this.gbOptions.Controls.Add(this.chkUseArchiveType);
			this.gbOptions.Location = new Point(12, 90);
			this.gbOptions.Name = "gbOptions";
			this.gbOptions.Size = new Size(411, 177);
			this.gbOptions.TabIndex = 1;
			this.gbOptions.TabStop = false;
			this.gbOptions.Text = "Options";
			//
			// gbFiles
			//
			this.gbFiles.Controls.Add(this.lblInputFile);
			this.gbFiles.Controls.Add(this.txtInputFiles);
			this.gbFiles.Controls.Add(this.lblOutputDir);
			this.gbFiles.Controls.Add(this.txtOutputDir);
			this.gbFiles.Controls.Add(this.btnBrowseOutputDir);
			this.gbFiles.Controls.Add(this.btnBrowseInputFile);
			this.gbFiles.Location = new Point(12, 12);
			this.gbFiles.Name = "gbFiles";
			this.gbFiles.Size = new Size(498, 72);
			this.gbFiles.TabIndex = 0;
			this.gbFiles.TabStop = false;
			this.gbFiles.Text = "Files";
			//
			// gbStatus
			//
			this.gbStatus.Controls.Add(this.lblOverallProgress);
			this.gbStatus.Controls.Add(this.lblJobsPercent);
			this.gbStatus.Controls.Add(this.jobsProgressBar);
			this.gbStatus.Controls.Add(this.tableLayoutPanel1);
			this.gbStatus.Location = new Point(12, 273);
			this.gbStatus.Name = "gbStatus";
			this.gbStatus.Size = new Size(498, 171);
			this.gbStatus.TabIndex = 6;
			this.gbStatus.TabStop = false;
			this.gbStatus.Text = "Status";
			//
			// cboFallbackSoundFormat
			//
			this.cboFallbackSoundFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboFallbackSoundFormat.FormattingEnabled = true;
			this.cboFallbackSoundFormat.Location = new Point(149, 96);
			this.cboFallbackSoundFormat.Name = "cboFallbackSoundFormat";
			this.cboFallbackSoundFormat.Size = new Size(176, 21);
			this.cboFallbackSoundFormat.TabIndex = 6;
			//
			// chkUseFallbackSoundFormat
			//
			this.chkUseFallbackSoundFormat.AutoSize = true;
			this.chkUseFallbackSoundFormat.Location = new Point(6, 98);
			this.chkUseFallbackSoundFormat.Name = "chkUseFallbackSoundFormat";
			this.chkUseFallbackSoundFormat.Size = new Size(133, 17);
			this.chkUseFallbackSoundFormat.TabIndex = 5;
			this.chkUseFallbackSoundFormat.Text = "&Fallback sound format:";
			this.chkUseFallbackSoundFormat.UseVisualStyleBackColor = true;
			this.chkUseFallbackSoundFormat.CheckedChanged += new EventHandler(this.chkUseFallbackSoundFormat_CheckedChanged);
			//
			// frmMain
			//
			this.AcceptButton = this.btnStart;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(519, 479);
			this.Controls.Add(this.gbStatus);
			this.Controls.Add(this.gbFiles);
			this.Controls.Add(this.gbOptions);
			this.Controls.Add(this.btnAbout);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnStart);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.Text = "Ravioli Extractor";
			this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
			this.Load += new EventHandler(this.frmMain_Load);
			this.Shown += new EventHandler(this.frmMain_Shown);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.gbOptions.ResumeLayout(false);
			this.gbOptions.PerformLayout();
			this.gbFiles.ResumeLayout(false);
			this.gbFiles.PerformLayout();
			this.gbStatus.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
#endregion

#region Private methods

		/// <summary>
		/// Update progress of the extraction of current archived file.
		/// </summary>
		/// <param name="percent">
		/// The percentage value of the progress to set.
		/// </param>
		private void ShowCurrentFileProgress(int percent)
		{
			if (currentFileProgress.InvokeRequired)
			{
				extractProgressBar.Invoke(
					new ShowCurrentFileProgressCallback(ShowCurrentFileProgress),
					new object[] { percent });
				return;
			}

			currentFileProgress.Value = percent;

			this.lblCurrentFilePercent.Text = percent + "%";
		}

		/// <summary>
		/// Update progress of the extraction.
		/// </summary>
		/// <param name="jobScanProgressPercent">
		/// The percentage value of the scan progress to set.
		/// </param>
		/// <param name="jobExtractProgress">
		/// The absolute number of the progress to set.
		/// </param>
		/// <param name="jobExtractProgressMax">
		/// The absolute number of the maximum progress value to set.
		/// </param>
		/// <param name="jobsDone">
		/// How many extract jobs are already done.
		/// </param>
		/// <param name="jobsTotal">
		/// The absolute number of jobs to do.
		/// </param>
		private void ShowProgress(int jobScanProgressPercent, int jobExtractProgress,
			int jobExtractProgressMax, int jobsDone, int jobsTotal)
		{
			// Progress events can be raised off the UI thread. Invoke runs this on the UI thread
			// and blocks the caller until the controls are updated.
			if (extractProgressBar.InvokeRequired)
			{
				extractProgressBar.Invoke(
					new ShowProgressCallback(ShowProgress),
					new object[] { jobScanProgressPercent, jobExtractProgress, jobExtractProgressMax,
						jobsDone, jobsTotal });
				return;
			}

			// A negative argument means "leave this bar as it is". Scan events pass -1 for the
			// extract and job values, and archive progress passes -1 for the scan value.
			if ((jobScanProgressPercent >= 0))
			{
				scanProgressBar.Value = jobScanProgressPercent;
				lblScanPercent.Text = jobScanProgressPercent + "%";
			}


			// Update the progress value only if both values (progress
			// and maximum) are valid. Otherwise display a 0 progress.

			if ((jobExtractProgress >= 0) && (jobExtractProgressMax >= 0))
			{
				int percent = 0;

				// A zero maximum shows 0% rather than dividing by zero.
				if (jobExtractProgressMax > 0)
				{
					percent = (int)(((double) jobExtractProgress / jobExtractProgressMax) * 100);
				}

				// ProgressBar.Value must stay within the bars' default range of 0 to 100, so
				// callers must keep the done count no higher than the total.
				extractProgressBar.Value = percent;
				lblExtractPercent.Text = percent + "%";
			}

			if ((jobsDone >= 0) && (jobsTotal >= 0))
			{
				int jobspercent = 0;

				if (jobsTotal > 0)
				{
					jobspercent = (int) (((double) jobsDone / jobsTotal) * 100);

					if (jobExtractProgressMax > 0)
					{
						// Adds the running job's share to the finished jobs. For example, with 2
						// of 4 jobs done and 30 of 60 files extracted: 50 + (50 * 1/4) = 50 + 12 =
						// 62%. Each term is truncated separately.
						int jobextractpercent = (int)(((double) jobExtractProgress / jobExtractProgressMax) * 100 * (1.0 / jobsTotal));

						jobspercent += jobextractpercent;
					}
				}

				// While jobs remain, the running job is shown with a 1-based number ("File 3 of 4"
				// when 2 are done). Once all are done it shows "File 4 of 4", not 5. With no jobs
				// it reads "File 0 of 0".
				lblOverallProgress.Text = "File " + (jobsDone != jobsTotal ? (jobsDone+1) : jobsDone) + " of " + jobsTotal;
				jobsProgressBar.Value = jobspercent;
				lblJobsPercent.Text = jobspercent + "%";
			}
		}

		/// <summary>
		/// Update the status texts.
		/// </summary>
		/// <param name="scanFile">
		/// The name of the file to show as being scanned right now.
		/// </param>
		/// <param name="extractArchiveFile">
		/// The name of the archive to show as being extracted right now.
		/// </param>
		/// <param name="extractFileInArchive">
		/// The name of the file to show as being extracted from the archive right now.
		/// </param>
		/// <param name="text">
		/// The text to show at the status bar.
		/// </param>
		private void ShowStatus(string text, string scanFile, string extractArchiveFile, string extractFileInArchive)
		{
			if (statusStrip.InvokeRequired)
			{
				statusStrip.Invoke(
					new ShowStatusCallback(ShowStatus),
					new object[] { text, scanFile, extractArchiveFile, extractFileInArchive });
				return;
			}

			toolStripStatusLabel.Text = text;

			// A null text keeps the label's current content. Callers pass "None" to clear it
			// instead.
			if (scanFile != null)
			{
				lblCurrentScanFile.Text = scanFile;
			}

			if (extractArchiveFile != null)
			{
				lblCurrentArchiveFile.Text = extractArchiveFile;
			}

			if (extractFileInArchive != null)
			{
				lblCurrentFile.Text = extractFileInArchive;
			}

			// Repaints immediately, so the new text appears even while the UI thread keeps
			// working.
			Update();
		}

		/// <summary>Enable or disable the input controls.</summary>
		/// <param name="enable">If true, the controls are enabled; otherwise
		/// the controls are disabled.</param>
		private void EnableDisableInputControls(bool enable)
		{
			if (txtInputFiles.InvokeRequired)
			{
				txtInputFiles.Invoke(
					new EnableDisableCallback(EnableDisableInputControls),
					new object[] { enable });
				return;
			}

			txtInputFiles.ReadOnly = !enable;
			btnBrowseInputFile.Enabled = enable;
			txtOutputDir.ReadOnly = !enable;
			btnBrowseOutputDir.Enabled = enable;
			chkInputFileSubDir.Enabled = enable;
			chkConvertImages.Enabled = enable;
			cboImageFormat.Enabled = enable && chkConvertImages.Checked;
			chkConvertSounds.Enabled = enable;
			cboSoundFormat.Enabled = enable && chkConvertSounds.Checked;
			chkUseFallbackSoundFormat.Enabled = enable;
			cboFallbackSoundFormat.Enabled = enable && chkUseFallbackSoundFormat.Checked;
			chkUseArchiveType.Enabled = enable;
			cboArchiveType.Enabled = enable && chkUseArchiveType.Checked;
			chkAllowScanning.Enabled = enable;
			btnStart.Enabled = enable;

			// Input controls are disabled exactly while a run is active. allowClose follows them,
			// so FormClosing asks to abort instead of closing during a run.
			allowClose = enable;
			btnStop.Enabled = !enable;

			// Focus a control in the input area when the input controls are enabled.
			// Otherwise focus the stop button.
			if (enable)
			{
				txtInputFiles.Focus();
				return;
			}

			btnStop.Focus();
		}

		/// <summary>
		/// Enable or disable the progress bar of current file.
		/// </summary>
		/// <param name="enable">
		/// If <b>true</b>, the progress is enabled; if <b>false</b>, the
		/// progress is disabled.
		/// </param>
		private void EnableDisableCurrentFileProgress(bool enable)
		{
			if (currentFileProgress.InvokeRequired)
			{
				currentFileProgress.Invoke(
					new EnableDisableCallback(EnableDisableCurrentFileProgress),
					new object[] { enable });
				return;
			}

			currentFileProgress.Visible = enable;
			lblCurrentFilePercent.Visible = enable;
		}

		/// <summary>
		/// Enable or disable the progress bar of scan progress.
		/// </summary>
		/// <param name="enable">
		/// If <b>true</b>, the progress is enabled; if <b>false</b>, the
		/// progress is disabled.
		/// </param>
		private void EnableDisableScanProgress(bool enable)
		{
			if (currentFileProgress.InvokeRequired)
			{
				currentFileProgress.Invoke(
					new EnableDisableCallback(EnableDisableScanProgress),
					new object[] { enable });
				return;
			}

			lblScanning.Enabled = enable;
			lblCurrentScanFile.Enabled = enable;
			scanProgressBar.Enabled = enable;
			lblScanPercent.Enabled = enable;
		}

		/// <summary>
		/// Close the form.
		/// </summary>
		private void CloseInternal()
		{
			if (InvokeRequired)
			{
				Invoke(new NotifyCallback(CloseInternal));
				return;
			}

			Close();
		}

		/// <summary>Shows collected warning messages.</summary>
		private void ShowWarnings()
		{
			if (InvokeRequired)
			{
				Invoke(new NotifyCallback(ShowWarnings));
				return;
			}

			if ((warningMessages != null) && (warningMessages.Count > 0))
			{
				frmMessages messages = new frmMessages();
				messages.SetMessageType("Warnings");
				messages.SetMessages(warningMessages);
				messages.ShowDialog();
				// Forms shown with ShowDialog are not disposed when closed, so they are disposed
				// here.
				messages.Dispose();
			}
		}

		/// <summary>
		/// Display warning message.
		/// </summary>
		/// <param name="message">
		/// The warning message.
		/// </param>
		private void ShowWarning(string message)
		{
			MessageBox.Show(this, message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// Display error message.
		/// </summary>
		/// <param name="message">
		/// The error message.
		/// </param>
		private void ShowError(string message)
		{
			MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Display a Yes/No dialog.
		/// </summary>
		/// <param name="message">
		/// The dialog message.
		/// </param>
		/// <param name="caption">
		/// The dialog caption.
		/// </param>
		/// <returns>
		/// Dialog result of the Yes/No dialog.
		/// </returns>
		private DialogResult AskYesNo(string message, string caption)
        {
			return MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

		/// <summary>
		/// Display a Retry/Cancel dialog.
		/// </summary>
		/// <param name="message">
		/// The message to show in the dialog box.
		/// </param>
		/// <returns>
		/// Dialog result of the Retry/Cancel dialog.
		/// </returns>
		private DialogResult AskRetryCancel(string message)
		{
			if (InvokeRequired)
            {
				// Invoke blocks the worker until the user answers, so the answer is returned to
				// the thread that raised the error.
				return (DialogResult) Invoke(
					new AskRetryCancelCallback(AskRetryCancel),
					new object[] { message });
            }

			return MessageBox.Show(this, message, "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Display an Abort/Retry/Ignore dialog.
		/// </summary>
		/// <param name="message">
		/// The message to show in the dialog box.
		/// </param>
		/// <param name="caption">
		/// The caption of the dialog box.
		/// </param>
		/// <returns>
		/// Dialog result of the Abort/Retry/Ignore dialog.
		/// </returns>
		private DialogResult AskAbortRetryIgnore(string message, string caption)
		{
			if (InvokeRequired)
            {
				return (DialogResult) Invoke(
					new AskAbortRetryIgnoreCallback(AskAbortRetryIgnore),
					new object[] { message, caption });
            }

			DialogResult result = MessageBox.Show(this, message, caption,
				MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);

			return result;
		}
#endregion

#region Non-private Methods

		/// <summary>
		/// Set startup options.
		/// </summary>
		/// <value>
		/// The startup parameters to use.
		/// </value>
		internal ExtractorParameters StartupParameters
		{
			get
			{
				return startupParameters;
			}
			// Must be assigned before the form loads. frmMain_Load reads archiveType.Length,
			// archiveType starts out null, and frmMain_Shown reads startupParameters. A null value
			// throws here.
			set
			{
				startupParameters = value;

				txtInputFiles.Text = value.InputFiles;
				txtOutputDir.Text = value.OutputDir;
				chkInputFileSubDir.Checked = value.InputFileSubDir;

				this.autoExtract = value.AutoExtract;

				this.imageFormat = value.ImageFormat;
				this.soundFormat = value.SoundFormat;
				this.fallbackSoundFormat = value.FallbackSoundFormat;
				this.archiveType = value.ArchiveType;

				chkAllowScanning.Checked = value.AllowScanning;

				// Root directories given at startup pre-fill the cache, so batch runs need no
				// prompt. Input file i is paired with root directory i; a file without one is
				// prompted for.
				if ((value.InputFiles.Length > 0)
					&& (value.RootDirs.Length > 0))
				{
					string[] inputfiles = value.GetParsedInputFiles();
					string[] rootdirs = value.GetParsedRootDirs();
					InputFileInfoCache cache = new InputFileInfoCache();

					for (int i = 0; (i < inputfiles.Length) && (i < rootdirs.Length); ++i)
					{
						InputFileInfo item = new InputFileInfo(inputfiles[i]);
						item.RootDirectory = rootdirs[i];
						cache.Add(item);
					}

					// Replaces the whole cache rather than merging with earlier entries.
					this.inputFileInfoCache = cache;
				}
			}
		}

		/// <summary>Check that each required control has appropriate value.</summary>
		/// <remarks>Enable or disable the execute button accordingly.</remarks>
		private void CheckCommands()
		{
			if (this.InvokeRequired)
			{
				this.Invoke( new NotifyCallback(CheckCommands) );
				return;
			}

			bool ok;
			// Start is enabled only when both paths are filled and every checked option has a
			// selection in its combo box. An unchecked option never blocks Start.
			ok = (txtInputFiles.Text.Length > 0)
				&& (txtOutputDir.Text.Length > 0)
				&& (      (!chkConvertImages.Checked)
						|| (chkConvertImages.Checked && (cboImageFormat.SelectedItem != null))
					  )
				&& (      (!chkConvertSounds.Checked)
						|| (chkConvertSounds.Checked && (cboSoundFormat.SelectedItem != null))
					  )
				&& (      (!chkUseFallbackSoundFormat.Checked)
						|| (chkUseFallbackSoundFormat.Checked && (cboFallbackSoundFormat.SelectedItem != null))
					  )
				&& ( chkUseArchiveType.Checked ? (chkUseArchiveType.Checked && (cboArchiveType.SelectedItem != null)) : true );

			btnStart.Enabled = ok;

			cboImageFormat.Enabled = chkConvertImages.Checked;
			cboSoundFormat.Enabled = chkConvertSounds.Checked;
			cboFallbackSoundFormat.Enabled = chkUseFallbackSoundFormat.Checked;
			cboArchiveType.Enabled = chkUseArchiveType.Checked;
		}
#endregion

#region Event handlers

		/// <summary>
		///	Event handler for the Start button.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void btnStart_Click(object sender, EventArgs e)
		{
			// Check that the input files and output directory is given.

			string inputfiles = txtInputFiles.Text;
			string outputdir = txtOutputDir.Text;

			if (inputfiles.Length == 0)
			{
				ShowWarning("An input file is required.");
				return;
			}

			if (outputdir.Length == 0)
			{
				ShowWarning("An output directory is reqired.");
				return;
			}

			// Only the output directory is checked for invalid path characters here. The first
			// offending character found is reported and the run is not started.
			char[] pathchars = Path.GetInvalidPathChars();

			for (int i = 0; i < pathchars.Length; ++i)
			{
				bool match = (outputdir.IndexOf(pathchars[i].ToString()) >= 0);

				if (match)
				{
					ShowWarning("Invalid character '" + pathchars[i] + "' in output directory name.");
					return;
				}
			}

			if (this.archivePluginManager.AvailableArchivePlugins.Length == 0)
			{
				ShowError("No archive plug-ins available.");
				return;
			}

			ExtractorParameters parameters = new ExtractorParameters();
			parameters.InputFiles = inputfiles;
			parameters.OutputDir = outputdir;
			parameters.InputFileSubDir = chkInputFileSubDir.Checked;
			// These parameters come from the form's current values. The autoExtract field, set
			// from startup, still decides whether the form closes at the end.
			parameters.AutoExtract = false;

			if (chkConvertImages.Checked && (cboImageFormat.SelectedItem != null))
			{
				ImagePluginMapping mapping = (ImagePluginMapping)cboImageFormat.SelectedItem;
				// The first extension of the saver plug-in is used as the image format identifier.
				parameters.ImageFormat = mapping.Extensions[0];
			}

			if (chkConvertSounds.Checked && (cboSoundFormat.SelectedItem != null))
			{
				SoundExportFormat format = (SoundExportFormat)cboSoundFormat.SelectedItem;
				parameters.SoundFormat = format.Extension;
			}

			if (chkUseFallbackSoundFormat.Checked && (cboFallbackSoundFormat.SelectedItem != null))
			{
				SoundExportFormat format = (SoundExportFormat)cboFallbackSoundFormat.SelectedItem;
				parameters.FallbackSoundFormat = format.Extension;
			}

			if (chkUseArchiveType.Checked && (cboArchiveType.SelectedItem != null))
			{
				ArchivePluginMapping mapping = (ArchivePluginMapping)cboArchiveType.SelectedItem;
				parameters.ArchiveType = mapping.TypeName;
			}

			parameters.AllowScanning = chkAllowScanning.Checked;
			// No root directories are passed here. They are requested through RootDirectoryNeeded
			// and remembered in inputFileInfoCache.
			parameters.RootDirs = String.Empty;

			// Create job queue.

			JobQueueCreator creator;

			try
			{
				creator = new JobQueueCreator();
				// CreateJobQueue runs on the UI thread, so the root directory handler can show a
				// modal dialog directly.
				creator.RootDirectoryNeeded += new RootDirectoryHandler(creator_RootDirectoryNeeded);
				workerQueue = creator.CreateJobQueue(parameters,
					archivePluginManager, imagePluginManager, soundPluginManager);
				creator.RootDirectoryNeeded -= new RootDirectoryHandler(creator_RootDirectoryNeeded);
			}
			catch (Exception ex)
			{
				ShowWarning("The extraction cannot be started." + Environment.NewLine +
					Environment.NewLine + ex.Message);
				return;
			}

			// The total is taken before the runner starts taking jobs from the queue. It stays
			// fixed for the run.
			this.jobsTotal = workerQueue.Count;
			this.jobsDone = 0;

			// Each run gets a fresh collection. extractor_FileExtractWarning adds to it, so it
			// must exist before RunAsync.
			warningMessages = new StringCollection();

			// Disable input for the duration of the job execution.

			this.EnableDisableInputControls(false);

			// A new runner is made per run, but the same extractor is reused. Its handlers were
			// attached once in frmMain_Load.
			runner = new ExtractorRunner(workerQueue, extractor,
				archivePluginManager, imagePluginManager, soundPluginManager, scanPluginManager);

			runner.JobStarting += new JobEventHandler(runner_JobStarting);
			runner.JobError += new JobErrorEventHandler(runner_JobError);
			runner.JobInfo += new JobInfoEventHandler(runner_JobInfo);
			runner.Finished += new EventHandler(runner_Finished);

			runner.JobScanProgress += new JobScanProgressEventHandler(runner_JobScanProgress);
			runner.JobScanCompleted += new JobScanCompletedEventHandler(runner_JobScanCompleted);

			// Returns at once. From here on, the UI changes only through runner and extractor
			// events, which is why the display helpers marshal with Invoke.
			runner.RunAsync();
		}

		/// <summary>
		/// Event handler for JobInfo events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void runner_JobInfo(object sender, JobInfoEventArgs e)
		{
			EnableDisableCurrentFileProgress(e.SupportsCurrentFileProgress);

			// Uses the abstractor's display name when one is present. Otherwise it uses the bare
			// file name of the job's input.
			string displayFileName = e.FileSystemAbstractor != null ? e.FileSystemAbstractor.DisplayFileName : Path.GetFileName(e.Job.InputFile);

			ShowStatus("Extracting from " + displayFileName, null, displayFileName, null);
		}

		/// <summary>
		/// Event handler for runner Finished event.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void runner_Finished(object sender, EventArgs e)
		{
			// Detaches this form from the finished runner. The next Start builds a new runner and
			// attaches again.
			runner.JobStarting -= new JobEventHandler(runner_JobStarting);
			runner.JobError -= new JobErrorEventHandler(runner_JobError);
			runner.JobInfo -= new JobInfoEventHandler(runner_JobInfo);
			runner.Finished -= new EventHandler(runner_Finished);
			runner.JobScanProgress -= new JobScanProgressEventHandler(runner_JobScanProgress);
			runner.JobScanCompleted -= new JobScanCompletedEventHandler(runner_JobScanCompleted);

			ShowProgress(0, 0, 0, 0, 0);
			ShowCurrentFileProgress(0);
			ShowStatus("Ready", "None", "None", "None");
			EnableDisableScanProgress(true);
			EnableDisableCurrentFileProgress(true);
			// Enabling the input controls turns Start on unconditionally. CheckCommands afterwards
			// reapplies the real Start state from the fields.
			EnableDisableInputControls(true);

			CheckCommands();

			// Closes when the user confirmed an abort by closing the form, or in automatic mode.
			// Collected warnings are shown only when the form stays open, and are then dropped.
			if (threadCloseWhenFinished || autoExtract)
			{
				CloseInternal();
			}
			else
			{
				this.ShowWarnings();
				warningMessages = null;
			}
		}

		/// <summary>
		/// Event handler for error messages from runner jobs.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void runner_JobError(object sender, JobErrorEventArgs e)
		{
			// Retry is set only when the user picks Retry. Cancel leaves it false.
			e.Retry = (AskRetryCancel(e.Message) == DialogResult.Retry);
		}

		/// <summary>
		/// Event handler that is called right before a job starts.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		/// <remarks>
		/// Note that this method may not be called from worker thread
		/// because it manipulates windows forms controls.
		/// </remarks>
		private void runner_JobStarting(object sender, JobEventArgs e)
		{
			EnableDisableScanProgress(false);
			ShowProgress(0, 0, 0, this.jobsDone, this.jobsTotal);
			ShowCurrentFileProgress(0);
			ShowStatus("Loading...", "None", "None", "None");

			threadCloseWhenFinished = false;
		}

		/// <summary>
        /// Event handler for runner JobScanProgress events.
        /// </summary>
        /// <param name="sender">
        /// Who sent the event.
        /// </param>
        /// <param name="e">
        /// The event parameters.
        /// </param>
        private void runner_JobScanProgress(object sender, JobScanProgressEventArgs e)
        {
			EnableDisableScanProgress(true);
			// -1 leaves the extract and job bars unchanged during scanning.
			ShowProgress(e.ProgressPercentage, -1, -1, -1, -1);
			ShowStatus("Scanning...", Path.GetFileName(e.Job.InputFile), null, null);
        }

		/// <summary>
		/// Event handler for runner JobScanCompleted events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void runner_JobScanCompleted(object sender, JobScanCompletedEventArgs e)
		{
			// One item found uses the singular wording; any other count, including zero, uses the
			// plural.
			string msg = string.Format("Scanning completed, {0} {1}.", e.ItemsFound, (e.ItemsFound == 1) ? "item found" : "items found");
			ShowStatus(msg, Path.GetFileName(e.Job.InputFile), null, null);
		}

		/// <summary>
		/// Event handler for retrieving root directories.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void creator_RootDirectoryNeeded(object sender, RootDirectoryEventArgs e)
		{
			string rootDirectory;

			// On cancel, e.RootDirectory is not assigned.
			if (AskForRootDirectory(e.PluginMapping, e.InputFile, out rootDirectory))
			{
				e.RootDirectory = rootDirectory;
			}
		}

		/// <summary>See if the archive requires a root directory. If yes, then try to
		/// get it and store it to associative cache. Display prompts if necessary.</summary>
		/// <param name="pluginMapping">The plugin mapping to look for the type.</param>
		/// <param name="inputFile">The name of the archive file.</param>
		/// <param name="rootDirectory">The root directory that was found or is about to
		/// be set.</param>
		/// <returns>False if the user cancelled the root directory prompt; otherwise true.</returns>
		private bool AskForRootDirectory(ArchivePluginMapping pluginMapping,
			string inputFile, out string rootDirectory)
		{
			rootDirectory = string.Empty;

			// Only plug-ins that need a root directory cause a lookup or a prompt. For all others
			// the result is true with an empty directory.
			if (pluginMapping.NeedsRootDirectory)
			{
				if (inputFileInfoCache.Exists(inputFile))
				{
					InputFileInfo item = inputFileInfoCache.Find(inputFile);
					rootDirectory = item.RootDirectory;
				}

				// Show confirmation dialog if not in a batch mode or if the
				// root directory is not remembered.

				if (!autoExtract || String.IsNullOrEmpty(rootDirectory))
				{
					frmRootDirectory frmrootdirectory = new frmRootDirectory();
					frmrootdirectory.RootDirectory = rootDirectory;
					frmrootdirectory.InputFile = inputFile;

					if (frmrootdirectory.ShowDialog(this) == DialogResult.OK)
					{
						rootDirectory = frmrootdirectory.RootDirectory;

						// Remember the root directory; if an entry for this archive already exists
						// use it; otherwise create a new entry.

						InputFileInfo inputFileInfo = null;

						// Updates an existing entry rather than adding a second one, so the cache
						// keeps one entry per input file.
						if (inputFileInfoCache.Exists(inputFile))
						{
							inputFileInfo = inputFileInfoCache.Find(inputFile);
						}
						else
						{
							inputFileInfo = new InputFileInfo(inputFile);
							inputFileInfoCache.Add(inputFileInfo);
						}

						inputFileInfo.RootDirectory = rootDirectory;
					}
					else
					{
						// User decided not to extract the root directory.
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		///	Event handler for the Exit button.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void btnExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		///	Event handler for the Input File Browse button.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void btnBrowseInputFile_Click(object sender, EventArgs e)
		{
			if (this.archivePluginManager.AvailableArchivePlugins.Length == 0)
			{
				ShowError("No plug-ins available.");
				return;
			}

			// Clears the previous selection so the dialog does not open pre-filled.
			openFileDialog.FileName = "";
			
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				bool first = true;
				StringBuilder builder = new StringBuilder();

				foreach (string fileName in openFileDialog.FileNames)
				{
					if (!first)
					{
						// Multiple selected files are joined with ';' into the single input text
						// box.
						builder.Append(";");
					}

					builder.Append(fileName);
					first = false;
				}

				txtInputFiles.Text = builder.ToString();
			}
		}

		/// <summary>
		///	Event handler for the Output Directory Browse button.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void btnBrowseOutputDir_Click(object sender, EventArgs e)
		{
			if (txtOutputDir.Text.Length > 0)
			{
				folderBrowserDialog.SelectedPath = txtOutputDir.Text;
			}

			folderBrowserDialog.Description = "Select output directory.";

			if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
			{
				txtOutputDir.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		///	Event handler for the form closing event.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			// During a run, closing never closes the form directly; e.Cancel is always set on this
			// path. After a confirmed abort, runner_Finished closes the form once the runner
			// stops.
			if (!allowClose)
			{
				if (this.AskYesNo("Abort extraction?", "Ravioli Extractor") == DialogResult.Yes)
				{
					// No cancel, only request to abort the extraction thread
					// and close this program after thread had terminated.

					this.threadCloseWhenFinished = true;

					if (runner != null)
					{
						runner.RunCancelAsync();
					}
				}

				e.Cancel = true;

				return;
			}

			// Runs only when no extraction is active. Detaches the handlers attached in
			// frmMain_Load before dropping the extractor.
			extractor.ArchiveProgress -= new ProgressEventHandler(extractor_ArchiveProgress);
			extractor.CurrentFileProgress -= new PercentProgressEventHandler(extractor_CurrentFileProgress);
			extractor.FileExtracting -= new ExtractEventHandler(extractor_FileExtracting);
			extractor.FileExtractError -= new ExtractErrorEventHandler(extractor_FileExtractError);
			extractor.FileExtractWarning -= new ExtractWarningEventHandler(extractor_FileExtractWarning);
			extractor.Finished -= new EventHandler(extractor_Finished);


			extractor = null;
		}

		/// <summary>
		///	Event handler for the form load event.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void frmMain_Load(object sender, EventArgs e)
		{
			archivePluginManager = new ArchivePluginManager();
			// Plug-in managers are created here, not in the constructor. Handlers that use them,
			// such as Start and Browse, only run after Load.
			archivePluginManager.EnumeratePlugins();

			// Initialize the file open dialog.
			ArchiveBrowseFilter filter = archivePluginManager.CreateBrowseFilter();

			openFileDialog.Filter = filter.FilterString;
			openFileDialog.FilterIndex = filter.KnownTypesIndex;

			imagePluginManager = new ImagePluginManager();
			imagePluginManager.EnumeratePlugins();

			cboImageFormat.DataSource = imagePluginManager.AvailableSaverPlugins;
			cboImageFormat.DisplayMember = "TypeName";
			cboImageFormat.ValueMember = "PluginType";
			
			// Startup formats are applied after the combo boxes are bound, so a match can be
			// selected. An unknown format shows a warning and leaves its checkbox unchecked.
			if (imageFormat.Length > 0)
			{
				// Find the selected plug-in and activate it.
				ImagePluginMapping mapping = imagePluginManager.FindSaverPlugin(imagePluginManager.EnsurePeriod(imageFormat));

				if ((mapping != null) && cboImageFormat.Items.Contains(mapping))
				{
					cboImageFormat.SelectedItem = mapping;
					chkConvertImages.Checked = true;
				}
				else
				{
					ShowWarning("Unknown image format \"" + imageFormat + "\".");
				}
			}

			soundPluginManager = new SoundPluginManager();
			soundPluginManager.EnumeratePlugins();

			cboSoundFormat.DataSource = soundPluginManager.AvailableExportFormats;
			cboSoundFormat.DisplayMember = "Name";
			cboSoundFormat.ValueMember = "Extension";

			// A separate copy of the list gives this combo box its own binding position. Binding
			// the same list to two combo boxes would make selecting in one change the other.
			cboFallbackSoundFormat.DataSource = soundPluginManager.AvailableExportFormats.Clone();
			cboFallbackSoundFormat.DisplayMember = "Name";
			cboFallbackSoundFormat.ValueMember = "Extension";

			if (soundFormat.Length > 0)
			{
				// Find the selected plug-in and activate it.
				SoundExportFormat mapping = soundPluginManager.FindExportFormat(soundPluginManager.EnsurePeriod(soundFormat));

				if ((mapping != null) && cboSoundFormat.Items.Contains(mapping))
				{
					cboSoundFormat.SelectedItem = mapping;
					chkConvertSounds.Checked = true;
				}
				else
				{
					ShowWarning("Unknown sound format \"" + soundFormat + "\".");
				}
			}

			if (fallbackSoundFormat.Length > 0)
			{
				// Find the selected plug-in and activate it.
				SoundExportFormat mapping = soundPluginManager.FindExportFormat(soundPluginManager.EnsurePeriod(fallbackSoundFormat));

				if ((mapping != null) && cboFallbackSoundFormat.Items.Contains(mapping))
				{
					cboFallbackSoundFormat.SelectedItem = mapping;
					chkUseFallbackSoundFormat.Checked = true;
				}
				else
				{
					ShowWarning("Unknown sound format \"" + fallbackSoundFormat + "\".");
				}
			}

			cboArchiveType.DataSource = archivePluginManager.AvailableArchiveAndGameViewerPlugins;
			cboArchiveType.DisplayMember = "TypeName";
			cboArchiveType.ValueMember = "PluginType";
			
			if (archiveType.Length > 0)
			{
				// Find the selected plug-in and activate it.
				ArchivePluginMapping mapping = archivePluginManager.FindPluginByName(archiveType);

				// An unknown startup archive type is ignored without a warning, unlike the image
				// and sound formats.
				if ((mapping != null))
				{
					cboArchiveType.SelectedItem = mapping;
					chkUseArchiveType.Checked = true;
				}
			}

			scanPluginManager = new ScanPluginManager();
			scanPluginManager.EnumeratePlugins();

			// Make a new extractor and configure its events.
			this.extractor = new BaseExtractor();

			this.extractor.ArchiveProgress += new ProgressEventHandler(extractor_ArchiveProgress);
			this.extractor.CurrentFileProgress += new PercentProgressEventHandler(extractor_CurrentFileProgress);
			this.extractor.FileExtracting += new ExtractEventHandler(extractor_FileExtracting);
			this.extractor.FileExtractError += new ExtractErrorEventHandler(extractor_FileExtractError);
			this.extractor.FileExtractWarning += new ExtractWarningEventHandler(extractor_FileExtractWarning);
			this.extractor.Finished += new EventHandler(extractor_Finished);

			// Puts the status area into its idle state before any run.
			ShowProgress(0, 0, 0, 0, 0);
			ShowCurrentFileProgress(0);
			ShowStatus("Ready", "None", "None", "None");
			EnableDisableInputControls(true);

			// Check that all the required input fields have value.
			CheckCommands();
		}

		/// <summary>
		/// Event handler for extractor CurrentFileProgress events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void extractor_CurrentFileProgress(object sender, PercentProgressEventArgs e)
		{
			ShowCurrentFileProgress(e.Percent);
		}

		/// <summary>
		/// Event handler for extractor Finished events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void extractor_Finished(object sender, EventArgs e)
		{
			// Counts each finished archive. ShowProgress uses this count for the overall bar and
			// the "File N of M" text.
			jobsDone++;
		}

		/// <summary>
		/// Event handler for extractor FileExtractError events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void extractor_FileExtractError(object sender, ExtractErrorEventArgs e)
		{
			string msg = "Unable to extract \"" + e.FileName + "\"." + Environment.NewLine + Environment.NewLine + e.Exception.Message;
			DialogResult result = AskAbortRetryIgnore(msg, "Error");

			ErrorAction action;

			switch (result)
			{
				case DialogResult.Abort:
					action = ErrorAction.Abort;
					break;

				case DialogResult.Retry:
					action = ErrorAction.Retry;
					break;

				case DialogResult.Ignore:
					action = ErrorAction.Ignore;
					break;

				default:
					// Only Abort, Retry and Ignore map to an ErrorAction. Any other result throws
					// instead of leaving Action unset.
					throw new ApplicationException("Unknown dialog result \"" + result.ToString() + "\".");
			}

			e.Action = action;
		}

		/// <summary>
		/// Event handler for extractor FileExtractWarning events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void extractor_FileExtractWarning(object sender, ExtractWarningEventArgs e)
		{
			// Relies on warningMessages having been created in btnStart_Click for the current run.
			warningMessages.Add(e.FileName + ": " + e.Exception.Message);
		}

		/// <summary>
		/// Event handler for extractor FileExtracting events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void extractor_FileExtracting(object sender, ExtractEventArgs e)
		{
			ShowStatus("Extracting...", null, null, e.FileName);
			// Each new file starts its own progress bar from zero.
			this.ShowCurrentFileProgress(0);
		}

		/// <summary>
		/// Event handler for extractor ArchiveProgress events.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void extractor_ArchiveProgress(object sender, ProgressEventArgs e)
		{
			// -1 leaves the scan bar unchanged while files are extracted.
			ShowProgress(-1, e.Done, e.Total, jobsDone, jobsTotal);
		}

		/// <summary>
		///	Event handler for the Stop button.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void btnStop_Click(object sender, EventArgs e)
		{
			if (runner != null)
			{
				runner.RunCancelAsync();
			}
		}

		/// <summary>
		///	Event handler for the input file text edit box.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void txtInputFile_TextChanged(object sender, EventArgs e)
		{
			CheckCommands();
		}

		/// <summary>
		///	Event handler for the output directory text edit box.
		/// </summary>
		/// <param name="sender">
		///	Who sent the event.
		/// </param>
		/// <param name="e">
		///	The event parameters.
		/// </param>
		private void txtOutputDir_TextChanged(object sender, EventArgs e)
		{
			CheckCommands();
		}

		/// <summary>
		/// Event handler for the Shown event.
		/// </summary>
		/// <param name="sender">
		/// The object that raised the event.
		/// </param>
		/// <param name="e">
		/// Event arguments.
		/// </param>
		private void frmMain_Shown(object sender, EventArgs e)
		{
			// In help mode the About box is shown, then the form closes without extracting.
			if (startupParameters.Help)
			{
				this.btnAbout_Click(this, EventArgs.Empty);
				this.Close();
				return;
			}

			// Without archive plug-ins nothing can be extracted, so the form closes after the
			// warning.
			if (archivePluginManager.AvailableArchivePlugins.Length == 0)
			{
				ShowWarning("No archive plug-ins were found. At least one plug-in must be installed for this program to work.");
				this.Close();
				return;
			}

			// If set for automatic extraction, start the process.

			if (this.autoExtract)
			{
				// Starts at once. Because autoExtract is set, runner_Finished closes the form when
				// the run ends.
				this.btnStart_Click(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Makes a plugin names, extensions, and file names String object from plugins.
		/// </summary>
		/// <param name="category">The plugin category name.</param>
		/// <param name="pluginMappings">The plugin mappings that have information about plugins.</param>
		/// <returns>The plugin metadata.</returns>
		private static PluginMetadataWithCategory GetPluginMetadata(string category, IEnumerable<PluginMapping> pluginMappings)
		{
			PluginMetadataWithCategory result = new PluginMetadataWithCategory();

			result.Category = category;

			foreach (PluginMapping mapping in pluginMappings)
			{
				PluginMetadata data = new PluginMetadata();
				data.Name = mapping.TypeName;
				data.Extensions = mapping.Extensions;
				// Reports the file name of the assembly that contains the plug-in type.
				data.File = Path.GetFileName(mapping.PluginType.Assembly.Location);

				result.Data.Add(data);
			}

			return result;
		}

		/// <summary>
		/// Gets the metadata of supported plugins.
		/// </summary>
		/// <returns>Collection of data objects that contain metadata about supported plugins.</returns>
		private List<PluginMetadataWithCategory> GetPluginMetadata()
		{
			List<PluginMetadataWithCategory> list = new List<PluginMetadataWithCategory>();

			list.Add(GetPluginMetadata("Archives", archivePluginManager.AvailableArchivePlugins));
			list.Add(GetPluginMetadata("Game Viewers", archivePluginManager.AvailableGameViewerPlugins));

			list.Add(GetPluginMetadata("Image Loaders", imagePluginManager.AvailableLoaderPlugins));
			list.Add(GetPluginMetadata("Image Savers", imagePluginManager.AvailableSaverPlugins));

			list.Add(GetPluginMetadata("Sound Players", soundPluginManager.AvailablePlayers));

			list.AddRange(scanPluginManager.GetDetectorMetadata());

			return list;
		}

		/// <summary>
		/// Event handler for the About button.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void btnAbout_Click(object sender, EventArgs e)
		{
			List<PluginMetadataWithCategory> metaData = GetPluginMetadata();

			frmAbout frmabout = new frmAbout();
			// The About form is disposed even if showing it throws.
			try
			{
				frmabout.SetPluginMetadata(metaData);
				frmabout.ShowDialog();
			}
			finally
			{
				frmabout.Dispose();
			}
		}

		/// <summary>
		/// Event handler for image conversion enabled/disabled.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void chkConvertImages_CheckedChanged(object sender, EventArgs e)
		{
			this.CheckCommands();
		}

		/// <summary>
		/// Event handler for sound conversion enabled/disabled.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void chkConvertSounds_CheckedChanged(object sender, EventArgs e)
		{
			this.CheckCommands();
		}

		/// <summary>
		/// Event handler for fallback sound format conversion enabled/disabled.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void chkUseFallbackSoundFormat_CheckedChanged(object sender, EventArgs e)
		{
			this.CheckCommands();
		}

		/// <summary>
		/// Event handler for archive type checking enabled/disabled.
		/// </summary>
		/// <param name="sender">
		/// Who sent the event.
		/// </param>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		private void chkUseArchiveType_CheckedChanged(object sender, EventArgs e)
		{
			this.CheckCommands();
		}
#endregion
	}
}
