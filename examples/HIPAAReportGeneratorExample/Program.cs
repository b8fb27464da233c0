/*
 * Builds sample compliance warnings and 834 enrollment members as in-memory DataTables, wraps each
 * in a report model, and hands the models to one NativeOpenXMLReportGenerator that writes Word,
 * Excel and CSV files into the chosen folder. Both Word documents are generated first, because the
 * merge and the three Word saves all use them. The generator is disposed when its using block
 * ends, so every generate and save call is made inside that block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using HIPAAReportGenerator;
using HIPAAReportGenerator.Structure.Objects;

namespace HIPAAReportGeneratorExample
{
    /// <summary>
    /// Writes every report the library makes into the folder given as the first argument (or
    /// the current one), as the editor does for a checked file.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var output = args.Length > 0 ? args[0] : Environment.CurrentDirectory;

            // The warnings table has the columns of the editor's ComplianceChecker.Warnings.
            var warnings = new DataTable("claims.edi");
            // Every column is typed string, so Line holds "4" and "12" as text rather than
            // numbers.
            foreach (var column in new[] { "Line", "Severity", "Element", "SubElement", "Loop", "ErrorMessage" })
                warnings.Columns.Add(column, typeof(string));
            warnings.Rows.Add("4", "Error", "NM1-09", "", "2010AA", "NM109 is required when NM108 is present");
            warnings.Rows.Add("12", "Error", "DTP-03", "", "2300", "DTP03 is not a valid date: 20231345");

            var summary = new WordTemplateInfo(warnings, "claims.edi", "837", "", "005010X222A1");

            var members = new DataTable("members");
            foreach (var column in new[] { "Member ID", "Name", "Relationship", "Maintenance", "Dates" })
                members.Columns.Add(column, typeof(string));
            members.Rows.Add("S001", "DOE, JOHN", "Subscriber", "Addition", "20240101");
            members.Rows.Add("S001-1", "DOE, JANE", "Spouse", "Addition", "20240101");
            var enrollment = new AdvancedReporting834(members, "enroll.edi", "834", "", "005010X220A1", "", "REF-1", "Original",
                "1", "1", "1", "ACME HEALTH", "99999", "ACME CORP", "12-3456789", "", "", "14", "2", "1", "1", "0", "1", "2");

            using (var generator = new NativeOpenXMLReportGenerator())
            {
                var summaryDoc = generator.GenerateWord(summary.ValuesToReplace, summary.Errors);
                // The enrollment report names its template explicitly, while the summary call uses
                // the overload that takes no template argument.
                var enrollmentDoc = generator.GenerateWord(enrollment.ValuesToReplace, enrollment.Members, Template.AdvancedReporting834);

                // Merging only reads the two reports, so they can be saved after it.
                generator.SaveFile(generator.MergeWordFiles(summaryDoc, enrollmentDoc), Path.Combine(output, "merged.docx"));
                generator.SaveFile(summaryDoc, Path.Combine(output, "summary.docx"));
                generator.SaveFile(enrollmentDoc, Path.Combine(output, "enrollment.docx"));

                // The same warnings table goes in twice under two keys, the first being its
                // TableName "claims.edi"; reusing a key would make the dictionary initializer
                // throw.
                generator.SaveFile(generator.GenerateExcel(new Dictionary<string, DataTable> { { warnings.TableName, warnings }, { "second.edi", warnings } }),
                    Path.Combine(output, "summary.xlsx"));

                generator.SaveFile(generator.GenerateCSV(warnings), Path.Combine(output, "summary.csv"));
                // Unlike the single-table call above, this overload takes a list, here holding the
                // warnings table twice, and the result is saved as combined.csv.
                generator.SaveFile(generator.GenerateCSV(new List<DataTable> { warnings, warnings }), Path.Combine(output, "combined.csv"));
            }

            Console.WriteLine($"Reports written to {output}");
        }
    }
}
