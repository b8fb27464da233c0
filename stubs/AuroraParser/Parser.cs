// Stand-in for the X12 parser library (HIPAAsuite.Data and AuroraParser namespaces): the handler that collects a parse and the parser that reads an X12 file.
using AuroraParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace HIPAAsuite.Data
{
    public delegate void SegmentParsedEventHandler(string[] elements, int lineNumber, int segmentOffset, SegmentStandard segmentStandard);

    /// <summary>
    /// Collects what a parser read: the interchanges, the file name and the element separator, with an event per segment
    /// and progress in percent.
    /// </summary>
    public class CommonEDIHandler
    {
        public List<Interchange> Interchanges = new List<Interchange>();
        /// <summary>The parsed file's name without extension.</summary>
        public string FileName;
        /// <summary>The element separator of the interchange being read.</summary>
        public char ES;

        public event SegmentParsedEventHandler SegmentParsedEvent;
        public event Action<double> ReportProgressEvent;

        internal void OnSegmentParsed(Segment segment) => SegmentParsedEvent?.Invoke(segment.Elements.ToArray(), segment.LineNumber, segment.Offset, segment.Standard);

        internal void OnReportProgress(double percent) => ReportProgressEvent?.Invoke(percent);
    }
}

namespace AuroraParser
{
    using HIPAAsuite.Data;

    /// <summary>
    /// Reads an X12 file into its handler: delimiters from each ISA header, then the interchange's segments up to IEA.
    /// Line numbers and offsets are those of the text with one segment a line and Environment.NewLine between lines.
    /// </summary>
    public class LazyParserLite : IDisposable
    {
        // Positions of the 16 element separators in the fixed 106-character ISA layout.
        private static readonly int[] IsaSeparatorPositions = { 3, 6, 17, 20, 31, 34, 50, 53, 69, 76, 81, 83, 89, 99, 101, 103 };
        private const int IsaLength = 106;

        private readonly int _bufferSize;

        public CommonEDIHandler Handler { get; }

