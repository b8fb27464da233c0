// Stand-in for the AvalonEdit WPF text editor (ICSharpCode.AvalonEdit.Document): the text, its lines and offsets, and undo of its changes.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        string _text = "";
        List<DocumentLine> _lines;
        readonly Stack<DocumentChangeEventArgs> _undo = new Stack<DocumentChangeEventArgs>();
        readonly Stack<DocumentChangeEventArgs> _redo = new Stack<DocumentChangeEventArgs>();

        public TextDocument()
        {
            _lines = SplitLines(_text);
        }

        internal event EventHandler<DocumentChangeEventArgs> Changed;

        public string Text => _text;
        public int TextLength => _text.Length;
        public int LineCount => _lines.Count;

        internal bool CanUndo => _undo.Count > 0;
        internal bool CanRedo => _redo.Count > 0;

        public void Replace(int offset, int length, string text)
        {
            _undo.Push(Change(offset, length, text));
            _redo.Clear();
        }

        public void Remove(int offset, int length)
        {
            Replace(offset, length, "");
        }

        /// <summary>
        /// Lines and columns count from 1.
        /// </summary>
        public DocumentLine GetLineByNumber(int number)
        {
            return _lines[number - 1];
        }

        public TextLocation GetLocation(int offset)
        {
            // An offset below 0 finds no line and throws NullReferenceException here, and one past
            // the text's end gives a column beyond the last line's end; AvalonEdit's TextDocument
            // throws ArgumentOutOfRangeException for both.
            DocumentLine line = _lines.FindLast(l => l.Offset <= offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        /// <summary>
        /// A column outside the line is taken as its start or its end.
        /// </summary>
        public int GetOffset(int line, int column)
        {
            DocumentLine documentLine = GetLineByNumber(line);
            return documentLine.Offset + Math.Max(0, Math.Min(column - 1, documentLine.Length));
        }

        internal void ClearUndo()
        {
            _undo.Clear();
            _redo.Clear();
        }

        internal void Undo()
        {
            if (CanUndo)
            {
                DocumentChangeEventArgs change = _undo.Pop();
                _redo.Push(Change(change.Offset, change.InsertedText.Length, change.RemovedText));
            }
        }

        internal void Redo()
        {
            if (CanRedo)
            {
                DocumentChangeEventArgs change = _redo.Pop();
                _undo.Push(Change(change.Offset, change.InsertedText.Length, change.RemovedText));
            }
        }

        DocumentChangeEventArgs Change(int offset, int length, string text)
        {
            var change = new DocumentChangeEventArgs(offset, _text.Substring(offset, length), text);
            _text = _text.Remove(offset, length).Insert(offset, text);
            // Each change builds new DocumentLine objects, so a line fetched earlier keeps its old
            // Offset and Length; in AvalonEdit a DocumentLine stays the same object and follows
            // later changes.
            _lines = SplitLines(_text);
            Changed?.Invoke(this, change);
            return change;
        }

        /// <summary>
        /// Lines end at "\r\n", "\n" or "\r"; the delimiter belongs to no line.
        /// </summary>
        static List<DocumentLine> SplitLines(string text)
        {
            var lines = new List<DocumentLine>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' || text[i] == '\n')
                {
                    lines.Add(new DocumentLine(lines.Count + 1, start, i - start));
                    if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    start = i + 1;
                }
            }
            lines.Add(new DocumentLine(lines.Count + 1, start, text.Length - start));
            return lines;
        }
    }

    public class DocumentLine
    {
        internal DocumentLine(int lineNumber, int offset, int length)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
        }

        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int EndOffset => Offset + Length;
    }

    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }

    class DocumentChangeEventArgs : EventArgs
    {
        internal DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText;
            InsertedText = insertedText;
        }

        public int Offset { get; }
        public string RemovedText { get; }
        public string InsertedText { get; }
        public int RemovalLength => RemovedText.Length;
        public int InsertionLength => InsertedText.Length;
    }
}
