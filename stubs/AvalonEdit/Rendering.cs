// Stand-in for the AvalonEdit WPF text editor (ICSharpCode.AvalonEdit.Rendering, .Editing, .Highlighting): the line transformers that colour text, and the highlighting lookup; nothing renders.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Rendering
{
    /// <summary>
    /// Changes the elements a line would be drawn with. The stand-in draws nothing, so nothing
    /// calls Transform.
    /// </summary>
    public interface IVisualLineTransformer
    {
        void Transform(DocumentLine line, IList<VisualLineElement> elements);
    }

    /// <summary>
    /// One character of a line as it would be drawn.
    /// </summary>
    public class VisualLineElement
    {
        public int Offset { get; set; }
        public VisualLineElementTextRunProperties TextRunProperties { get; } = new VisualLineElementTextRunProperties();
    }

    public class VisualLineElementTextRunProperties
    {
        public Brush BackgroundBrush { get; private set; }

        public void SetBackgroundBrush(Brush value)
        {
            BackgroundBrush = value;
        }
    }

    /// <summary>
    /// ColorizeLine is called for each line; ChangeLinePart applies an action to the line's
    /// elements between two document offsets (the end excluded).
    /// </summary>
    public abstract class DocumentColorizingTransformer : IVisualLineTransformer
    {
        IList<VisualLineElement> _elements;

        public void Transform(DocumentLine line, IList<VisualLineElement> elements)
        {
            _elements = elements;
            ColorizeLine(line);
        }

        protected abstract void ColorizeLine(DocumentLine line);

        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualLineElement> action)
        {
            foreach (VisualLineElement element in _elements)
                if (element.Offset >= startOffset && element.Offset < endOffset)
                    action(element);
        }
    }

    public class TextView
    {
        public IList<IVisualLineTransformer> LineTransformers { get; } = new List<IVisualLineTransformer>();
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea
    {
        public TextView TextView { get; } = new TextView();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
    }

    public class HighlightingManager
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();

        /// <summary>
        /// The stand-in holds no definitions, so every name is unknown and gives null.
        /// </summary>
        public IHighlightingDefinition GetDefinition(string name)
        {
            return null;
        }
    }
}
