/*
 * Fills embedded Word and Excel report templates with error rows and placeholder values, merges
 * Word documents, and produces CSV text or files. GenerateWord and GenerateExcel each copy a
 * template resource into a MemoryStream, edit it in place through the Open XML SDK and return that
 * same stream. MergeWordFiles joins Word streams through OpenXmlPowerTools into a new stream.
 * Every stream these methods take or produce is recorded in Streams, and Dispose closes them all,
 * so returned streams must be used before the generator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ExcelCell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using OpenXmlPowerTools;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;

namespace HIPAAReportGenerator
{
    public class NativeOpenXMLReportGenerator : IDisposable
    {
        /// <summary>
        /// Holds each stream handed out or consumed until Dispose, which then replaces the list
        /// with an empty one so a second Dispose closes nothing twice.
        /// </summary>
        public List<Stream> Streams = new List<Stream>();

        public MemoryStream GenerateWord(Dictionary<string, string> ValuesToReplace, DataTable errors,
            Template template = Template.ComplianceCheckSummary)
        {
            MemoryStream file = null;

            // Each call gets its own in-memory copy of the template resource, so documents never
            // share state. An undefined enum value throws before anything is opened.
            switch (template)
            {
                case Template.ComplianceCheckSummary:
                    file = EmbeddedResourcesServices.GetFileStream("HIPAAsuite compliance check summary.docx");
                    break;
                
                case Template.AdvancedReporting834:
                    file = EmbeddedResourcesServices.GetFileStream("HIPAAsuite additional reporting 835.docx");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(template), template, null);
            }

            // The document is opened for editing, and disposing it at the end of the using block
            // writes the changes back into the same MemoryStream that is returned below.
            using (var wordDoc = WordprocessingDocument.Open(file, true))
            {
                // The error rows go into the second table of the body. A template with fewer than
                // two tables makes First throw.
                var errorTable = wordDoc.MainDocumentPart.Document.Body
                    .Descendants<Table>()
                    .Skip(1)
                    .First();

                foreach (DataRow error in errors.Rows)
                {
                    // Adds one row per DataRow and one cell per column, each holding the value's
                    // ToString, so DBNull values become empty text.
                    errorTable.Append(new TableRow(
                        error.ItemArray.Select(c => new TableCell(
                            new Paragraph(new Run(new Text(c.ToString())))))));
                }

                // A placeholder is replaced only where the whole key sits inside one Text element,
                // so a key that Word split across runs stays unchanged. Keys are applied in
                // dictionary order within each element, so a value that itself contains a later
                // key is replaced again.
                foreach(var t in wordDoc.MainDocumentPart.Document.Body.Descendants<Text>())
                foreach (var pair in ValuesToReplace)
                    if (t.Text.Contains(pair.Key))
                        t.Text = t.Text.Replace(pair.Key, pair.Value);
            }

            Streams.Add(file);
            return file;
        }

        /// <summary>
        /// The merging of the files should be done from shortest in size to the longest, because of the way the
        /// OpenXMLPowerTools library merges files.
        /// </summary>
        public MemoryStream MergeWordFiles(MemoryStream destMem, MemoryStream srcMem)
        {
            // Each source uses its stream length, as a string, for the document name. The merged
            // result is written to a new stream, and both inputs and the output are kept for
            // Dispose.
            var sources = new List<Source> { new Source(new WmlDocument(destMem.Length.ToString(), destMem), true), new Source(new WmlDocument(srcMem.Length.ToString(), srcMem), true) };

            var target = DocumentBuilder.BuildDocument(sources);

            var finalMem = new MemoryStream();

            target.WriteByteArray(finalMem);

            Streams.AddRange(new []{destMem, srcMem, finalMem});
            return finalMem;
        }

        public MemoryStream MergeWordFiles(params MemoryStream[] streams)
        {
            // Works like the two-stream overload for any number of streams, merged in the order
            // given.
            var sources = streams.Select(stream => new Source(new WmlDocument(stream.Length.ToString(), stream), true)).ToList();

            var target = DocumentBuilder.BuildDocument(sources);

            var finalMem = new MemoryStream();

            target.WriteByteArray(finalMem);

            Streams.AddRange(streams);
            Streams.Add(finalMem);
            return finalMem;
        }

        public string GenerateCSV(DataTable errors)
        {
            var sb = new StringBuilder();

            // The header holds bare column names, while each data value below is wrapped in double
            // quotes, a quote inside it doubled.
            sb.AppendLine(string.Join(",", errors.Columns.Cast<DataColumn>().Select(s => s.ColumnName)));

            // For example, a value of He said "hi" is written as "He said ""hi""", and a DBNull
            // value is written as "".
            errors.Rows.Cast<DataRow>().ToList().ForEach(r => sb.AppendLine(string.Join(",", r.ItemArray.Select(c => $"\"{c.ToString().Replace("\"", "\"\"")}\""))));

            return sb.ToString();
        }

        public string GenerateCSV(List<DataTable> errorsList)
        {
            var sb = new StringBuilder();

            // Column names come from the first table only, and an empty list makes First throw.
            // Rows of every table are written under this single header as they are.
            sb.AppendLine(string.Join(",", errorsList.First().Columns.Cast<DataColumn>().Select(s => s.ColumnName)));

            foreach (var errors in errorsList)
            {
                errors.Rows.Cast<DataRow>().ToList().ForEach(r => sb.AppendLine(string.Join(",", r.ItemArray.Select(c => $"\"{c.ToString().Replace("\"", "\"\"")}\""))));
            }

            return sb.ToString();
        }
        
        public MemoryStream GenerateExcel(Dictionary<string, DataTable> errors, Template template = Template.ComplianceCheckSummary)
        {
            MemoryStream file = null;

            switch (template)
            {
                case Template.ComplianceCheckSummary:
                    file = EmbeddedResourcesServices.GetFileStream("HIPAAsuite compliance check summary.xlsx");
                    break;
                case Template.AdvancedReporting834:
                    file = EmbeddedResourcesServices.GetFileStream("HIPAAsuite additional reporting 835.xlsx");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(template), template, null);
            }

            using (var excelDoc = SpreadsheetDocument.Open(file, true))
            {
                // The template's first sheet is captured before any clone is appended, so the
                // Remove below drops only that original entry from the sheet list.
                var first = excelDoc.WorkbookPart.Workbook.GetFirstChild<Sheets>().First();

                foreach (var errorsKVP in errors)
                {
                    // Each dictionary key becomes a new sheet copied from the template sheet named
                    // "test sheet", and that key's rows are appended to the copy's SheetData.
                    var sheet = CloneSheet(excelDoc, "test sheet", errorsKVP.Key);

                    var workSheet = GetWorkSheetPart(excelDoc.WorkbookPart, errorsKVP.Key).Worksheet;

                    var sheetData = workSheet.GetFirstChild<SheetData>();

                    foreach (DataRow error in errorsKVP.Value.Rows)
                    {
                        var row = sheetData.AppendChild(new Row());

                        error.ItemArray.Select(c =>
                        {
                            var cell = new ExcelCell();
                            // Only values that int.TryParse accepts are typed as numbers: "42"
                            // becomes a number, while "4.5" or "3000000000" stay strings.
                            cell.DataType = int.TryParse(c.ToString(), out _) ? CellValues.Number : CellValues.String;
                            cell.CellValue = new CellValue(c.ToString());

                            // Every data cell gets the same fixed style index from the template's
                            // stylesheet.
                            cell.StyleIndex = 3;

                            return cell;
                        }).ToList().ForEach(c => row.AppendChild(c));
                    }
                }

                first.Remove();
            }

            Streams.Add(file);
            return file;
        }

        private static Sheet CloneSheet(SpreadsheetDocument spreadsheetDocument, string sheetName, string clonedSheetName)
        {
            var thisWorkbookPart = spreadsheetDocument.WorkbookPart;
            var thisSheetWorksheetPart = GetWorkSheetPart(thisWorkbookPart, sheetName);
            var thisSheets = thisWorkbookPart.Workbook.GetFirstChild<Sheets>();

            // The worksheet part is copied through a throwaway in-memory package. Adding it there
            // and then back into this workbook gives a separate part with its own relationship id,
            // and the temporary package is disposed afterwards.
            var newDoc = SpreadsheetDocument.Create(new MemoryStream(), spreadsheetDocument.DocumentType);
            var newWorkbookPart = newDoc.AddWorkbookPart();

            // Clone the sheet with contents. Cloned sheet will be add in the end of workbook.
            var newSheetPart = newWorkbookPart.AddPart(thisSheetWorksheetPart);
            var clonedSheetPart = thisWorkbookPart.AddPart(newSheetPart);
            newDoc.Dispose();
            // The new SheetId is one more than the current sheet count, for example 3 when the
            // workbook lists two sheets.
            var sheet = new Sheet
            {
                Name = clonedSheetName,
                Id = thisWorkbookPart.GetIdOfPart(clonedSheetPart),
                SheetId = (uint)(thisSheets.ChildElements.Count + 1)
            };

            // Add cloned sheet and associate with selected sheet.
            thisSheets.Append(sheet);

            return sheet;
        }

        private static WorksheetPart GetWorkSheetPart(WorkbookPart workbookPart, string sheetName)
        {
            // Finds the sheet by exact, case-sensitive name and resolves its relationship id to
            // the worksheet part. A missing name makes First throw.
            return (WorksheetPart)workbookPart.GetPartById(workbookPart.Workbook.Descendants<Sheet>().First(s => s.Name.Value.Equals(sheetName)).Id);
        }

        public void SaveFile(MemoryStream ms, string filePath)
        {
            // FileMode.Create overwrites any existing file, and WriteTo writes the whole buffer
            // regardless of the stream's current position.
            using (var fileStream = new FileStream(filePath, FileMode.Create))
                ms.WriteTo(fileStream);

            ms.Dispose();
            Streams.Add(ms);
        }

        /// <summary>
        /// File.WriteAllText replaces any existing file at the path.
        /// </summary>
        public void SaveFile(string str, string filePath) => File.WriteAllText(filePath, str);

        public void Dispose()
        {
            // Errors while closing a stream are ignored, so the remaining streams are still
            // closed.
            foreach (var stream in Streams)
            {
                try
                {
                    stream.Close();
                    stream.Dispose();
                }
                catch
                {

                }
            }

            Streams = new List<Stream>();
        }
    }
}
