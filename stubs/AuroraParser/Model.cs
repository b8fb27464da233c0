// Stand-in for the X12 parser library's data model (AuroraParser namespace): interchange, group, transaction set and segment.
using System.Collections.Generic;

namespace AuroraParser
{
    /// <summary>
    /// One segment as read; Elements[0] is the segment ID, so this[3] is the third data element.
    /// LineNumber (1-based) and Offset are those of the text with one segment a line.
    /// </summary>
    public partial class Segment
    {
        public List<string> Elements = new List<string>();
        public int LineNumber;
        public int Offset;
        public SegmentStandard Standard;

        public string ID => Elements.Count > 0 ? Elements[0] : string.Empty;

        public string this[int index] => index < Elements.Count ? Elements[index] : string.Empty;

        public string ToString(string elementSeparator) => string.Join(elementSeparator, Elements);

        public override string ToString() => ToString("*");
    }

    /// <summary>
    /// Where a segment stands: its ID and the loop it belongs to.
    /// </summary>
    public partial class SegmentStandard
    {
        public Loop ParentLoop;
    }

    public partial class Loop
    {
        public string ID;
    }

    /// <summary>
    /// The fields of an ISA header.
    /// </summary>
    public partial class ISA
    {
        public Segment Segment;
        public string SenderID => Segment[6];
        public string ReceiverID => Segment[8];
        public string InterchangeControlNumber => Segment[13];
    }

    /// <summary>
    /// The fields of a GS header.
    /// </summary>
    public partial class GS
    {
        public Segment Segment;
        public string FunctionalIdentifierCode => Segment[1];
        public string ApplicationSenderCode => Segment[2];
        public string ApplicationReceiverCode => Segment[3];
        public string GroupControlNumber => Segment[6];
        public string Version => Segment[8];
    }

    public partial class Interchange
    {
        public ISA ISA;
        public Segment IEA;
        public List<FunctionalGroup> FunctionalGroups = new List<FunctionalGroup>();
        /// <summary>The source file's name without extension.</summary>
        public string FileName;
        public char ElementSeparator;
        public char CompositeSeparator;
        public char SegmentTerminator;
    }

    public partial class FunctionalGroup
    {
        public GS GS;
        public Segment GE;
        public List<TransactionSet> TransactionSets = new List<TransactionSet>();
        public Interchange Interchange;

        /// <summary>The transaction set ID of the group's sets, such as "837".</summary>
        public string TransactionType => TransactionSets.Count > 0 ? TransactionSets[0].ID : string.Empty;

        /// <summary>GS08, such as "005010X222A1".</summary>
        public string X12VersionString => GS.Version;
    }

    public partial class TransactionSet
    {
        /// <summary>Every segment from ST to SE, both included.</summary>
        public List<Segment> Segments = new List<Segment>();
        public FunctionalGroup FunctionalGroup;

        public Segment ST => Segments.Count > 0 ? Segments[0] : null;
        public Segment SE => Segments.Count > 1 && Segments[Segments.Count - 1].ID == "SE" ? Segments[Segments.Count - 1] : null;
        public string ID => ST?[1];
        public string ControlNumber => ST?[2];
        /// <summary>ST03, the implementation convention reference.</summary>
        public string ImplementationReference => ST?[3];
    }
}
