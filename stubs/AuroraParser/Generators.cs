// Stand-in for the X12 parser library (AuroraParser.EDIGenerator namespaces): writes 999 and TA1 acknowledgements.
using AuroraParser;
using HIPAAsuite.AuroraParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AuroraParser.EDIGenerator.TA1Line.Assembly
{
    public class InterchangeNote
    {
        /// <summary>
        /// TA105 note codes; each value is its three-digit code.
        /// </summary>
        public enum InterchangeNoteCodeEnum
        {
            I15_InterchangeControlNumberMismatchDetected = 1
        }
    }

    /// <summary>
    /// A TA1 interchange answering one received interchange: ISA with sender and receiver swapped,
    /// TA1 and IEA.
    /// </summary>
    public class TA1Generator
    {
        private readonly string _text;

        /// <summary>
        /// TA104 is A when errors hold no interchange error (AckSegment "TA1"); otherwise R with the
        /// first one's note code, or defaultRejectionCode when it has none.
        /// </summary>
        public TA1Generator(Interchange interchange, List<IPositionalEDIError> errors, bool noCRLF, string defaultRejectionCode)
        {
            var error = errors?.FirstOrDefault(e => e.AckSegment == "TA1");
            var isa = interchange.ISA.Segment.Elements;
            var writer = new AckWriter(interchange.ElementSeparator, interchange.SegmentTerminator, noCRLF);
            writer.Add("ISA", isa[1], isa[2], isa[3], isa[4], isa[7], isa[8], isa[5], isa[6], DateTime.Now.ToString("yyMMdd"), DateTime.Now.ToString("HHmm"), isa[11], isa[12], isa[13], "0", isa[15], isa[16]);
            writer.Add("TA1", isa[13], isa[9], isa[10], error == null ? "A" : "R", error == null ? "000" : string.IsNullOrEmpty(error.Code) ? defaultRejectionCode : error.Code);
            writer.Add("IEA", "0", isa[13]);
            _text = writer.ToString();
        }

        /// <summary>
        /// Rejects (TA104 R) an interchange whose header could not be parsed, with the given note
        /// code and standard delimiters.
        /// </summary>
        public TA1Generator(NonParsableISAWithDefaults isa, bool noCRLF, InterchangeNote.InterchangeNoteCodeEnum noteCode)
        {
            var writer = new AckWriter('*', '~', noCRLF);
            writer.Add("ISA", "00", "".PadRight(10), "00", "".PadRight(10), isa.ReceiverIDQualifier, isa.ReceiverID.PadRight(15), isa.SenderIDQualifier, isa.SenderID.PadRight(15), DateTime.Now.ToString("yyMMdd"), DateTime.Now.ToString("HHmm"), "^", "00501", isa.InterchangeControlNumber, "0", isa.UsageIndicator, ":");
            writer.Add("TA1", isa.InterchangeControlNumber, isa.InterchangeDate, isa.InterchangeTime, "R", ((int)noteCode).ToString("000"));
            writer.Add("IEA", "0", isa.InterchangeControlNumber);
            _text = writer.ToString();
        }

        public override string ToString() => _text;
    }
}

namespace AuroraParser.EDIGenerator.Ack999Line.Assembly
{
    /// <summary>
    /// A 999 interchange answering one functional group: AK1, per transaction set AK2 with an
    /// IK3 (and its IK4s) for each segment in error and IK5, then AK9. Errors of other groups
    /// in the list are ignored; interchange errors belong to the TA1.
    /// </summary>
    public class Ack999Generator
    {
        private readonly string _text;

