/*
 * Runs a console extraction: it prints the logo, parses the command line, and then either prints
 * help or builds plugin managers, a job queue and a runner to do the extraction. While the run
 * goes on, event handlers print progress and add to static counters and error and warning lists.
 * Those fields are shared by all handlers and are read at the end to print the summary. The exit
 * code is the number of collected errors, or 1 when parsing or job setup throws. Handlers are
 * attached before the run and detached after it.
 */
using System;
using System.Collections.Generic;

using Ravioli.AppShared;
using Ravioli.ArchiveInterface;

namespace Ravioli.Extractor
{
    class Program
    {
        /// <summary>
        /// Shared by all handlers below. No shown code resets them, so they add up over everything
        /// PerformConsoleExtraction runs.
        /// </summary>
        static int extracted = 0;
        static List<string> warnings = new List<string>();
        static List<string> errors = new List<string>();

        [STAThread]
        static int Main(string[] args)
        {
            Console.WriteLine(About.GetLogoText());
            Console.WriteLine();

            ExtractorParameters parameters;

            try
            {
                // A parse exception returns 1 before any plugin is loaded and before help can be
                // shown.
                parameters = CommandLineParser.Parse(args);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }

            // Help returns 0 without extracting, whatever other parameters were parsed.
            if (parameters.Help)
            {
                Console.WriteLine(About.GetHelpText());
                return 0;
            }

            return PerformConsoleExtraction(parameters);
        }