        public LazyParserLite(CommonEDIHandler handler, int bufferSize)
        {
            Handler = handler;
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// False when the file has no well-formed ISA header, so nothing could be read.
        /// </summary>
        public Task<bool> Parse(string path)
        {
            Handler.FileName = Path.GetFileNameWithoutExtension(path);
            return Task.Run(() => ParseText(ReadAll(path)));
        }

        /// <summary>
        /// The file is closed once read, so callers may move or delete it without disposing the parser.
        /// </summary>
        private string ReadAll(string path)
        {
            using (var reader = new StreamReader(path, System.Text.Encoding.UTF8, true, Math.Max(_bufferSize, 128)))
                return reader.ReadToEnd();
        }

        private bool ParseText(string text)
        {
            int pos = SkipBlanks(text, 0);
            int lineNumber = 0;
            int offset = 0;
            int lastPercent = -1;
            while (IsWellFormedIsa(text, pos))
            {
                var interchange = new Interchange
                {
                    FileName = Handler.FileName,
                    ElementSeparator = text[pos + 3],
                    CompositeSeparator = text[pos + 104],
                    SegmentTerminator = text[pos + 105]
                };
                Handler.ES = interchange.ElementSeparator;
                Handler.Interchanges.Add(interchange);
                var reader = new InterchangeReader(interchange);

                string raw = text.Substring(pos, IsaLength - 1);
                pos += IsaLength;
                while (true)
                {
                    var segment = new Segment { Elements = raw.Split(interchange.ElementSeparator).ToList(), LineNumber = ++lineNumber, Offset = offset };
                    offset += raw.Length + Environment.NewLine.Length;
                    reader.Add(segment);
                    Handler.OnSegmentParsed(segment);
                    int percent = (int)(pos * 100L / Math.Max(text.Length, 1));
                    if (percent != lastPercent)
                        Handler.OnReportProgress(lastPercent = Math.Min(percent, 100));

                    if (segment.ID == "IEA" || (raw = NextSegment(text, ref pos, interchange.SegmentTerminator)) == null)
                        break;
                }
                pos = SkipBlanks(text, pos);
            }
            if (lastPercent != 100)
                Handler.OnReportProgress(100);
            return Handler.Interchanges.Count > 0;
        }

        /// <summary>
        /// The next non-empty segment's text, or null at the end of the text or at the next ISA header.
        /// </summary>
        private static string NextSegment(string text, ref int pos, char terminator)
        {
            while (true)
            {
                pos = SkipBlanks(text, pos);
                if (pos >= text.Length || IsWellFormedIsa(text, pos))
                    return null;
                int end = text.IndexOf(terminator, pos);
                if (end < 0)
                    end = text.Length;
                // CR/LF around terminators are not part of a segment.
                string raw = text.Substring(pos, end - pos).Trim('\r', '\n');
                pos = end + 1;
                if (raw.Length > 0)
                    return raw;
            }
        }

        private static int SkipBlanks(string text, int pos)
        {
            while (pos < text.Length && (char.IsWhiteSpace(text[pos]) || text[pos] == '\uFEFF'))
                pos++;
            return pos;
        }

        /// <summary>
        /// "ISA" with its 16 element separators at their fixed places and a segment terminator at index 105.
        /// </summary>
        private static bool IsWellFormedIsa(string text, int pos)
        {
            if (pos + IsaLength > text.Length || string.CompareOrdinal(text, pos, "ISA", 0, 3) != 0)
                return false;
            char separator = text[pos + 3];
            if (char.IsLetterOrDigit(separator) || char.IsWhiteSpace(separator))
                return false;
            for (int i = 0; i < IsaLength - 1; i++)
            {
                if ((text[pos + i] == separator) != (Array.IndexOf(IsaSeparatorPositions, i) >= 0))
                    return false;
            }
            char terminator = text[pos + 105];
            return !char.IsLetterOrDigit(terminator) && terminator != ' ' && terminator != separator;
        }

        /// <summary>
        /// Nothing stays open after Parse; the handler keeps what was read.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Places the segments of one interchange into groups and transaction sets, and gives each a SegmentStandard whose
        /// ParentLoop is the 2000-level loop it is in.
        /// </summary>
        private class InterchangeReader
        {
            private readonly Interchange _interchange;
            private FunctionalGroup _group;
            private TransactionSet _set;
            private Loop _loop;
            private string _loopStarter;
            private readonly Dictionary<string, int> _hlDepths = new Dictionary<string, int>();

            public InterchangeReader(Interchange interchange)
            {
                _interchange = interchange;
            }

            public void Add(Segment segment)
            {
                segment.Standard = new SegmentStandard();
                switch (segment.ID)
                {
                    case "ISA":
                        _interchange.ISA = new ISA { Segment = segment };
                        return;
                    case "IEA":
                        _interchange.IEA = segment;
                        return;
                    case "GS":
                        _group = new FunctionalGroup { GS = new GS { Segment = segment }, Interchange = _interchange };
                        _interchange.FunctionalGroups.Add(_group);
                        _set = null;
                        return;
                    case "GE":
                        if (_group != null)
                            _group.GE = segment;
                        _group = null;
                        _set = null;
                        return;
                    case "ST":
                        _set = _group == null ? null : new TransactionSet { FunctionalGroup = _group };
                        _group?.TransactionSets.Add(_set);
                        _loop = null;
                        _loopStarter = null;
                        _hlDepths.Clear();
                        break;
                    case "SE":
                        _set?.Segments.Add(segment);
                        _set = null;
                        return;
                    default:
                        StartLoop(segment);
                        break;
                }
                if (_set == null)
                    return;
                segment.Standard.ParentLoop = _loop;
                _set.Segments.Add(segment);
            }

            /// <summary>
            /// HL gives 2000A, 2000B... by its depth in the HL hierarchy; INS and LX give 2000 (LX only where it starts
            /// the set's loops, as in an 835); ENT gives 2000B for an individual (ENT02 2J) and 2000A otherwise.
            /// </summary>
            private void StartLoop(Segment segment)
            {
                string id = segment.ID;
                if (id == "HL")
                {
                    int depth = _hlDepths.TryGetValue(segment[2], out int parentDepth) ? parentDepth + 1 : 0;
                    _hlDepths[segment[1]] = depth;
                    _loop = new Loop { ID = "2000" + (char)('A' + Math.Min(depth, 25)) };
                }
                else if (id == "INS" || id == "LX" && (_loopStarter == null || _loopStarter == "LX"))
                    _loop = new Loop { ID = "2000" };
                else if (id == "ENT")
                    _loop = new Loop { ID = segment[2] == "2J" ? "2000B" : "2000A" };
                else
                    return;
                _loopStarter = _loopStarter ?? id;
            }
        }
    }
}
