using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace Ravioli.AppShared.Forms
{
	/// <summary>
	/// Shows a read-only list of messages.
	/// </summary>
	public class frmMessages : Form
	{
		private TextBox txtMessages;
		private Button btnOK;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public frmMessages()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtMessages = new TextBox();
			this.btnOK = new Button();
			this.SuspendLayout();
			//
			// txtMessages
			//
			this.txtMessages.Location = new Point(12, 12);
			this.txtMessages.Multiline = true;
			this.txtMessages.Name = "txtMessages";
			this.txtMessages.ReadOnly = true;
			this.txtMessages.ScrollBars = ScrollBars.Both;
			this.txtMessages.Size = new Size(460, 250);
			this.txtMessages.TabIndex = 0;
			this.txtMessages.WordWrap = false;
			//
			// btnOK
			//
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(397, 272);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			//
			// frmMessages
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new Size(484, 307);
			this.Controls.Add(this.txtMessages);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMessages";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Messages";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Sets the kind of the messages, shown as the caption (e.g. "Warnings").
		/// </summary>
		/// <param name="messageType">The kind of the messages.</param>
		public void SetMessageType(string messageType)
		{
			this.Text = messageType;
		}

		/// <summary>
		/// Sets the messages, one per line.
		/// </summary>
		/// <param name="messages">The messages.</param>
		public void SetMessages(StringCollection messages)
		{
			string[] lines = new string[messages.Count];
			messages.CopyTo(lines, 0);
			txtMessages.Lines = lines;
		}
	}
}
