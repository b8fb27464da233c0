/*
 * Shows an error message in a balloon tooltip near the mouse cursor, over the parent control of
 * the linked ColumnStartEndOffsetHighlighter. ShowPopup builds a new owner-drawn CustomToolTip. It
 * measures the longest line of the message in the parent control's font and places the tip above
 * the cursor by that line's height. ColorizingTransformer and ErrorMsg must be set before
 * ShowPopup is called, because the font, position and text all come from them.
 */
using System;
using System.Windows.Media.TextFormatting;
using ICSharpCode.AvalonEdit;
using System.Drawing;
using MoreLinq;
using System.Windows.Forms;
using System.Web;

namespace HipaaCustomControls.Objects {
    public class HighlightedSelectionPopup {
        public ColumnStartEndOffsetHighlighter ColorizingTransformer { get; set; }
        public string ErrorMsg { get; set; }

        public HighlightedSelectionPopup(string ErrorMsg) => this.ErrorMsg = ErrorMsg;


        public CustomToolTip toolTip { get; set; }
        
        public void ShowPopup(Point point) {
            // The tooltip of the previous call is released before a new one is made.
            toolTip?.Dispose();
            toolTip = new CustomToolTip {
                OwnerDraw = true,
                IsBalloon = true,
                ToolTipTitle = "Compliance Issue\n",
                ShowAlways = true,
                ToolTipIcon = ToolTipIcon.Error,
                UseAnimation = true,
                UseFading = true,

                Active = true,
                AutoPopDelay = 1,
                AutomaticDelay = 1,
                InitialDelay = 1,
                ReshowDelay = 1,

                StripAmpersands = false,
            };
 

            // With several lines, empty lines are dropped and the longest line is measured; First
            // picks one line when MaxBy returns ties.
            var longestLine = ErrorMsg.Contains(Environment.NewLine)
                ? ErrorMsg.Split(new[] { Environment.NewLine },
                    StringSplitOptions.RemoveEmptyEntries).MaxBy(l => l.Length).First()
                : ErrorMsg;

            var textSize = TextRenderer.MeasureText(longestLine, ColorizingTransformer._parentControl.Font);

            var destination = ColorizingTransformer._parentControl.PointToClient(
                new Point(Cursor.Position.X, Cursor.Position.Y));
            // The tip sits 15 pixels left of the cursor and the text height plus 55 above it: for
            // a 13-pixel text height at client y 200, the tip is drawn at y 132.
            toolTip.Show(ErrorMsg, ColorizingTransformer._parentControl, destination.X - 15, destination.Y - textSize.Height - 55);
        }

    }

    public class CustomToolTip : ToolTip {
        private const int TTS_BALLOON = 128;
        private const int TTS_CLOSE = 64;

        protected override CreateParams CreateParams {
            get {
                var cParams = base.CreateParams;
                // The base style is replaced, not extended, so only the balloon and close-button
                // flags remain.
                cParams.Style = TTS_BALLOON | TTS_CLOSE;
                return cParams;
            }
        }
    }
}
