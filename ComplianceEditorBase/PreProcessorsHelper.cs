/*
 * Turns X12 EDI files into new output files, in one of three ways: batching each interchange's
 * transaction sets, sorting them into compliant and non-compliant files with optional TA1 and 999
 * acknowledgements, or splitting them by a configured loop. The public entry points accept either
 * a single file or a directory, and a directory is handled one top-level file at a time. Each file
 * is parsed synchronously into a fresh CommonEDIHandler. The handler's Interchanges and FileName
 * then drive the writing done through FileSplitter and AcknowledgementHelper, with output folders
 * and control-number update flags taken from ApplicationRegSettings.
 */
using AuroraParser;
using HIPAABase;
using HIPAAsuite.AuroraParser.Helpers;
using HIPAAsuite.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ComplianceEditorBase
{
    public static class PreProcessorsHelper
    {
        public static void BatchTransactionSets(string path, ApplicationRegSettings settings, bool debug = true)
        {
            // File.GetAttributes throws if the path does not exist, so a missing input stops the
            // call before any output is made.
            var isDirectory = File.GetAttributes(path).HasFlag(FileAttributes.Directory);
            if (isDirectory)
            {
                if (debug)
                {
                    Console.WriteLine("Processing Directory: " + path);
                    Console.WriteLine();
                }

                // Directory.GetFiles returns only the files directly inside the folder, so
                // subfolders are not processed.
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

        public static void BatchFile(string path, ApplicationRegSettings settings, bool debug = true)
        {
            if (debug)
            {
                Console.WriteLine("Processing " + path);
            }

            var commonHandler = new CommonEDIHandler();
            var parser = new LazyParserLite(commonHandler, 512);
            // Blocking on the parse task guarantees the handler is fully populated before its
            // Interchanges and FileName are read below; an exception from the parse surfaces here
            // directly rather than wrapped.
            parser.Parse(path).GetAwaiter().GetResult();

            // Output for each input goes in its own folder, named by the parsed file name under
            // the batching directory; CreateDirectory does nothing if the folder already exists.
            var fileDumpLocation = Path.Combine(settings.OutputDirectoryForBatching, commonHandler.FileName);
            Directory.CreateDirectory(fileDumpLocation);


            // This total covers every interchange and functional group and is used only for the
            // debug message.
            var countOfTs = commonHandler.Interchanges.SelectMany(i => i.FunctionalGroups).Sum(fg => fg.TransactionSets.Count);
            if (debug)
            {
                Console.WriteLine($"Found {countOfTs} in the file");
            }

            // The counter is not reset per interchange, so names stay unique within a file even if
            // two interchanges share a control number; for example, if the first interchange
            // yields two batches (-1, -2), the next interchange's first batch is -3.
            var countOfBatch = 1;

            foreach (var interchange in commonHandler.Interchanges)
            {
                if (debug) Console.WriteLine($"Processing interchange #: {interchange.ISA.InterchangeControlNumber}");
                // Functional groups are flattened here, so batching works over all of the
                // interchange's transaction sets regardless of which group they came from.
                var transactionSets = interchange.FunctionalGroups.SelectMany(fg => fg.TransactionSets).ToList();

                var batches = FileSplitter.BuildAndBatchTransactionSets(transactionSets, interchange, settings.UpdateICN, settings.UpdateFGCN, settings.UpdateTSCN, settings.BatchSize);

                foreach (var batch in batches)
                {
                    string fileName = $"{interchange.FileName}-{interchange.ISA.InterchangeControlNumber}-{countOfBatch}.edi";

                    if (debug) Console.WriteLine("Writing a new batch " + fileName);
                    // WriteAllText replaces any existing file with the same name, so running the
                    // same input again overwrites earlier batches.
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

        public static void SortFileTsLevel(string path, ApplicationRegSettings settings, bool debug = true)
        {
            if (debug)
            {
                Console.WriteLine("Processing " + path);
            }

            var commonHandler = new CommonEDIHandler();
            var parser = new LazyParserLite(commonHandler, 512);
            // Unlike BatchFile, the parse result decides the path: success leads to sorting and
            // possibly acknowledgements, and failure leads to TA1 only.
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

                // For input "claims.edi" the default layout is
                // CompliantPath/claims/CompliantTransactionSets.edi and
                // NonCompliantPath/claims/Non-CompliantTransactionSets.edi.
                var compliantTransactionSetPath = Path.Combine(settings.CompliantPath, filename, "CompliantTransactionSets.edi");
                var nonCompliantTransactionSetPath = Path.Combine(settings.NonCompliantPath, filename, "Non-CompliantTransactionSets.edi");

                // With DontGenerateSubdir the per-file folder is dropped and the name becomes a
                // prefix, as in CompliantPath/claims_CompliantTransactionSets.edi.
                if (settings.DontGenerateSubdir)
                {
                    compliantTransactionSetPath = Path.Combine(settings.CompliantPath, filename + "_CompliantTransactionSets.edi");
                    nonCompliantTransactionSetPath = Path.Combine(settings.NonCompliantPath, filename + "_Non-CompliantTransactionSets.edi");
                }

                // The target folders must exist before any output file can be written into them.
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

                // Without grouping, output goes next to the input file in <input
                // folder>/<name>/Compliant files and Non-Compliant files, rather than under
                // CompliantPath and NonCompliantPath.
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
                


                // The TA1 helper receives the full input path, while the 999 helper receives only
                // the extension-less file name.
                if (settings.GenerateACK)
                {
                    // Generate all the acks here
                    AcknowledgementHelper.GenerateTA1Acknowledgements(path, commonHandler.Interchanges, settings, debug);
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
        /// Accepts one file or a directory (its top-level files), like BatchTransactionSets. A
        /// transaction set whose GS08 or ST03 starts with a standard of the StandardLoopMappings
        /// setting becomes one set per instance of that standard's first listed loop that is not
        /// its anchor. Each interchange is written to one file under the folder BatchFile uses.
        /// </summary>
        public static void SplitLoopLevel(string path, ApplicationRegSettings settings, bool useCmd)
        {
            // For example {"005010X222":{"Anchor":"","Loops":"2000B, 2000C"}} splits an 837P by 2000B.
            var mappings = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(RegistryBase.GetInstance("HIPAAComplianceEditor").StringValue("StandardLoopMappings"));
            // Maps each standard key from the setting to the single loop that
            // SplitTransactionSetsByLoop should split on.
            var loopByStandard = new Dictionary<string, string>();
            foreach (var mapping in mappings)
            {
                // TryGetValue leaves anchor or loops null when the key is absent; a null anchor
                // matches nothing, and null loops become an empty string.
                mapping.Value.TryGetValue("Anchor", out var anchor);
                mapping.Value.TryGetValue("Loops", out var loops);
                // Entries are trimmed before comparison, so "2000A, 2000B" with Anchor "2000A"
                // yields "2000B"; an empty list yields only blank entries, which are filtered out.
                var loop = (loops ?? "").Split(',').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0 && l != anchor?.Trim());
                // A standard with no usable loop is left out of the map, so its transaction sets
                // are not split.
                if (loop != null)
                {
                    loopByStandard[mapping.Key] = loop;
                }
            }

            var files = File.GetAttributes(path).HasFlag(FileAttributes.Directory) ? Directory.GetFiles(path) : new[] { path };
            foreach (var file in files)
            {
                if (useCmd) Console.WriteLine("Splitting loops of " + file);

                var commonHandler = new CommonEDIHandler();
                var parser = new LazyParserLite(commonHandler, 512);
                // A file that fails to parse is skipped, and the remaining files in the directory
                // are still processed.
                if (!parser.Parse(file).GetAwaiter().GetResult())
                {
                    if (useCmd) Console.WriteLine("No interchange found in " + file);
                    continue;
                }

                var fileDumpLocation = Path.Combine(settings.OutputDirectoryForBatching, commonHandler.FileName);
                Directory.CreateDirectory(fileDumpLocation);

                // The counter restarts for each input file and increases per interchange, giving
                // one output file per interchange.
                var countOfFile = 1;
                foreach (var interchange in commonHandler.Interchanges)
                {
                    string fileName = $"{interchange.FileName}-{interchange.ISA.InterchangeControlNumber}-loops-{countOfFile}.edi";
                    if (useCmd) Console.WriteLine("Writing " + fileName);
                    File.WriteAllText(Path.Combine(fileDumpLocation, fileName), FileSplitter.SplitTransactionSetsByLoop(interchange, loopByStandard, settings.UpdateICN, settings.UpdateFGCN, settings.UpdateTSCN));
                    countOfFile += 1;
                }
            }
        }

        /// <summary>
        /// Action names must match exactly in lowercase; any other value does nothing.
        /// </summary>
        public static void ExecuteActionOnFile(string action, string filePath, string moveCopyDirectory = "", bool debug = true)
        {
            switch (action)
            {
                case "delete":
                    File.Delete(filePath);
                    break;
                case "move":
                    // The file keeps its name in moveCopyDirectory; with the default empty
                    // directory, Path.Combine yields just the file name, which resolves against
                    // the current working directory.
                    File.Move(filePath, Path.Combine(moveCopyDirectory, Path.GetFileName(filePath)));
                    break;
                case "copy":
                    // File.Copy without overwrite throws if the destination file already exists.
                    File.Copy(filePath, Path.Combine(moveCopyDirectory, Path.GetFileName(filePath)));
                    break;
                default:
                    break;
            }
        }
    }
}
