/*
 * Exercises the report generator's Word, Excel and CSV output and its Word merge by building each
 * document in memory from a small warnings table, then reopening the returned stream with the Open
 * XML SDK to inspect the result. Every test creates the generator in a using block so it is
 * disposed. The last test reaches the embedded-resources type by reflection to check that a
 * template is read by its file name and that an unknown name fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using HIPAAReportGenerator;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Tests
{
    public class NativeOpenXMLReportGeneratorTests
    {
        /// <summary>
        /// Builds the two-row table fed to every generator call; its columns Line and ErrorMessage
        /// become the header row, which is why the Excel and Word tables hold three rows and the
        /// CSV starts with "Line,ErrorMessage".
        /// </summary>
        private static DataTable Warnings(string name = "a.edi")
        {
            var table = new DataTable(name);
            table.Columns.Add("Line");
            table.Columns.Add("ErrorMessage");
            table.Rows.Add("4", "NM109 is required");
            table.Rows.Add("9", "bad date");
            return table;
        }

        private static string WordText(MemoryStream ms)
        {
            // The bytes are copied into a fresh read-only stream, so the generator's returned
            // stream keeps its own position; InnerText joins all run text with no separators.
            using (var doc = WordprocessingDocument.Open(new MemoryStream(ms.ToArray()), false))
                return doc.MainDocumentPart.Document.Body.InnerText;
        }

        [Theory]
        [InlineData(Template.ComplianceCheckSummary, "[[filename]]")]
        [InlineData(Template.AdvancedReporting834, "[[payername]]")]
        public void GenerateWordFillsPlaceholdersAndSecondTable(Template template, string placeholder)
        {
            using (var generator = new NativeOpenXMLReportGenerator())
            {
                // The dictionary maps the literal placeholder text to its replacement, so the
                // theory passes one placeholder per template.
                var ms = generator.GenerateWord(new Dictionary<string, string> { { placeholder, "VALUE-X" } }, Warnings(), template);

                using (var doc = WordprocessingDocument.Open(new MemoryStream(ms.ToArray()), false))
                {
                    var body = doc.MainDocumentPart.Document.Body;
                    Assert.Contains("VALUE-X", body.InnerText);
                    Assert.DoesNotContain(placeholder, body.InnerText);
                    // The warnings table is the body's second table: one header row and two data
                    // rows, and row 2 is the second warning, whose cell texts join to "9bad date".
                    var rows = body.Descendants<W.Table>().ElementAt(1).Elements<W.TableRow>().ToList();
                    Assert.Equal(3, rows.Count);
                    Assert.Equal("9bad date", rows[2].InnerText);
                }
            }
        }

        [Fact]
        public void GenerateExcelMakesOneSheetPerKey()
        {
            using (var generator = new NativeOpenXMLReportGenerator())
            {
                // Two keys give two sheets, named after the keys and kept in insertion order, each
                // filled from its own table.
                var ms = generator.GenerateExcel(new Dictionary<string, DataTable> { { "a.edi", Warnings() }, { "b.edi", Warnings() } });

                using (var doc = SpreadsheetDocument.Open(new MemoryStream(ms.ToArray()), false))
                {
                    var sheets = doc.WorkbookPart.Workbook.Descendants<Sheet>().ToList();
                    Assert.Equal(new[] { "a.edi", "b.edi" }, sheets.Select(s => s.Name.Value));
                    // A Sheet entry names its worksheet only by relationship id, so the rows are
                    // reached by resolving that id against the workbook part; row 1 is the first
                    // data row after the header.
                    var rows = ((WorksheetPart)doc.WorkbookPart.GetPartById(sheets[1].Id)).Worksheet.Descendants<Row>().ToList();
                    Assert.Equal(3, rows.Count);
                    Assert.Equal("4NM109 is required", rows[1].InnerText);
                }
            }
        }

        [Fact]
        public void GenerateCsvQuotesValuesUnderTheHeader()
        {
            using (var generator = new NativeOpenXMLReportGenerator())
            {
                var nl = Environment.NewLine;
                // Each value is wrapped in double quotes while the header is not, and every line,
                // the last included, ends with Environment.NewLine.
                var rows = $"\"4\",\"NM109 is required\"{nl}\"9\",\"bad date\"{nl}";
                Assert.Equal($"Line,ErrorMessage{nl}{rows}", generator.GenerateCSV(Warnings()));
                // For a list of tables the header is written once and the rows of each table
                // follow in list order.
                Assert.Equal($"Line,ErrorMessage{nl}{rows}{rows}", generator.GenerateCSV(new List<DataTable> { Warnings(), Warnings() }));
            }
        }

        [Fact]
        public void MergeWordFilesKeepsBothInOrder()
        {
            using (var generator = new NativeOpenXMLReportGenerator())
            {
                // Called without a template argument, so the method's default template is used and
                // the [[filename]] value marks which document is which after the merge.
                var first = generator.GenerateWord(new Dictionary<string, string> { { "[[filename]]", "FIRST" } }, Warnings());
                var second = generator.GenerateWord(new Dictionary<string, string> { { "[[filename]]", "SECOND" } }, Warnings());

                var text = WordText(generator.MergeWordFiles(first, second));

                // IndexOf returns -1 when text is missing, so FIRST is checked for presence as
                // well as for coming before SECOND; a missing SECOND gives -1 and fails the
                // comparison.
                Assert.True(text.IndexOf("FIRST") >= 0 && text.IndexOf("FIRST") < text.IndexOf("SECOND"));
            }
        }

        [Fact]
        public void TemplateOutOfRangeThrows()
        {
            using (var generator = new NativeOpenXMLReportGenerator())
            {
                // The dictionaries are empty, so the exception has to come from the template value
                // and not from missing content.
                Assert.Throws<ArgumentOutOfRangeException>(() => generator.GenerateWord(new Dictionary<string, string>(), Warnings(), (Template)7));
                Assert.Throws<ArgumentOutOfRangeException>(() => generator.GenerateExcel(new Dictionary<string, DataTable>(), (Template)7));
            }
        }

        [Fact]
        public void EmbeddedResourceIsReadByNameAndAMissingOneThrows()
        {
            // The type is found by its full name and its methods are static, so each Invoke passes
            // null as the target.
            var services = typeof(NativeOpenXMLReportGenerator).Assembly.GetType("HIPAAReportGenerator.EmbeddedResourcesServices");
            var getFileStream = services.GetMethod("GetFileStream");

            // A .docx is a ZIP archive, whose bytes begin with "PK", so the string read back is
            // checked only by that prefix.
            Assert.StartsWith("PK", (string)services.GetMethod("GetFileString").Invoke(null, new object[] { "compliance check summary.docx" }));
            // MethodInfo.Invoke wraps whatever the target throws in a TargetInvocationException,
            // so the FileNotFoundException is checked as the inner exception.
            var ex = Assert.Throws<TargetInvocationException>(() => getFileStream.Invoke(null, new object[] { "missing.docx" }));
            Assert.IsType<FileNotFoundException>(ex.InnerException);
        }
    }
}
