using AuroraParser;
using HIPAAsuite.AuroraParser.Helpers;
using HIPAAsuite.Data;
using System;
using System.IO;
using System.Linq;

namespace ComplianceEditorBase
{
    public static class PreProcessorsHelper
    {
        /// <summary>
        /// Accepts either one file or a directory. For a directory, only its top-level files are
        /// processed, one after another. File.GetAttributes throws if the path does not exist.
        /// </summary>
        public static void BatchTransactionSets(string path, ApplicationRegSettings settings, bool debug = true)
        {
            var isDirectory = File.GetAttributes(path).HasFlag(FileAttributes.Directory);
            if (isDirectory)
            {
                if (debug)
                {
                    Console.WriteLine("Processing Directory: " + path);
                    Console.WriteLine();
                }

                var files = Directory.GetFiles(path);

                foreach (var file in files)
                {
                    BatchFile(file, settings, debug);
                }
            }
            else
            {
                BatchFile(path, settings, debug);
            }
        }

        /// <summary>
        /// Parses one file and writes each batch as its own .edi file under a folder named after
        /// the parsed file.
        /// </summary>
        public static void BatchFile(string path, ApplicationRegSettings settings, bool debug = true)
        {
            if (debug)
            {
                Console.WriteLine("Processing " + path);
            }

            var commonHandler = new CommonEDIHandler();
            var parser = new LazyParserLite(commonHandler, 512);
            // Blocks on the async parse, so parser exceptions surface unwrapped rather than as an
            // AggregateException.
            var result = parser.Parse(path).GetAwaiter().GetResult();

            var fileDumpLocation = Path.Combine(settings.OutputDirectoryForBatching, commonHandler.FileName);
            // CreateDirectory does nothing if the folder already exists, so rerunning writes into
            // the same folder.
            Directory.CreateDirectory(fileDumpLocation);


            // This count feeds only the debug output.
            var countOfTs = commonHandler.Interchanges.SelectMany(i => i.FunctionalGroups).Sum(fg => fg.TransactionSets.Count);
            if (debug)
            {
                Console.WriteLine($"Found {countOfTs} in the file");
            }

            // The counter is not reset per interchange, so batch numbers keep rising across the
            // whole file. Two batches from one interchange followed by one from the next are
            // numbered 1, 2, 3.
            var countOfBatch = 1;

            foreach (var interchange in commonHandler.Interchanges)
            {
                if (debug) Console.WriteLine($"Processing interchange #: {interchange.ISA.InterchangeControlNumber}");
                var tss = interchange.FunctionalGroups.SelectMany(fg => fg.TransactionSets).ToList();

                var batches = FileSplitter.BuildAndBatchTransactionSets(tss, interchange, settings.UpdateICN, settings.UpdateFGCN, settings.UpdateTSCN, settings.BatchSize);

                foreach (var batch in batches)
                {
                    // For example, the third batch of interchange 000000905 in file "claims"
                    // becomes "claims-000000905-3.edi".
                    string fileName = $"{interchange.FileName}-{interchange.ISA.InterchangeControlNumber}-{countOfBatch}.edi";

                    if (debug) Console.WriteLine("Writing a new batch " + fileName);
                    // WriteAllText overwrites any file with the same name from an earlier run.
                    File.WriteAllText(Path.Combine(fileDumpLocation, fileName), batch);

                    countOfBatch += 1;
                }
            }
        }

        public static void SplitAndSort(string path, ApplicationRegSettings settings, bool debug = true)
        {
            var isDirectory = File.GetAttributes(path).HasFlag(FileAttributes.Directory);
            if (isDirectory)
            {
                if (debug)
                {
                    Console.WriteLine("Processing Directory: " + path);
                    Console.WriteLine();
                }

                var files = Directory.GetFiles(path);

                foreach (var file in files)
                {
                    SortFileTsLevel(file, settings, debug);
                }
            }
            else
            {
                SortFileTsLevel(path, settings, debug);
            }
        }

