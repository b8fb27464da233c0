/*
 * Holds one warning as public fields: element and sub-element positions, the offending segment and
 * element text, a description, and a highlight start and end, all set by the constructor.
 */
namespace EdiComplianceEditor.Classes
{
	public class SimpleEdiWarning
	{
		public int SubElementPosition;
		public int ElementPosition;

		public int HighlightStart;
		public int HighlightEnd;

		public string BadSegmentValue;
		public string BadElementValue;

		public string Description;

		/// <summary>
		/// Takes ElementPosition before SubElementPosition, the reverse of the field order.
		/// </summary>
		public SimpleEdiWarning(int ElementPosition, int SubElementPosition, string BadSegmentValue, string BadElementValue, string Description, int HighlightStart, int HighlightEnd)
		{
			this.ElementPosition = ElementPosition;
			this.SubElementPosition = SubElementPosition;
			this.BadSegmentValue = BadSegmentValue;
			this.BadElementValue = BadElementValue;
			this.Description = Description;
			this.HighlightStart = HighlightStart;
			this.HighlightEnd = HighlightEnd;
		}
	}
}
