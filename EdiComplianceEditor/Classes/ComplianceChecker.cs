/*
 * Parses an X12 EDI file, validates each interchange it contains, and turns the validator's errors
 * into two outputs: a six-column warnings DataTable and a list of highlight records with character
 * offsets. CheckFile checks that the file exists and is within the size limit, and sets Length to
 * a readable size. LoadFile then sets Length to the raw byte count, parses, validates and fills
 * both outputs. While parsing, the handler's segment event rebuilds the file text in _text. Error
 * codes are skipped according to settings that the WarningSuppression dialog saves under the same
 * registry instance name.
 */
using AuroraParser;
using HIPAABase;
using HIPAAsuite.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace EdiComplianceEditor.Classes
{
    public class ComplianceChecker
    {
        public CommonEDIHandler handler;
        public LazyParserLite parser;
        public Validator validator;
        public string FilePath;
        public string ShortFileName;
        public string TransactionPurposeCode;
        public string EDIVersion;
        public string TransactionType;
        public List<SimpleEdiWarning> HighlighterWarningsWithOffset;
        public DataTable Warnings;
        public StringBuilder _text;
        public char _elementSeparatorChar;
        public string _segmentTerminator;
        public string _compositeSeparator;
        public int warningsCount;
        public string Length;
        private readonly RegistryBase _reg;
        /// <summary>
        /// Sets up the handler, parser, output collections and table schema; the segment
        /// subscription is made here so it is in place before any parse.
        /// </summary>
        public ComplianceChecker(string filePath, string shortFileName)
        {
            FilePath = filePath;
            ShortFileName = shortFileName;
            handler = new CommonEDIHandler();
            parser = new LazyParserLite(handler, 512);
            HighlighterWarningsWithOffset = new List<SimpleEdiWarning>();
            _text = new StringBuilder();
            // Each parsed segment becomes one line of _text, with its elements joined by the
            // handler's element separator and no segment terminator appended.
            handler.SegmentParsedEvent += delegate (string[] elements, int lineNumber, int segmentOffset, SegmentStandard segmentStandard)
            {
                _text.AppendLine(string.Join(handler.ES.ToString(), elements));
            };
            // The table is named after the short file name; every column is typed as string.
            Warnings = new DataTable(shortFileName);
            Warnings.Columns.Add("Line", typeof(string));
            Warnings.Columns.Add("Severity", typeof(string));
            Warnings.Columns.Add("Element", typeof(string));
            Warnings.Columns.Add("SubElement", typeof(string));
            Warnings.Columns.Add("Loop", typeof(string));
            Warnings.Columns.Add("ErrorMessage", typeof(string));
            warningsCount = 0;
            // Uses the same registry instance name as WarningSuppression, so the suppression
            // settings saved there are read here.
            _reg = RegistryBase.GetInstance("HIPAAComplianceEditor");
        }

        /// <summary>
        /// Returns true once every interchange is validated; parse or validation exceptions are
        /// rethrown to the caller, and the parser is disposed either way.
        /// </summary>
        public async Task<bool> LoadFile(bool updateUI = true, Action<int> progressCallback = null)
        {
            FileInfo fileInfo = new FileInfo(FilePath);
            Length = fileInfo.Length.ToString();
            if (progressCallback != null)
                handler.ReportProgressEvent += p => progressCallback((int)p);
            try
            {
                // Parsing fills handler.Interchanges and raises the segment and progress events as
                // it goes.
                await parser.Parse(FilePath).ConfigureAwait(true);
                foreach (Interchange interchange in handler.Interchanges)
                {
                    validator = Validator.GetValidator(interchange);
                    validator.ValidateInterchange();
                    // Values come from the first functional group of each interchange, so with
                    // several interchanges the last one's values remain.
                    TransactionType = interchange.FunctionalGroups[0].TransactionType;
                    EDIVersion = interchange.FunctionalGroups[0].X12VersionString;
                    foreach (EdiError error in validator.Errors)
                    {
                        // Codes listed in WarningSuppression are skipped while suppression is on.
                        if (_reg.BooleanValue("IgnoredCodesEnabled") && _reg.StringValue("IgnoredCodesList").Split(',').Contains(error.Code))
                            continue;
                        // Only errors that were not suppressed are counted. For example, with
                        // suppression on and the list "A1,B2", an error with code "B2" is skipped,
                        // but " B2" would not match.
                        warningsCount++;
                        // These defaults stand when an error is none of the three handled kinds:
                        // the row gets line -1, field "0" and sub-field "0".
                        int line = -1;
                        int start = -1;
                        int end = -1;
                        string loopID = String.Empty;
                        string fieldNumber = "0";
                        string subFieldNumber = "0";
                        string errorMessage = error.ToString();
                        string segmentCode = string.Empty;
                        string segmentString = string.Empty;

                        // Sub-field errors supply both indexes, the value of the containing field
                        // and the highlight region.
                        if (error is EdiSubFieldError se)
                        {
                            subFieldNumber = se.SubFieldIndex.ToString();
                            fieldNumber = se.FieldIndex.ToString();
                            loopID = se.SegmentStandard?.ParentLoop?.ID ?? String.Empty;
                            errorMessage = se.ToString();
                            segmentCode = se.Segment.ToString(validator.ES.ToString());
                            segmentString = se.Segment[se.FieldIndex];
                            start = se.HighlightRegion.Item1;
                            end = se.HighlightRegion.Item2;
                            line = se.Segment.LineNumber;
                        }
                        else if (error is EdiFieldError fe)
                        {
                            fieldNumber = fe.FieldIndex.ToString();
                            loopID = fe.SegmentStandard?.ParentLoop?.ID ?? String.Empty;
                            errorMessage = fe.ToString();
                            segmentCode = fe.Segment.ToString(validator.ES.ToString());
                            // A field index past the end of the elements yields an empty value
                            // instead of indexing out of range; for example, 3 elements with
                            // FieldIndex 5 gives "".
                            segmentString = fe.Segment.Elements.Count > fe.FieldIndex ? fe.Segment[fe.FieldIndex] : "";
                            start = fe.HighlightRegion.Item1;
                            end = fe.HighlightRegion.Item2;
                            line = fe.Segment.LineNumber;
                        }
                        else if (error is EdiSegmentError se2)
                        {
                            loopID = se2.SegmentStandard?.ParentLoop?.ID ?? String.Empty;
                            errorMessage = se2.ToString();
                            // The segment may be null here; segmentCode is then null and the line
                            // falls back to -1.
                            segmentCode = se2?.Segment?.ToString(validator.ES.ToString());
                            start = se2.HighlightRegion.Item1;
                            end = se2.HighlightRegion.Item2;
                            line = se2?.Segment?.LineNumber ?? -1;
                        }

                        // Severity is written as 2 for every row.
                        Warnings.Rows.Add(line, 2, fieldNumber, subFieldNumber, loopID, errorMessage);
                        // The field strings are parsed back to integers for the highlight record,
                        // together with the start and end offsets of the region to mark.
                        HighlighterWarningsWithOffset.Add(new SimpleEdiWarning(fieldNumber == string.Empty ? 0 : int.Parse(fieldNumber),
                            subFieldNumber == string.Empty ? 0 : int.Parse(subFieldNumber), segmentCode, segmentString, errorMessage, start, end));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether parsing succeeds or throws, so the parser is released after every
                // LoadFile call.
                parser.Dispose();
            }
        }

        /// <summary>
        /// Throws on a missing file or one over 104857600 bytes (100 × 1024 × 1024, i.e. 100 MB);
        /// otherwise it sets Length and returns true.
        /// </summary>
        public bool CheckFile()
        {
            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("Could not find file " + FilePath + " on disk!");
            }
            if (new FileInfo(FilePath).Length > 104857600L)
            {
                throw new FileExceededPermittedLengthException(ShortFileName, new FileInfo(FilePath).Length, 104857600L);
            }
            long length = new FileInfo(FilePath).Length;
            // The comparisons are strict. For example, 1572864 bytes gives "1.5 MB", 2048 gives "2
            // KB", and exactly 1024 gives "1024 Bytes".
            Length = length > 1048576L ? $"{Math.Round(length / 1024.0 / 1024, 2)} MB" : (length > 1024L ? $"{Math.Round(length / 1024.0, 2)} KB" : $"{length} Bytes");
            return true;
        }

    }
}
