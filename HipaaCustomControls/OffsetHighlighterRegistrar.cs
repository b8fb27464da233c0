using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HipaaCustomControls.Objects;

namespace HipaaCustomControls
{
    /// <summary>
    /// Keeps the highlighters of one EdiTextBox. Each registered range is coloured by a
    /// ColumnStartEndOffsetHighlighter among the editor's line transformers, and moving the mouse
    /// onto it shows the popup holding its message.
    /// </summary>
    public class OffsetHighlighterRegistrar
    {
        readonly EdiTextBox _ediTextBox;
        readonly List<ColumnStartEndOffsetHighlighter> _highlighters = new List<ColumnStartEndOffsetHighlighter>();
        IErrorColorizingTransformer _underMouse;

        public OffsetHighlighterRegistrar(EdiTextBox ediTextBox)
        {
            _ediTextBox = ediTextBox;
            _ediTextBox._textEditor.MouseMove += _textEditor_MouseMove;
        }

        /// <summary>
        /// Colours StartOffset..EndOffset (the end excluded) and keeps message for its popup.
        /// </summary>
        public void RegisterHighlighter(int StartOffset, int EndOffset, System.Drawing.Color color, string message)
        {
            var highlighter = new ColumnStartEndOffsetHighlighter(StartOffset, EndOffset, color, new HighlightedSelectionPopup(message), _ediTextBox);
            _highlighters.Add(highlighter);
            _ediTextBox._textEditor.TextArea.TextView.LineTransformers.Add(highlighter);
        }

        public void ClearHighlighters()
        {
            foreach (var highlighter in _highlighters)
                _ediTextBox._textEditor.TextArea.TextView.LineTransformers.Remove(highlighter);
            _highlighters.Clear();
            _underMouse = null;
        }

        private void _textEditor_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IErrorColorizingTransformer underMouse = null;
            var position = _ediTextBox._textEditor.GetPositionFromPoint(e.GetPosition(_ediTextBox._textEditor));
            if (position != null)
            {
                int offset = _ediTextBox._textEditor.Document.GetOffset(position.Value.Line, position.Value.Column);
                // The last registered range wins where ranges overlap.
                underMouse = _highlighters.LastOrDefault(h => h.StartOffset <= offset && offset < h.EndOffset);
            }
            // The popup opens once as the mouse enters a range, not on every move inside it.
            if (underMouse != null && underMouse != _underMouse)
                underMouse.SelectionPopup.ShowPopup(Cursor.Position);
            _underMouse = underMouse;
        }
    }
}
