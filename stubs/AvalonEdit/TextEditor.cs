// Stand-in for the AvalonEdit WPF text editor (ICSharpCode.AvalonEdit): the editor control's text, selection, caret, undo and clipboard calls; nothing renders.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A WPF control holding a TextDocument. Nothing is drawn; positions on screen come from a
    /// fixed grid, one line of text a row FontSize high, one character a cell half as wide.
    /// </summary>
    public class TextEditor : Control
    {
        int _selectionStart;
        int _selectionLength;
        int _caretOffset;

        public TextEditor()
        {
            Document = new TextDocument();
            Document.Changed += Document_Changed;
            TextArea = new TextArea();
        }

        public event EventHandler TextChanged;

        public TextDocument Document { get; }
        public TextArea TextArea { get; }
        public bool ShowLineNumbers { get; set; }
        public bool WordWrap { get; set; }
        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        /// <summary>
        /// Setting the text starts afresh: caret and selection at 0, nothing to undo.
        /// </summary>
        public string Text
        {
            get { return Document.Text; }
            set
            {
                Document.Replace(0, Document.TextLength, value);
                Document.ClearUndo();
                Select(0, 0);
            }
        }

        public int LineCount => Document.LineCount;
        public int SelectionStart => _selectionStart;
        public int SelectionLength => _selectionLength;

        /// <summary>
        /// Setting replaces the selection and leaves the new text selected.
        /// </summary>
        public string SelectedText
        {
            get { return Document.Text.Substring(_selectionStart, _selectionLength); }
            set
            {
                int start = _selectionStart;
                Document.Replace(start, _selectionLength, value);
                Select(start, value.Length);
            }
        }

        public int CaretOffset
        {
            get { return _caretOffset; }
            set { _caretOffset = Math.Max(0, Math.Min(value, Document.TextLength)); }
        }

        public bool CanUndo => Document.CanUndo;
        public bool CanRedo => Document.CanRedo;

        public void Select(int start, int length)
        {
            _selectionStart = start;
            _selectionLength = length;
            CaretOffset = start + length;
        }

        public void SelectAll()
        {
            Select(0, Document.TextLength);
        }

        public void Load(string fileName)
        {
            Text = File.ReadAllText(fileName);
        }

        public void Save(string fileName)
        {
            File.WriteAllText(fileName, Text);
        }

        public void Undo()
        {
            Document.Undo();
        }

        public void Redo()
        {
            Document.Redo();
        }

        public void Copy()
        {
            if (_selectionLength > 0)
                Clipboard.SetText(SelectedText);
        }

        public void Cut()
        {
            if (_selectionLength > 0)
            {
                Clipboard.SetText(SelectedText);
                Document.Remove(_selectionStart, _selectionLength);
            }
        }

        /// <summary>
        /// Replaces the selection with the clipboard's text and puts the caret after it.
        /// </summary>
        public void Paste()
        {
            if (Clipboard.ContainsText())
            {
                SelectedText = Clipboard.GetText();
                Select(_selectionStart + _selectionLength, 0);
            }
        }

        // Nothing is drawn, so there is nothing to scroll.
        public void ScrollTo(int line, int column) { }
        public void ScrollToLine(int line) { }

        /// <summary>
        /// The line and column of the grid cell under the point, or null below the last line.
        /// </summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            int line = (int)(point.Y / FontSize) + 1;
            if (point.X < 0 || point.Y < 0 || line > Document.LineCount)
                return null;
            return new TextViewPosition(line, (int)(point.X / (FontSize / 2)) + 1);
        }

        /// <summary>
        /// Keeps selection and caret on the same text: a position after the changed part moves by
        /// the change in length, one inside it moves to its start.
        /// </summary>
        void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            Func<int, int> move = p => p <= e.Offset ? p : p >= e.Offset + e.RemovalLength ? p - e.RemovalLength + e.InsertionLength : e.Offset;
            int end = move(_selectionStart + _selectionLength);
            _selectionStart = move(_selectionStart);
            _selectionLength = end - _selectionStart;
            _caretOffset = move(_caretOffset);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }
}
