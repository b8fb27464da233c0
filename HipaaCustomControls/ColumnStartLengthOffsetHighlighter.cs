/*
 * Lets callers give a highlight as a start offset plus a length instead of an end offset.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using HipaaCustomControls.Objects;
using SysWindowsMedia = System.Windows.Media;

namespace HipaaCustomControls
{
    public class ColumnStartLengthOffsetHighlighter : ColumnStartEndOffsetHighlighter
    {

        /// <summary>
        /// Start 10 with length 5 becomes the range 10 to 15.
        /// </summary>
        internal ColumnStartLengthOffsetHighlighter(int StartOffset, int length, System.Drawing.Color color, HighlightedSelectionPopup SelectionPopup, EdiTextBox ediTextBox)
            : base(StartOffset, StartOffset + length, color, SelectionPopup, ediTextBox) { }
    }
}