        /// <summary>
        /// Parses one file and routes its transaction sets to compliant and non-compliant outputs.
        /// If parsing fails, only TA1 acknowledgements are produced, even when GenerateACK is off.
        /// </summary>
        public static void SortFileTsLevel(string path, ApplicationRegSettings settings, bool debug = true)
        {
            if (debug)
            {
                Console.WriteLine("Processing " + path);
            }

            var commonHandler = new CommonEDIHandler();
            var parser = new LazyParserLite(commonHandler, 512);
            var result = parser.Parse(path).GetAwaiter().GetResult();

            if (result)
            {
                var countOfTs = commonHandler.Interchanges.SelectMany(i => i.FunctionalGroups).Sum(fg => fg.TransactionSets.Count);
                if (debug)
                {
                    Console.WriteLine($"Found {countOfTs} in the file");
                }

                string fileDirectory = Path.GetDirectoryName(path);
                string filename = Path.GetFileNameWithoutExtension(path);

                // For "in\claims.x12", the compliant output is
                // "<CompliantPath>\claims\CompliantTransactionSets.edi". With DontGenerateSubdir
                // it is "<CompliantPath>\claims_CompliantTransactionSets.edi".
                var compliantTransactionSetPath = Path.Combine(settings.CompliantPath, filename, "CompliantTransactionSets.edi");
                var nonCompliantTransactionSetPath = Path.Combine(settings.NonCompliantPath, filename, "Non-CompliantTransactionSets.edi");

                if (settings.DontGenerateSubdir)
                {
                    compliantTransactionSetPath = Path.Combine(settings.CompliantPath, filename + "_CompliantTransactionSets.edi");
                    nonCompliantTransactionSetPath = Path.Combine(settings.NonCompliantPath, filename + "_Non-CompliantTransactionSets.edi");
                }

                var compliantFileDirectory = Path.GetDirectoryName(compliantTransactionSetPath);
                if (!Directory.Exists(compliantFileDirectory))
                {
                    Directory.CreateDirectory(compliantFileDirectory);
                }

                var nonCompliantFileDirectory = Path.GetDirectoryName(nonCompliantTransactionSetPath);
                if (!Directory.Exists(nonCompliantFileDirectory))
                {
                    Directory.CreateDirectory(nonCompliantFileDirectory);
                }

                // Without grouping, output goes under the source file's own directory, in
                // "<name>\Compliant files" and "<name>\Non-Compliant files", not under the
                // settings paths.
                if (!settings.GroupTSResult)
                {
                    FileSplitter.ProcessAndValidateInterchangesToDirectories(commonHandler.Interchanges,
                                                            Path.Combine(fileDirectory, filename, "Compliant files"),
                                                            Path.Combine(fileDirectory, filename, "Non-Compliant files"),
                                                            Path.GetFileName(path),
                                                            settings.UpdateICN, settings.UpdateFGCN, settings.UpdateTSCN);
                }
                else
                {
                     FileSplitter.ProcessAndValidateInterchangesToDirectoriesWithGrouping(commonHandler.Interchanges,
                                                            compliantTransactionSetPath,
                                                            nonCompliantTransactionSetPath,
                                                            Path.GetFileName(path),
                                                            settings.UpdateICN, settings.UpdateFGCN, settings.UpdateTSCN);
                }
                


                if (settings.GenerateACK)
                {
                    // Generate all the acks here
                    AcknowledgementHelper.GenerateTA1Acknowledgements(path, commonHandler.Interchanges, settings, debug);
                    // TA1 receives the full source path, while 999 receives only the file name
                    // without its extension.
                    AcknowledgementHelper.Generate999Acknowledgements(filename, commonHandler.Interchanges, settings, debug);
                }
            } 
            else
            {
                // we do have failure in parsing so we generate only TA1
                AcknowledgementHelper.GenerateTA1Acknowledgements(path, commonHandler.Interchanges, settings, debug);
            }
        }

        /// <summary>
        /// Action names are case-sensitive, and unknown actions do nothing. Move and copy keep the
        /// file name and throw if the target already exists. An empty directory resolves against
        /// the current working directory.
        /// </summary>
        public static void ExecuteActionOnFile(string action, string filePath, string moveCopyDirectory = "", bool debug = true)
        {
            switch (action)
            {
                case "delete":
                    File.Delete(filePath);
                    break;
                case "move":
                    File.Move(filePath, Path.Combine(moveCopyDirectory, Path.GetFileName(filePath)));
                    break;
                case "copy":
                    File.Copy(filePath, Path.Combine(moveCopyDirectory, Path.GetFileName(filePath)));
                    break;
                default:
                    break;
            }
        }
    }
}
