// Stand-in for the X12 parser library (AuroraParser namespace): the validator's errors, with their X12 acknowledgment codes and positions.
using System;

namespace AuroraParser
{
    /// <summary>
    /// What an acknowledgment needs of an error: where it is and its code.
    /// AckSegment says where the code belongs: "TA1" (interchange note code), "AK9" (AK905 group error code),
    /// "IK5" (IK503 transaction set error code), "IK3" (IK304 segment error code) or "IK4" (IK403 element error code).
    /// </summary>
    public interface IPositionalEDIError
    {
        Segment Segment { get; }
        /// <summary>1-based element position; 0 for a segment or envelope error.</summary>
        int FieldIndex { get; }
        /// <summary>1-based component position within a composite; 0 where none.</summary>
        int SubFieldIndex { get; }
        string Code { get; }
        string AckSegment { get; }
        /// <summary>The transaction set the error belongs to; null for group and interchange errors.</summary>
        TransactionSet TransactionSet { get; }
        /// <summary>The functional group the error belongs to; null for interchange errors.</summary>
        FunctionalGroup FunctionalGroup { get; }
    }

    /// <summary>
    /// An error found by the validator; ToString gives its message with its code, such as "IK4-7: ...".
    /// </summary>
    public class EdiError
    {
        public string AckSegment { get; }
        public string Code { get; }
        public string Message { get; }
        public FunctionalGroup FunctionalGroup { get; }
        public TransactionSet TransactionSet { get; }

        public EdiError(string ackSegment, string code, string message, FunctionalGroup group = null, TransactionSet transactionSet = null)
        {
            AckSegment = ackSegment;
            Code = code;
            Message = message;
            FunctionalGroup = group ?? transactionSet?.FunctionalGroup;
            TransactionSet = transactionSet;
        }

        public override string ToString() => $"{AckSegment}-{Code}: {Message}";
    }

    /// <summary>
    /// An error of a whole segment; HighlightRegion holds the start and end offsets of the segment's line in the text.
    /// </summary>
    public class EdiSegmentError : EdiError, IPositionalEDIError
    {
        public Segment Segment { get; }
        public SegmentStandard SegmentStandard => Segment?.Standard;
        public int FieldIndex { get; }
        public int SubFieldIndex { get; }
        public Tuple<int, int> HighlightRegion { get; }

        public EdiSegmentError(Segment segment, string ackSegment, string code, string message, FunctionalGroup group = null, TransactionSet transactionSet = null)
            : this(segment, 0, 0, ' ', ackSegment, code, message, group, transactionSet)
        {
        }

        protected EdiSegmentError(Segment segment, int fieldIndex, int subFieldIndex, char compositeSeparator, string ackSegment, string code, string message, FunctionalGroup group, TransactionSet transactionSet)
            : base(ackSegment, code, message, group, transactionSet)
        {
            Segment = segment;
            FieldIndex = fieldIndex;
            SubFieldIndex = subFieldIndex;
            HighlightRegion = Region(segment, fieldIndex, subFieldIndex, compositeSeparator);
        }

        /// <summary>
        /// The offsets of the segment, element or component on the segment's line; an empty element gives the whole segment.
        /// </summary>
        private static Tuple<int, int> Region(Segment segment, int fieldIndex, int subFieldIndex, char compositeSeparator)
        {
            if (segment == null)
                return Tuple.Create(-1, -1);
            int start = segment.Offset;
            int end = start + segment.ToString("*").Length;
            if (fieldIndex <= 0 || fieldIndex >= segment.Elements.Count || segment[fieldIndex].Length == 0)
                return Tuple.Create(start, end);
            for (int i = 0; i < fieldIndex; i++)
                start += segment.Elements[i].Length + 1;
            string element = segment[fieldIndex];
            if (subFieldIndex > 0)
            {
                string[] components = element.Split(compositeSeparator);
                if (subFieldIndex <= components.Length && components[subFieldIndex - 1].Length > 0)
                {
                    for (int i = 0; i < subFieldIndex - 1; i++)
                        start += components[i].Length + 1;
                    return Tuple.Create(start, start + components[subFieldIndex - 1].Length);
                }
            }
            return Tuple.Create(start, start + element.Length);
        }
    }

    /// <summary>
    /// An error of one element (FieldIndex, 1-based) of a segment.
    /// </summary>
    public class EdiFieldError : EdiSegmentError
    {
        public EdiFieldError(Segment segment, int fieldIndex, string ackSegment, string code, string message, FunctionalGroup group = null, TransactionSet transactionSet = null)
            : base(segment, fieldIndex, 0, ' ', ackSegment, code, message, group, transactionSet)
        {
        }

        protected EdiFieldError(Segment segment, int fieldIndex, int subFieldIndex, char compositeSeparator, string ackSegment, string code, string message, FunctionalGroup group, TransactionSet transactionSet)
            : base(segment, fieldIndex, subFieldIndex, compositeSeparator, ackSegment, code, message, group, transactionSet)
        {
        }
    }

    /// <summary>
    /// An error of one component (SubFieldIndex, 1-based) of a composite element.
    /// </summary>
    public class EdiSubFieldError : EdiFieldError
    {
        public EdiSubFieldError(Segment segment, int fieldIndex, int subFieldIndex, char compositeSeparator, string ackSegment, string code, string message, FunctionalGroup group = null, TransactionSet transactionSet = null)
            : base(segment, fieldIndex, subFieldIndex, compositeSeparator, ackSegment, code, message, group, transactionSet)
        {
        }
    }
}
