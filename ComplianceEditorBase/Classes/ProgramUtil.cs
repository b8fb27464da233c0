/*
 * Fills in the editor's registry settings on first run and after new settings appear: a fixed
 * table of names and default values is compared with the registry key of RegistryComplienceEditor,
 * and only names not yet present are written. The names must match the property names that
 * ApplicationRegSettings reads with nameof, or those properties read a value that never got a
 * default. Any failure, including a registry that cannot be opened, is reported through the given
 * EdiEditorLog.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ComplianceEditorBase.Classes
{
    public static class ProgramUtil
    {
        /// <summary>
        /// Writes the default of each setting that is missing from the registry and keeps the
        /// values already there. Folders default under Documents\HIPAA Compliance Editor (the
        /// home folder under Mono); actions default to "none", which leaves files in place.
        /// </summary>
        public static void SetDefaultAppSettings(EdiEditorLog log)
        {
            string home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HIPAA Compliance Editor");
            // BatchSize is stored as an int; ApplicationRegSettings reads it back through
            // Convert.ToInt32.
            var defaults = new Dictionary<string, object>
            {
                { "CompliantPath", Path.Combine(home, "Compliant") },
                { "NonCompliantPath", Path.Combine(home, "Non-Compliant") },
                { "CompliantActionToTake", "none" },
                { "NonCompliantActionToTake", "none" },
                { "OutputDirectoryForBatching", Path.Combine(home, "Batches") },
                { "BatchSize", 1000 },
                { "UpdateICN", false },
                { "UpdateFGCN", false },
                { "UpdateTSCN", false },
                { "GroupTSResult", false },
                { "GenerateACK", false },
                { "DontGenerateSubdir", false },
                { "NOCLRFInACK", false },
                { "AllowPartialAcceptance", false },
                { "PartialAcceptanceCode999", "P" },
                { "Dir999Path", Path.Combine(home, "999") },
                { "DirTA1Path", Path.Combine(home, "TA1") },
                { "DefaultTA1RejectionCode", "022" },
                { "ExportPath", Path.Combine(home, "Reports") },
                { "AutoGenerateReport", false },
                { "ExportWord", true },
                { "ExportWordPerEdiFile", false },
                { "ExportExcel", true },
                { "ExportExcelPerEdiFile", false },
                { "ExportCSV", false },
                { "ExportJSON", false },
                { "ExportXML", false },
                { "IncludeXMLMetadata", false },
                { "dontGenerateForValidFiles", false },
                { "IgnoredCodesEnabled", false },
                { "IgnoredCodesList", "" }
            };

            try
            {
                // Fetched inside the try, so the TypeInitializationException raised when the
                // registry key cannot be opened is caught below like any write error.
                var reg = RegistryComplienceEditor.GetRegistryWrapper();
                foreach (var setting in defaults)
                {
                    // Existing values are never overwritten, so calling this on every start is
                    // harmless and keeps what the user set, such as a BatchSize of 500.
                    if (!reg.Exists(setting.Key))
                    {
                        reg[setting.Key] = setting.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // The loop stops at the first failing write; keys written before it stay.
                // ErrorMessage also sets LogUtil.ErrorsHappened and, unless WithoutMessage is set,
                // shows a message box.
                log.ErrorMessage(ex.Message, "Could not write the default settings");
            }
        }
    }
}
