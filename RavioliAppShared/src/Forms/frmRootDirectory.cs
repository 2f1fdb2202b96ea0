using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ravioli.AppShared.Forms
{
	/// <summary>
	/// Asks for the root directory of an input file.
	/// </summary>
	public class frmRootDirectory : Form
	{
		private Label lblInputFile;
		private TextBox txtRootDirectory;
		private Button btnBrowse;
		private Button btnOK;
		private Button btnCancel;
		private FolderBrowserDialog folderBrowserDialog;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public frmRootDirectory()
		{
			InitializeComponent();

			btnOK.Enabled = false;
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblInputFile = new Label();
			this.txtRootDirectory = new TextBox();
			this.btnBrowse = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.folderBrowserDialog = new FolderBrowserDialog();
			this.SuspendLayout();
			//
			// lblInputFile
			//
			this.lblInputFile.Location = new Point(12, 12);
			this.lblInputFile.Name = "lblInputFile";
			this.lblInputFile.Size = new Size(460, 30);
			this.lblInputFile.TabIndex = 0;
			//
			// txtRootDirectory
			//
			this.txtRootDirectory.Location = new Point(12, 48);
			this.txtRootDirectory.Name = "txtRootDirectory";
			this.txtRootDirectory.Size = new Size(379, 20);
			this.txtRootDirectory.TabIndex = 1;
			this.txtRootDirectory.TextChanged += new EventHandler(this.txtRootDirectory_TextChanged);
			//
			// btnBrowse
			//
			this.btnBrowse.Location = new Point(397, 46);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new Size(75, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "&Browse...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			//
			// btnOK
			//
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(316, 84);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			//
			// btnCancel
			//
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(397, 84);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// frmRootDirectory
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(484, 119);
			this.Controls.Add(this.lblInputFile);
			this.Controls.Add(this.txtRootDirectory);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmRootDirectory";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Root Directory";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Gets or sets the input file whose root directory is asked for.
		/// </summary>
		public string InputFile
		{
			get
			{
				return inputFile;
			}
			set
			{
				inputFile = value;
				lblInputFile.Text = "Root directory of the game for \"" + value + "\":";
			}
		}

		/// <summary>
		/// Gets or sets the root directory.
		/// </summary>
		public string RootDirectory
		{
			get
			{
				return txtRootDirectory.Text;
			}
			set
			{
				txtRootDirectory.Text = value;
			}
		}

		/// <summary>
		/// Enables OK only while a root directory is given.
		/// </summary>
		private void txtRootDirectory_TextChanged(object sender, EventArgs e)
		{
			btnOK.Enabled = (txtRootDirectory.Text.Length > 0);
		}

		/// <summary>
		/// Lets the user pick the root directory.
		/// </summary>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			folderBrowserDialog.SelectedPath = txtRootDirectory.Text;

			if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
			{
				txtRootDirectory.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// The input file whose root directory is asked for.
		/// </summary>
		private string inputFile;
	}
}
