using System;
using System.Globalization;

namespace Ravioli.Scanner
{
	/// <summary>
	/// This class parses the command line arguments.
	/// </summary>
	internal class CommandLineParser
	{
		/// <summary>
		/// Parses the command line arguments. In case of invalid parameters,
		/// an <see cref="ArgumentException"/> will be thrown.
		/// </summary>
		/// <param name="args">Command line arguments</param>
		/// <returns>Scanner console parameters</returns>
		public static ScannerParameters Parse(string[] args)
		{
			ScannerParameters parameters = new ScannerParameters();

			// Parse options
			if (args.Length == 0) {
				throw new ArgumentException("Invalid number of parameters. Use /help or /? for help.");
			}
			bool inputFileSet = false;
			foreach (string arg in args) {
				if (arg.StartsWith("/")) {
					// Extract name and value of the option
					string name;
					string value;

					// Only the first colon splits name from value, so "/extract:C:\Out" keeps
					// "C:\Out" whole as the directory.
					int colonPosition = arg.IndexOf(':');
					if (colonPosition >= 0) {
						name = arg.Substring(0, colonPosition);
						value = arg.Substring(colonPosition + 1);
					} else {
						name = arg;
						value = string.Empty;
					}
					// Find out whether the option is known
					if (String.Compare(name, "/save", true) == 0 || String.Compare(name, "/s", true) == 0) {
						parameters.Save = true;
						parameters.SaveFileName = value;
					} else if (String.Compare(name, "/unknowns", true) == 0 || String.Compare(name, "/u", true) == 0) {
						parameters.Unknowns = true;
					} else if (String.Compare(name, "/extract", true) == 0 || String.Compare(name, "/e", true) == 0) {
						parameters.Extract = true;
						parameters.ExtractDirectory = value;
					} else if (String.Compare(name, "/list", true) == 0 || String.Compare(name, "/l", true) == 0) {
						parameters.List = true;
					} else if (String.Compare(name, "/hex", true) == 0 || String.Compare(name, "/h", true) == 0) {
						parameters.Hex = true;
					} else if (String.Compare(name, "/range", true) == 0 || String.Compare(name, "/r", true) == 0) {
						// Exactly two parts are required, so "/r:5" or "/r:1-2-3" throw, and a
						// missing value gives one part and throws too.
						string[] rangeStrings = value.Split('-');
						if (rangeStrings.Length == 2) {
							long from;
							long to;
							if (TryParseAsNumber(rangeStrings[0], out from) && TryParseAsNumber(rangeStrings[1], out to)) {
								// From and To are not checked against each other or against the
								// file size here.
								parameters.Range = new ScanRange(from, to);
							} else {
								throw new ArgumentException("Invalid value for option \"" + name + "\"."); 
							}
						} else { 
							throw new ArgumentException("Invalid value for option \"" + name + "\"."); 
						}
					} else if (String.Compare(arg, "/help", true) == 0 || String.Compare(arg, "/?", true) == 0) {
						parameters.Help = true;
					} else if (String.Compare(arg, "/detectors", true) == 0 || String.Compare(arg, "/d", true) == 0) {
						parameters.Detectors = true;
					} else {
						throw new ArgumentException("Invalid option \"" + arg + "\".");
					}
				} else {
					// The argument doesn't begin with a / - it must be the input file name.
					if (!inputFileSet) {
						parameters.InputFileName = arg;
						inputFileSet = true;
					}
				}
			}

			// Set default parameters - list the files if no other action was specified.
			if (!parameters.Help && !parameters.Detectors) {
				if (!string.IsNullOrEmpty(parameters.InputFileName) &&
					 !parameters.Save && !parameters.Extract && !parameters.List) {
					parameters.List = true;
				}
				if (string.IsNullOrEmpty(parameters.InputFileName)) {
					throw new ArgumentException("An input file name is required.");
				}
			}

			return parameters;
		}

		/// <summary>
		/// Tries to parse the specified string as number. The result will be stored in <paramref name="result"/>.
		/// If the method succeeds, it will return <c>true</c>, otherwise <c>false</c> will be returned.
		/// </summary>
		/// <param name="s">String to parse.</param>
		/// <param name="result">Parse result.</param>
		/// <returns>Returns <c>true</c> if the value could be parsed, otherwise <c>false</c>.</returns>
		private static bool TryParseAsNumber(string s, out long result)
		{
			long value;
			// The "0x" prefix is case-sensitive; "0X10" fails hex parsing and then fails decimal
			// parsing too. "0x1F" yields 31.
			if ((s.StartsWith("0x") && long.TryParse(s.Substring("0x".Length), NumberStyles.HexNumber, null, out value)) ||
				long.TryParse(s, out value))
			{
				result = value;
				return true;
			} else {
				// The result must be assigned on every path because it is an out parameter; -1 is
				// never used by callers on failure.
				result = -1;
				return false;
			}
		}
	}
}
