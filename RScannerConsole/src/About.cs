/*
 * Builds the two fixed texts the console prints: a one-line logo carrying the running executable's
 * version, and a multi-line usage help text assembled line by line.
 */
using System;
using System.Reflection;
using System.Text;

namespace Ravioli.Scanner
{
	/// <summary>
	/// This class contains information about the file versions.
	/// </summary>
	internal class About
	{
		/// <summary>
		/// Gets the logo text for the console, which consists of the
		/// file name, version number and copyright line.
		/// </summary>
		/// <returns>Logo text for console.</returns>
		public static string GetLogoText()
		{
			Assembly scannerConsoleAssembly = Assembly.GetExecutingAssembly();
			Version version = scannerConsoleAssembly.GetName().Version;
			StringBuilder builder = new StringBuilder();

			builder.AppendFormat("Ravioli Scanner v{0} by Alex Sample (c) 2007-2017",
				 version.ToString(2));
			return builder.ToString();
		}

		/// <summary>
		/// Gets the help text for the console
		/// </summary>
		/// <returns>Help text for console</returns>
		public static string GetHelpText()
		{
			StringBuilder text = new StringBuilder();

			// Each AppendLine ends with a line break, so the returned text ends with one, and
			// Program's Console.WriteLine then adds a blank line after it.
			text.AppendLine("Syntax: RScannerConsole.exe <InputFile> [Actions] [Options]");
			text.AppendLine();
			text.AppendLine("<InputFile>   File to scan or existing scan results file (*.rsr).");
			text.AppendLine();

			text.AppendLine("Actions:");
			// These option names and short forms must be kept in step with CommandLineParser by
			// hand, because this text is not built from the parser.
			text.AppendLine("  /extract[:<Directory>] Extract the files found into the specified directory.");
			text.AppendLine("                         If no directory is specified, the results are saved");
			text.AppendLine("                         into a subdirectory with the base name of the scanned");
			text.AppendLine("                         file. Short form: /e");
			text.AppendLine("  /save[:<FileName>]     Save the scan results to a file. If no file name is");
			text.AppendLine("                         specified, the result file name is the base name of");
			text.AppendLine("                         the scanned file with an extension \".rsr\".");
			text.AppendLine("                         Short form: /s");
			text.AppendLine("  /list                  List all files found. Short form: /l");
			text.AppendLine("  /detectors             Show the detectable file types. Short form: /d");
			text.AppendLine("  /help                  Show this help message. Short form: /?");
			text.AppendLine();

			text.AppendLine("Options:");
			text.AppendLine("  /unknowns              Include unknown file parts when extracting or listing");
			text.AppendLine("                         files. Short form: /u");
			text.AppendLine("  /hex                   Display file locations as hex when listing files.");
			text.AppendLine("                         Short form: /h");
			// CommandLineParser splits the value at '-' and reads a hex number only after a
			// lowercase "0x", so /range:0x10-100 gives 16 to 100, while "0X10" is rejected.
			text.AppendLine("  /range:<From>-<To>     Perform the scan only in the specified range of the");
			text.AppendLine("                         input file. From and To must be values between 0 and");
			text.AppendLine("                         the size of the input file - 1.");
			text.AppendLine("                         Specify decimal numbers or add \"0x\" at the beginning");
			text.AppendLine("                         to specify hexadecimal numbers. Short form: /r");
			text.AppendLine();

			// CommandLineParser.Parse applies this default only when neither /help nor /detectors
			// is given and none of Save, Extract or List is already set.
			text.AppendLine("If an input file is specified, but none of the actions /extract, /save or");
			text.AppendLine("/list, then /list will be used.");
			text.AppendLine();
			text.AppendLine("Examples:");
			text.AppendLine("  RScannerConsole.exe test.dat /extract");
			text.AppendLine("  RScannerConsole.exe test.dat /extract:C:\\Extract\\Test /save");

			return text.ToString();
		}
	}
}
