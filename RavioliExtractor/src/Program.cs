using System;
using System.Windows.Forms;

using Ravioli.AppShared;

namespace Ravioli.Extractor
{
	/// <summary>
	/// The Ravioli Extractor entry point.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Parses the command line and shows the main form.
		/// </summary>
		/// <param name="args">Command line arguments.</param>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			ExtractorParameters parameters;

			try
			{
				// The form needs its startup parameters before it loads, so an empty set is
				// used when there are no arguments.
				parameters = (args.Length > 0) ? CommandLineParser.Parse(args) : new ExtractorParameters();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ravioli Extractor", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			frmMain form = new frmMain();
			form.StartupParameters = parameters;
			Application.Run(form);
		}
	}
}
