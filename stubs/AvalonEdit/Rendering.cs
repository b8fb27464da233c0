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
    /// Changes the elements a line would be drawn with; the stand-in draws nothing.
    /// </summary>
    public interface IVisualLineTransformer
    {
    }

    /// <summary>
    /// One character of a line as it would be drawn.
    /// </summary>
    public class VisualLineElement
    {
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
    /// ColorizeLine would be called for each line drawn; the stand-in draws no line, so
    /// ChangeLinePart has no element to change.
    /// </summary>
    public abstract class DocumentColorizingTransformer : IVisualLineTransformer
    {
        protected abstract void ColorizeLine(DocumentLine line);

        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualLineElement> action)
        {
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
