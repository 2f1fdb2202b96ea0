using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ravioli.AppShared.Forms
{
	/// <summary>
	/// Shows the program's name and version and the plug-ins by category.
	/// </summary>
	public class frmAbout : Form
	{
		private Label lblProgram;
		private TreeView tvPlugins;
		private Button btnOK;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public frmAbout()
		{
			InitializeComponent();

			lblProgram.Text = Application.ProductName + " v" + Application.ProductVersion;
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblProgram = new Label();
			this.tvPlugins = new TreeView();
			this.btnOK = new Button();
			this.SuspendLayout();
			//
			// lblProgram
			//
			this.lblProgram.Location = new Point(12, 12);
			this.lblProgram.Name = "lblProgram";
			this.lblProgram.Size = new Size(400, 20);
			this.lblProgram.TabIndex = 0;
			//
			// tvPlugins
			//
			this.tvPlugins.Location = new Point(12, 40);
			this.tvPlugins.Name = "tvPlugins";
			this.tvPlugins.Size = new Size(400, 250);
			this.tvPlugins.TabIndex = 1;
			//
			// btnOK
			//
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(337, 300);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			//
			// frmAbout
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new Size(424, 335);
			this.Controls.Add(this.lblProgram);
			this.Controls.Add(this.tvPlugins);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Fills the plug-in list: one node per category, under it
		/// "Name (extensions) - File" per plug-in.
		/// </summary>
		/// <param name="metadata">The plug-ins by category.</param>
		public void SetPluginMetadata(List<PluginMetadataWithCategory> metadata)
		{
			tvPlugins.Nodes.Clear();

			foreach (PluginMetadataWithCategory category in metadata)
			{
				TreeNode node = tvPlugins.Nodes.Add(category.Category);

				foreach (PluginMetadata data in category.Data)
				{
					node.Nodes.Add(data.Name + " (" + String.Join(", ", data.Extensions) + ") - " + data.File);
				}
			}

			tvPlugins.ExpandAll();
		}
	}
}
