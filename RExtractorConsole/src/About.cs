using System;
using System.Text;
using System.Reflection;

namespace Ravioli.Extractor
{
    /// <summary>
    /// Provides information about RExtractorConsole's version and usage.
    /// </summary>
    public class About
    {
        /// <summary>
        /// Returns a string that identifies the application and displays its version.
        /// </summary>
        /// <returns>The logo text.</returns>
        public static string GetLogoText()
        {
            // This reads the version of the assembly that contains this class, which is not
            // necessarily the entry assembly.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            Version version = executingAssembly.GetName().Version;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Ravioli Extractor v{0} by John Sample (c) 2007-2017", version.ToString(2));

            return sb.ToString();
        }

        /// <summary>
        /// Returns a string that contains a command list and command descriptions.
        /// </summary>
        /// <returns>The help text.</returns>
        public static string GetHelpText()
        {
            StringBuilder sb = new StringBuilder();
            // The usage text has to be kept in step with CommandLineParser by hand, because
            // nothing here reads the option list from the parser.
            sb.AppendLine("Syntax: RExtractorConsole.exe <InputFiles> <OutputDirectory> [Options]");
            sb.AppendLine();
            sb.AppendLine("Wildcards (?,*) are allowed in an input file name.");
            sb.AppendLine("Use semicolons (;) to separate multiple input files.");
            sb.AppendLine("Parameters containing spaces must be quoted.");
            sb.AppendLine();
            sb.AppendLine("Options:");
            sb.AppendLine("  /subdir                   Create subdirectory for each input file");
            sb.AppendLine("    (short form: /s)");
            sb.AppendLine("  /imageformat:<extension>  Convert image format during extraction");
            sb.AppendLine("    (short form: /if)");
            sb.AppendLine("  /soundformat:<extension>  Convert sound format during extraction");
            sb.AppendLine("    (short form: /sf)");
            // Option names and their descriptions are aligned in a fixed column, so a long name
            // pushes its description onto the next line to keep that alignment.
            sb.AppendLine("  /fallbacksoundformat:<extension>  Convert to this format if conversion");
            sb.AppendLine("    (short form: /fsf)      to the format specified in /soundformat is");
            sb.AppendLine("                            not possible");
            sb.AppendLine("  /extract                  Start extraction automatically and exit");
            sb.AppendLine("    (short form: /e)        when finished (for GUI version only)");
            sb.AppendLine("  /archivetype:<name>       Specify the archive type to use for extraction");
            sb.AppendLine("    (short form: /at)");
            sb.AppendLine("  /allowscanning            Allow scanning of unknown files");
            sb.AppendLine("    (short form: /as)");
            sb.AppendLine("  /rootdir:<RootDirectory>[;<RootDirectory>;...]  Specify root directories");
            sb.AppendLine("    (short form: /rd)");
            sb.AppendLine("  /help                     Show this help message");
            sb.AppendLine("    (short form: /?)");

            return sb.ToString();
        }

    }
}
