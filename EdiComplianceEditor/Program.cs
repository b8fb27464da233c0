/*
 * Runs the compliance editor either as a windowed editor or as a command-line batch processor.
 * Main copies console output into a dated, append-mode log file, runs the two migration calls only
 * when there are no arguments, then loads registry settings, the license, and the parser's format
 * files and code-set CSVs. It then branches. A first argument other than "--debug", with no
 * shell-invocation marker, goes to WorkWithCommandLine. Otherwise the form opens, provided no
 * other instance holds the named mutex. The exit code is -1 whenever LogUtil.ErrorsHappened is
 * set; otherwise it is the mode's result.
 */
using ComplianceEditorBase;
using ComplianceEditorBase.Classes;
using EdiComplianceEditor.Classes;
using HIPAABase;
using HIPAABase.License;
using HIPAABase.Messages;
using HIPAABase.SharedResources;
using HIPAAsuite.AuroraParser.CodeSets;
using HIPAAsuite.AuroraParser.Licensing_Modules;
using HIPAAUtilities;
using HIPAAUtilities.SimpleRegistry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace EdiComplianceEditor
{
    /// <summary>
    /// Anchor starts as an empty string, while Loops starts as null until it is set.
    /// </summary>
    public class StandardConfig
    {
        public string Anchor { get; set; } = "";
        public string Loops { get; set; }
    }

    static class Program
    {
        /// <summary>
        /// Assigned in Main before either branch runs, and read by the feature checks in
        /// WorkWithCommandLine, so that method depends on Main having set it first.
        /// </summary>
        public static ProgramLicense License;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Stays null outside the command-line branch, so the finally block prints the elapsed
            // time only for command-line runs.
            Stopwatch sw = null;
            int result = 0;

            // Log to file
            string logFileName = Path.Combine(@"C:\ProgramData\HIPAAsuite\HIPAA Compliance Editor\Logs", $"Log_{DateTime.Now:yyyy-MM-dd}.txt");
            // Declared outside the try so the finally block can flush it; if the log file cannot
            // be opened it stays null and output goes only to the console.
            StreamWriter fileWriter = null;
            try
            {
                // Append mode lets every run on the same day add to one file, while the date in
                // the file name starts a new file each day.
                fileWriter = new StreamWriter(logFileName, true); // true = append mode

                // Save original console output
                var originalOut = Console.Out;

                // Redirect console output to both console and file
                Console.SetOut(new MultiTextWriter(originalOut, fileWriter));
                // Error output is handed the same originalOut writer as normal output, not the
                // original error writer.
                Console.SetError(new MultiTextWriter(originalOut, fileWriter)); // Handle errors as well
            }
            catch (Exception ex)
            {
                //ignore
            }
            try
            {
                // Only a bare launch with no arguments runs the migrations; command-line and debug
                // launches skip them.
                if (args.Length == 0)
                {
                    RegistryMigrationWrapper.CheckIfRegistryUsingTopLevel();
                    HandlingPBKDF2.MigrateIfNecessary();
                }

                LogUtil.FormIsVisible = true;
                Mutex mutex;
                var createdNew = true;
                try
                {
                    // A TypeInitializationException here is logged with its inner message and ends
                    // the run with -1; any other exception falls through to the outer catch.
                    RegistryComplienceEditor.GetRegistryWrapper();
                }
                catch (TypeInitializationException ex)
                {
                    EdiEditorLog.Instance.ErrorMessage(ex.InnerException.Message, ex.GetType().ToString());
                    return -1;
                }
                ProgramUtil.SetDefaultAppSettings(EdiEditorLog.Instance);
                // createdNew is false when another process already holds this named mutex. Only the
                // windowed branch checks it, so command-line runs go ahead alongside an open
                // editor.
                mutex = new Mutex(true, "HIPAAComplianceEditor", out createdNew);
                // Must come before the license checker is built and before any command-line mode,
                // since both read License.
                License = ProgramLicenseCreator.LicenseComplianceEditor(EdiEditorLog.Instance,
                    RegistryUtil.GetRegistryWrapper());
                var licenseChecker = new ProgramLicenseChecker(License, !LogUtil.FormIsVisible,
                    EdiEditorLog.Instance, () =>
                    {
                    });

                // Main is synchronous, so it blocks here until every format file and code set has
                // loaded, before either branch can use the parser.
                InitializeAurora().GetAwaiter().GetResult();

                // "--debug" is matched anywhere in args, so it can be combined with a command-line
                // path.
                if (args.Contains("--debug"))
                {
                    Console.WriteLine("Debug mode detected");
                    ConsoleAllocationServices.CreateConsole();   // Creates and switches out the stdout and stderr streams
                    ConsoleAllocationServices.ShowConsole();
                    ConsoleAllocationServices.OverrideRedirection();  // Attaches to the newly created console
                    // Rewrapped after the new console is attached so output reaches both that
                    // console and the log file; fileWriter is null here if the log file failed to
                    // open.
                    Console.SetOut(new MultiTextWriter(Console.Out, fileWriter));
                    Console.SetError(new MultiTextWriter(Console.Error, fileWriter));
                    Console.WriteLine($"[{DateTime.Now}] Compliance editor started in debug mode...");
                    Console.WriteLine();
                    Console.WriteLine("Application invoked with CMD using those args");
                    args.ToList().ForEach(x => Console.WriteLine(x));
                    Console.WriteLine();
                    ApplicationRegSettings.Instance.PrintSettings();
                    Console.WriteLine();
                }

                // Examples: ["C:\In"] runs command-line mode; ["C:\In", "--debug"] runs it with a
                // debug console, and "--debug" as the mode then falls to the default case;
                // ["--debug"] or ["a.edi", "automatic-extension-shell-invocation"] open the form
                // instead.
                if (args.Any() && args[0] != "--debug"
                    && !args.Contains("automatic-extension-shell-invocation"))
                {
                    // Start the timer
                    sw = Stopwatch.StartNew();
                    EdiEditorLog.Instance.WithoutMessage = true;

                    // When this check returns true, processing is skipped and result stays 0, so
                    // the exit code then depends only on LogUtil.ErrorsHappened.
                    if (!License.CheckIncorrectLicenseInCmd(EdiEditorLog.Instance))
                    {
                        result = WorkWithCommandLine(args);
                        licenseChecker.CheckLicenseValidationResultsForCommandLine();
                    }
                }
                else if (LogUtil.FormIsVisible)
                {
                    // Only the windowed branch refuses to start when another instance holds the
                    // mutex.
                    if (!createdNew)
                    {
                        HIPAAMessageBox.ShowWarning("Another instance of HIPAA Compliance Editor is already running.", "");
                        return -1;
                    }
                    var mainForm = new FrmEdiEditor(args);
                    licenseChecker.MainForm = mainForm;
                    // A true result stops startup with -1 before the form is shown.
                    if (licenseChecker.ShowLicenseOnStartIfNeeded())
                    {
                        return -1;
                    }
                    HDPIWrapper.SetHDPI();
                    Application.Run(mainForm);
                }

                // Keeps the mutex reachable until after Application.Run returns, so the named
                // mutex stays held for the whole form session instead of being collectable
                // earlier.
                GC.KeepAlive(mutex);

            }
            catch (Exception ex)
            {
                // The full exception is shown in a dialog only when the form flag is set; the
                // message always goes to the console, and the run returns -1.
                if (LogUtil.FormIsVisible)
                {
                    MessageBox.Show(ex.ToString());
                }
                Console.WriteLine(ex.Message);
                return -1;
            }
            finally
            {
                // The finally block runs on every exit, including each early return of -1, so the
                // finish time and log flush always happen.
                Console.WriteLine();
                Console.WriteLine($"Finished processing at {DateTime.Now:F}");
                if (sw != null)
                {
                    sw.Stop();
                    Console.WriteLine($"Processing took: {sw.ElapsedMilliseconds} ms");
                }
                if (args != null && args.Any())
                {
                    // The pause happens only when "--debug" is the last argument, compared
                    // case-insensitively, which keeps the debug console open; "--debug" in any
                    // other position gets no pause.
                    if (args?.Last()?.ToLower() == "--debug")
                    {
                        Console.ReadKey();
                    }
                }

                // Flushes buffered lines so they reach the log file before the process exits.
                fileWriter?.Flush();
            }

            // A 0 result still becomes -1 if any error was recorded, for example a single failed
            // file in directory mode.
            return LogUtil.ErrorsHappened ? -1 : result;
        }

        /// <summary>
        /// Initializes ten parser format files and then starts loading eight code-set CSVs,
        /// returning only once the loader reports that all of them are loaded.
        /// </summary>
        private static async Task InitializeAurora()
        {
            L.C("AURORA_LICENSE_KEY");
            APFFactory.Initialize(APFFileEnum.APF_000400);
            APFFactory.Initialize(APFFileEnum.APF_000400_8040);
            APFFactory.Initialize(APFFileEnum.APF_000500);
            APFFactory.Initialize(APFFileEnum.APF_001010);
            APFFactory.Initialize(APFFileEnum.APF_001010_099);
            APFFactory.Initialize(APFFileEnum.APF_002030);
            APFFactory.Initialize(APFFileEnum.APF_003020);
            APFFactory.Initialize(APFFileEnum.APF_003030);
            APFFactory.Initialize(APFFileEnum.APF_003070);
            APFFactory.Initialize(APFFileEnum.APF_004010);

            // Keys are the enum member names, each paired with the integer that StartLoading
            // receives for that code set.
            var loadParams = new Dictionary<string, int>
                    {
                        { CsvFileEnum.ICD10CM.ToString(), 0 },
                        { CsvFileEnum.ICD10PCS.ToString(), 0 },
                        { CsvFileEnum.CPT_HCPCS.ToString(), 0 },
                        { CsvFileEnum.NDC.ToString(), 0 },
                        { CsvFileEnum.ICD9CM.ToString(), 1 },
                        { CsvFileEnum.ICD9PCS.ToString(), 2 },
                        { CsvFileEnum.FSC.ToString(), 0 },
                        { CsvFileEnum.ANS_RESPONSE.ToString(), 1 }
                    };
            CsvLoader.Instance.StartLoading(loadParams);
            await CsvLoader.Instance.WaitUntilLoadedAsync();
        }
        /// <summary>
        /// Command line
        /// </summary>
        /// <param name="args"></param>
        /// <returns>-1 for error, other(0) for success</returns>
        private static int WorkWithCommandLine(string[] args)
        {
            Console.WriteLine($"Started Processing at {DateTime.Now:F}");
            // Trims a trailing backslash, so "C:\Inbox\" becomes "C:\Inbox"; every mode uses this
            // value as its path.
            var path = $"{args[0]}".TrimEnd("\\");
            // With a single argument the mode is null and the default case runs; " SplitAndSort "
            // becomes "splitandsort".
            string arg = args.Length > 1 ? args[1]?.ToLower()?.Trim() : null;
            Console.WriteLine();
            Console.WriteLine("Application invoked with CMD using those args");
            args.ToList().ForEach(x => Console.WriteLine(x));
            var settings = ApplicationRegSettings.Instance;
            switch (arg)
            {
                case "splitandsort":
                    // All three split modes are gated on the same Feature1_004IsLicensed flag and
                    // return -1 without it.
                    if (!License.Feature1_004IsLicensed)
                    {
                        Console.WriteLine("Split and Sort is not licensed. Please contact support.");
                        return -1;
                    }
                    PreProcessorsHelper.SplitAndSort(path, settings, true);
                    break;
                case "split-big-file":
                    if (!License.Feature1_004IsLicensed)
                    {
                        Console.WriteLine("Batch Transaction Sets is not licensed. Please contact support.");
                        return -1;
                    }
                    PreProcessorsHelper.BatchTransactionSets(path, settings, true);
                    break;
                case "loop-split":
                    if (!License.Feature1_004IsLicensed)
                    {
                        MessageBox.Show("Split and Sort is not licensed. Please contact support.");
                        return -1;
                    }
                    // Loop splitting requires a StandardLoopMappings value under the
                    // HIPAAComplianceEditor registry key.
                    if (!RegistryBase.GetInstance("HIPAAComplianceEditor").Exists("StandardLoopMappings"))
                    {
                        Console.WriteLine("Loops mapping settings doesn't exists. please configure it first");
                        return -1;
                    }
                    // This is the only mode that checks for an empty path, which arises when the
                    // first argument is just "\".
                    if (string.IsNullOrEmpty(path))
                    {
                        Console.WriteLine("loop-split Path is empty..");
                        return -1;
                    }
                    // An exception in loop splitting is printed, and the mode returns -1.
                    try
                    {
                        // Passes useCmd: false, while the other two split modes pass true.
                        PreProcessorsHelper.SplitLoopLevel(path, settings, useCmd: false);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        return -1;
                    }
                    break;
                default:
                    // GetAttributes throws for a missing path; that happens outside both inner try
                    // blocks, so Main's outer catch reports it and returns -1.
                    if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // Its a directory
                        try
                        {
                            Console.WriteLine("Processing directory...");
                            Console.WriteLine("Fetching files from " + path);
                            // Only files directly in the folder are returned; subfolders are not
                            // searched.
                            var files = Directory.GetFiles(path);
                            Console.WriteLine($"Found {files.Count()} files in the directory.");
                            var tasks = new List<Task>();
                            // Checkers are built up front so report generation after the wait
                            // receives every checker, including those whose task failed.
                            var checkers = files.Select(f => new ComplianceChecker(f, Path.GetFileName(f))).ToList();
                            foreach (var checker in checkers)
                            {
                                // Each file gets its own thread-pool task, so files are loaded and
                                // acted on concurrently, and the console lines from different
                                // files can interleave.
                                tasks.Add(Task.Run(() =>
                                {
                                    try
                                    {
                                        Console.WriteLine("Started processing " + checker.ShortFileName);
                                        // Each task blocks on its own file's load, so its action
                                        // below runs only after the checker's warnings are filled.
                                        checker.LoadFile(false).GetAwaiter().GetResult();
                                        Console.WriteLine("Loaded file " + checker.ShortFileName);
                                        //cleanup before reading the file again
                                        GC.Collect();
                                        GC.WaitForPendingFinalizers();
                                        // Mono throws NotImplementedException here; .NET returns at once, as no
                                        // full-GC notification is registered.
                                        try { GC.WaitForFullGCComplete(); } catch (NotImplementedException) { }
                                        GC.Collect();
                                        // Zero warning rows counts as compliant; with, for
                                        // example, 3 rows the file goes to
                                        // NonCompliantActionToTake with NonCompliantPath instead.
                                        if (checker.Warnings.Rows.Count == 0)
                                        {
                                            PreProcessorsHelper.ExecuteActionOnFile(settings.CompliantActionToTake,
                                                checker.FilePath,
                                                settings.CompliantPath);
                                        }
                                        else
                                        {
                                            PreProcessorsHelper.ExecuteActionOnFile(settings.NonCompliantActionToTake,
                                                checker.FilePath,
                                                settings.NonCompliantPath);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The other files go on; the failure is logged, and Main
                                        // then exits with -1.
                                        EdiEditorLog.Instance.ErrorMessage(ex.Message, checker.ShortFileName);
                                    }
                                }));
                            }

                            // Blocks until every file's task ends; because each task catches its
                            // own exceptions, a failed file does not stop the wait or the report
                            // step.
                            Task.WhenAll(tasks.ToArray()).Wait();

                            Console.WriteLine("Processing finished, generating reports...");
                            // The AutoGenerateReport registry flag is read only after all files
                            // finish, and it controls whether one report run covers all checkers.
                            var doGenerate = RegistryComplienceEditor.GetRegistryWrapper().BooleanValue("AutoGenerateReport");
                            if (doGenerate)
                            {
                                ReportGeneratorWrapper.GenerateForms(checkers);
                            }
                            Console.WriteLine("All finished!!");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            return -1;
                        }
                    }
                    else
                    {
                        try
                        {
                            // A single file follows the same compliant or non-compliant choice
                            // without a task or forced collections; here any exception prints its
                            // message and returns -1 directly.
                            var checker = new ComplianceChecker(path, Path.GetFileName(path));
                            checker.LoadFile(false).GetAwaiter().GetResult();
                            if (checker.Warnings.Rows.Count == 0)
                            {
                                PreProcessorsHelper.ExecuteActionOnFile(settings.CompliantActionToTake,
                                    checker.FilePath,
                                    settings.CompliantPath);
                            }
                            else
                            {
                                PreProcessorsHelper.ExecuteActionOnFile(settings.NonCompliantActionToTake,
                                    checker.FilePath,
                                    settings.NonCompliantPath);
                            }
                            // The report for a single file runs only after its action has
                            // executed, and only when AutoGenerateReport is set.
                            var doGenerate = RegistryComplienceEditor.GetRegistryWrapper().BooleanValue("AutoGenerateReport");
                            if (doGenerate)
                            {
                                ReportGeneratorWrapper.GenerateForms(new List<ComplianceChecker> { checker });
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            return -1;
                        }
                    }
                    break;
            }

            // Every mode that reaches this point returns 0.
            return 0;
        }
    }
}
