// Stand-in for the X12 parser library (HIPAAsuite.AuroraParser namespace): finds ISA headers in raw text, well-formed or not.
using System;
using System.Collections.Generic;
using System.IO;

namespace HIPAAsuite.AuroraParser
{
    /// <summary>
    /// The fields of an ISA header read from raw text. A field that can't be read keeps its default.
    /// </summary>
    public class NonParsableISAWithDefaults
    {
        public string SenderIDQualifier = "ZZ";
        public string SenderID = "UNKNOWN";
        public string ReceiverIDQualifier = "ZZ";
        public string ReceiverID = "UNKNOWN";
        public string InterchangeDate = DateTime.Now.ToString("yyMMdd");
        public string InterchangeTime = DateTime.Now.ToString("HHmm");
        public string InterchangeControlNumber = "000000000";
        public string UsageIndicator = "P";
    }

    public static class ISASegmentsFinder
    {
        // Positions of the 16 element separators in the fixed 106-character ISA layout.
        private static readonly int[] SeparatorPositions = { 3, 6, 17, 20, 31, 34, 50, 53, 69, 76, 81, 83, 89, 99, 101, 103 };

        /// <summary>
        /// Every "ISA" that follows no letter or digit and is followed by a punctuation character
        /// starts a header. A well-formed one is read by its fixed layout; any other is read up to
        /// the end of its line or segment.
        /// </summary>
        public static List<NonParsableISAWithDefaults> FindISASegments(string path)
        {
            string text = File.ReadAllText(path);
            var result = new List<NonParsableISAWithDefaults>();

            for (int start = text.IndexOf("ISA", StringComparison.Ordinal); start >= 0; start = text.IndexOf("ISA", start + 3, StringComparison.Ordinal))
            {
                if (start + 3 >= text.Length || char.IsLetterOrDigit(text[start + 3]) || char.IsWhiteSpace(text[start + 3])
                    || start > 0 && char.IsLetterOrDigit(text[start - 1]))
                    continue;

                char separator = text[start + 3];
                string[] fields;
                if (IsWellFormed(text, start, separator))
                {
                    fields = text.Substring(start, 103).Split(separator);
                }
                else
                {
                    int end = text.IndexOfAny(new[] { '~', '\r', '\n' }, start);
                    fields = text.Substring(start, (end < 0 ? text.Length : end) - start).Split(separator);
                }

                var isa = new NonParsableISAWithDefaults();
                isa.SenderIDQualifier = Field(fields, 5, isa.SenderIDQualifier);
                isa.SenderID = Field(fields, 6, isa.SenderID);
                isa.ReceiverIDQualifier = Field(fields, 7, isa.ReceiverIDQualifier);
                isa.ReceiverID = Field(fields, 8, isa.ReceiverID);
                isa.InterchangeDate = Field(fields, 9, isa.InterchangeDate);
                isa.InterchangeTime = Field(fields, 10, isa.InterchangeTime);
                isa.InterchangeControlNumber = Field(fields, 13, isa.InterchangeControlNumber);
                isa.UsageIndicator = Field(fields, 15, isa.UsageIndicator);
                result.Add(isa);
            }

            return result;
        }

        private static bool IsWellFormed(string text, int start, char separator)
        {
            if (start + 106 > text.Length)
                return false;
            foreach (int position in SeparatorPositions)
            {
                if (text[start + position] != separator)
                    return false;
            }
            return true;
        }

        private static string Field(string[] fields, int index, string defaultValue)
        {
            string value = index < fields.Length ? fields[index].Trim() : string.Empty;
            return value.Length > 0 ? value : defaultValue;
        }
    }
}