        /// <summary>
        /// impliedAcceptCode is set to the group's result: 0 accepted, 1 partially accepted, 2 rejected.
        /// </summary>
        public Ack999Generator(FunctionalGroup fg, List<IPositionalEDIError> errors, bool noCRLF, ref int impliedAcceptCode, bool allowPartialAcceptance, string partialAcceptanceCode999)
        {
            var interchange = fg.Interchange;
            var isa = interchange.ISA.Segment.Elements;
            var groupErrors = (errors ?? new List<IPositionalEDIError>()).Where(e => e.FunctionalGroup == fg).ToList();
            var writer = new AckWriter(interchange.ElementSeparator, interchange.SegmentTerminator, noCRLF);
            writer.Add("ISA", isa[1], isa[2], isa[3], isa[4], isa[7], isa[8], isa[5], isa[6], DateTime.Now.ToString("yyMMdd"), DateTime.Now.ToString("HHmm"), isa[11], isa[12], isa[13], "0", isa[15], isa[16]);
            writer.Add("GS", "FA", fg.GS.ApplicationReceiverCode, fg.GS.ApplicationSenderCode, DateTime.Now.ToString("yyyyMMdd"), DateTime.Now.ToString("HHmm"), fg.GS.GroupControlNumber, "X", "005010X231A1");
            int start = writer.Count;
            writer.Add("ST", "999", "0001", "005010X231A1");
            writer.Add("AK1", fg.GS.FunctionalIdentifierCode, fg.GS.GroupControlNumber, fg.GS.Version);

            int accepted = 0;
            foreach (var ts in fg.TransactionSets)
            {
                var setErrors = groupErrors.Where(e => e.TransactionSet == ts).ToList();
                writer.Add("AK2", ts.ID, ts.ControlNumber, ts.ImplementationReference);
                foreach (var segmentErrors in setErrors.Where(e => e.AckSegment == "IK3" || e.AckSegment == "IK4").GroupBy(e => e.Segment))
                {
                    var segment = segmentErrors.Key;
                    var ik3 = segmentErrors.FirstOrDefault(e => e.AckSegment == "IK3");
                    writer.Add("IK3", segment.ID, (ts.Segments.IndexOf(segment) + 1).ToString(), segment.Standard?.ParentLoop?.ID, ik3?.Code ?? "8");
                    foreach (var e in segmentErrors.Where(e => e.AckSegment == "IK4"))
                    {
                        string value = segment[e.FieldIndex];
                        if (e.SubFieldIndex > 0)
                            value = value.Split(interchange.CompositeSeparator).ElementAtOrDefault(e.SubFieldIndex - 1) ?? string.Empty;
                        writer.Add("IK4", e.SubFieldIndex > 0 ? $"{e.FieldIndex}{interchange.CompositeSeparator}{e.SubFieldIndex}" : e.FieldIndex.ToString(), "", e.Code, value.Length > 99 ? value.Substring(0, 99) : value);
                    }
                }

                // IK5 codes: the set's envelope errors, and 5 when a segment is in error.
                var codes = setErrors.Where(e => e.AckSegment == "IK5").Select(e => e.Code).ToList();
                if (setErrors.Any(e => e.AckSegment != "IK5"))
                    codes.Add("5");
                if (codes.Count == 0)
                    accepted++;
                writer.Add(new[] { "IK5", codes.Count == 0 ? "A" : "R" }.Concat(codes.Distinct().Take(5)).ToArray());
            }

            // AK9 codes: the group's own errors (version, GE count and control number, GS06).
            var groupCodes = groupErrors.Where(e => e.AckSegment == "AK9").Select(e => e.Code).Distinct().Take(5).ToList();
            int received = fg.TransactionSets.Count;
            string result;
            if (groupCodes.Count == 0 && accepted == received)
            {
                result = "A";
                impliedAcceptCode = 0;
            }
            else if (groupCodes.Count == 0 && accepted > 0 && allowPartialAcceptance)
            {
                result = string.IsNullOrEmpty(partialAcceptanceCode999) ? "P" : partialAcceptanceCode999;
                impliedAcceptCode = 1;
            }
            else
            {
                result = "R";
                impliedAcceptCode = 2;
            }
            string included = int.TryParse(fg.GE?[1], out int ge01) ? ge01.ToString() : received.ToString();
            writer.Add(new[] { "AK9", result, included, received.ToString(), (result == "R" ? 0 : accepted).ToString() }.Concat(groupCodes).ToArray());
            writer.Add("SE", (writer.Count - start + 1).ToString(), "0001");
            writer.Add("GE", "1", fg.GS.GroupControlNumber);
            writer.Add("IEA", "1", isa[13]);
            _text = writer.ToString();
        }

        public override string ToString() => _text;
    }
}

namespace AuroraParser
{
    /// <summary>
    /// Collects acknowledgement segments, dropping trailing empty elements; each segment on its
    /// own line unless noCRLF.
    /// </summary>
    internal class AckWriter
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly string _elementSeparator;
        private readonly string _segmentEnd;

        public int Count { get; private set; }

        public AckWriter(char elementSeparator, char segmentTerminator, bool noCRLF)
        {
            _elementSeparator = elementSeparator.ToString();
            _segmentEnd = segmentTerminator + (noCRLF ? string.Empty : Environment.NewLine);
        }

        public void Add(params string[] elements)
        {
            int count = elements.Length;
            while (count > 1 && string.IsNullOrEmpty(elements[count - 1]))
                count--;
            _text.Append(string.Join(_elementSeparator, elements, 0, count)).Append(_segmentEnd);
            Count++;
        }

        public override string ToString() => _text.ToString();
    }
}