        static int PerformConsoleExtraction(ExtractorParameters parameters)
        {
            // The managers enumerate plugins first because CreateJobQueue takes the archive, image
            // and sound managers, and the runner takes all four.
            ArchivePluginManager archiveManager = new ArchivePluginManager();
            archiveManager.EnumeratePlugins();

            ImagePluginManager imageManager = new ImagePluginManager();
            imageManager.EnumeratePlugins();

            SoundPluginManager soundManager = new SoundPluginManager();
            soundManager.EnumeratePlugins();

            ScanPluginManager scanManager = new ScanPluginManager();
            scanManager.EnumeratePlugins();

            JobQueueCreator jobCreator = new JobQueueCreator();

            BaseExtractor extractor = new BaseExtractor();
            // Extractor events are wired before the runner is built, so every per-file result goes
            // to the console and the counters.
            extractor.FileExtracting += new ExtractEventHandler(extractor_FileExtracting);
            extractor.FileExtracted += new ExtractEventHandler(extractor_FileExtracted);
            extractor.FileExtractError += new ExtractErrorEventHandler(extractor_FileExtractError);
            extractor.FileExtractWarning += new ExtractWarningEventHandler(extractor_FileExtractWarning);

            ExtractorRunner runner;

            try
            {
                // If building the queue or the runner throws, the method returns 1 at once, with
                // no summary.
                Queue<ExtractJob> jobQueue = jobCreator.CreateJobQueue(parameters, archiveManager, imageManager, soundManager);
                runner = new ExtractorRunner(jobQueue, extractor, archiveManager, imageManager, soundManager, scanManager);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
            
            try
            {
                runner.JobStarting += new JobEventHandler(runner_JobStarting);
                runner.JobInfo += new JobInfoEventHandler(runner_JobInfo);
                runner.JobError += new JobErrorEventHandler(runner_JobError);
                runner.JobScanProgress += new JobScanProgressEventHandler(runner_JobScanProgress);
                runner.JobScanCompleted += new JobScanCompletedEventHandler(runner_JobScanCompleted);

                // The finally block detaches the runner handlers even when Run throws. The outer
                // catch then prints the message and records it as an error, so the summary still
                // appears and the exit code includes it.
                try
                {
                    runner.Run();
                }
                finally
                {
                    runner.JobStarting -= runner_JobStarting;
                    runner.JobInfo -= runner_JobInfo;
                    runner.JobError -= runner_JobError;
                    runner.JobScanProgress -= runner_JobScanProgress;
                    runner.JobScanCompleted -= runner_JobScanCompleted;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                errors.Add(ex.Message);
            }

            // Removing new delegate instances works because delegate equality compares the target
            // and the method.
            extractor.FileExtracting -= new ExtractEventHandler(extractor_FileExtracting);
            extractor.FileExtracted -= new ExtractEventHandler(extractor_FileExtracted);
            extractor.FileExtractError -= new ExtractErrorEventHandler(extractor_FileExtractError);
            extractor.FileExtractWarning -= new ExtractWarningEventHandler(extractor_FileExtractWarning);

            Console.WriteLine();
            // For example, 5 files, 1 error and 2 warnings print "5 file(s) extracted, 1 error(s),
            // 2 warning(s)", followed by the error lines and then the warning lines.
            Console.WriteLine("{0} file(s) extracted, {1} error(s), {2} warning(s)", extracted, errors.Count, warnings.Count);
            if(errors.Count > 0 || warnings.Count > 0)
            {
                Console.WriteLine();

                foreach(string error in errors)
                {
                    Console.WriteLine("Error: {0}", error);
                }

                foreach (string warning in warnings)
                {
                    Console.WriteLine("Warning: {0}", warning);
                }
            }

            // Warnings do not change the exit code. Only errors count, so 0 means no errors were
            // recorded.
            return errors.Count;
        }

        static void runner_JobError(object sender, JobErrorEventArgs e)
        {
            Console.WriteLine("Error: " + e.Message);
            // The console line shows only the message. The stored entry is prefixed with the input
            // file so the summary can identify the job.
            errors.Add(string.Format("{0}: {1}", e.Job.InputFile, e.Message));
        }

        static void runner_JobStarting(object sender, JobEventArgs e)
        {
            Console.WriteLine();
            Console.WriteLine("Loading...");
        }

        static void runner_JobInfo(object sender, JobInfoEventArgs e)
        {
            // Prefers the abstractor's display name and falls back to the file-name part of the
            // job's input path.
            string inputFileName = (e.FileSystemAbstractor != null ? e.FileSystemAbstractor.DisplayFileName : System.IO.Path.GetFileName(e.Job.InputFile));

            Console.WriteLine("=== Extracting from " + inputFileName + " ===");
        }

        static void runner_JobScanProgress(object sender, JobScanProgressEventArgs e)
        {
            try
            {
                // Moving to column 0 lets each update overwrite the same line. An IOException from
                // cursor positioning, such as when output is redirected, is swallowed so progress
                // output cannot abort the job.
                Console.CursorLeft = 0;
                string line = string.Format("Scanning {0}: {1}% completed.", System.IO.Path.GetFileName(e.Job.InputFile), e.ProgressPercentage);
                Console.Write(line);
            }
            catch (System.IO.IOException)
            {
                // do nothing if an error occurs
            }
        }

        static void runner_JobScanCompleted(object sender, JobScanCompletedEventArgs e)
        {
            // For example, 1 gives "1 item found" and 3 gives "3 items found".
            string progressLine = string.Format("Scanning completed, {0} {1}.",
                e.ItemsFound, (e.ItemsFound == 1 ? "item found" : "items found"));

            // Ends the line left open by the progress Write calls.
            Console.WriteLine();
            Console.WriteLine(progressLine);
        }

        static void extractor_FileExtracting(object sender, ExtractEventArgs e)
        {
            // Write leaves the line open. Either "OK" from FileExtracted or the message from
            // FileExtractError finishes it.
            Console.Write("Extracting " + e.FileName + "...");
        }

        static void extractor_FileExtracted(object sender, ExtractEventArgs e)
        {
            Console.WriteLine("OK");
            extracted++;
        }

        static void extractor_FileExtractError(object sender, ExtractErrorEventArgs e)
        {
            Console.WriteLine("Error: " + e.Exception.Message);
            errors.Add(string.Format("{0}: {1}", e.FileName, e.Exception.Message));
            // Each error is answered with Skip and nothing is asked of the user.
            e.Action = ErrorAction.Skip;
        }

        static void extractor_FileExtractWarning(object sender, ExtractWarningEventArgs e)
        {
            Console.WriteLine("Warning: " + e.Exception.Message);
            warnings.Add(string.Format("{0}: {1}", e.FileName, e.Exception.Message));
        }
    }
}
