/*
 * Paints a background color over a fixed character range of the editor's document as AvalonEdit
 * renders each line. The constructor takes the editor from the owning EdiTextBox, converts the
 * drawing color to a WPF color, and registers itself as the selection popup's colorizing
 * transformer.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using HipaaCustomControls.Objects;
using SysWindowsMedia = System.Windows.Media;

namespace HipaaCustomControls
{
    public class ColumnStartEndOffsetHighlighter : DocumentColorizingTransformer, IErrorColorizingTransformer
    {
        internal readonly ICSharpCode.AvalonEdit.TextEditor _editor;
        internal readonly EdiTextBox _parentControl;

        internal ColumnStartEndOffsetHighlighter(int StartOffset, int EndOffset, System.Drawing.Color color, HighlightedSelectionPopup SelectionPopup, EdiTextBox ediTextBox)
        {
            _editor = ediTextBox._textEditor;
            _parentControl = ediTextBox;
            this.StartOffset = StartOffset;
            this.EndOffset = EndOffset;
            // FromRgb takes only red, green and blue, so the alpha of the given color is dropped
            // and the highlight is opaque.
            this.color = SysWindowsMedia.Color.FromRgb(color.R, color.G, color.B);
            this.SelectionPopup = SelectionPopup;
            this.SelectionPopup.ColorizingTransformer = this;
        }

        public int StartOffset { get; }
        public int EndOffset { get; }
        SysWindowsMedia.Color color { get; }
        public HighlightedSelectionPopup SelectionPopup { get; }

        protected override void ColorizeLine(DocumentLine line)
        {
            // A reversed range or an empty line draws nothing.
            if (EndOffset < StartOffset || line.Length == 0)
            {
                return;
            }

            //if the start or end are in range, color them.
            if (!(line.Offset <= StartOffset || line.Offset <= EndOffset) || line.Offset + line.Length < StartOffset)
                return;

            // Lines ending before StartOffset or starting after EndOffset return above, and the
            // range is clipped to this line. Example: offsets 5 to 20 on a line spanning 10 to 16
            // color 10 to 16.
            base.ChangeLinePart((line.Offset > StartOffset ? line.Offset : StartOffset),
            (EndOffset > line.EndOffset ? line.EndOffset : EndOffset), element => element.TextRunProperties.SetBackgroundBrush(new SysWindowsMedia.SolidColorBrush(color)));
        }
    }
}
