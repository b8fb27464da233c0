using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace HipaaCustomControls.ScreenCapture
{
    /// <summary>
    /// Shows a capture of the screen taken as the form is built. The mouse draws strokes on it
    /// with the chosen tool, and Save writes the capture with the strokes to a PNG file.
    /// </summary>
    public partial class FrmScreenCapture : Form
    {
        private readonly Action<Control> _showHelp;
        private readonly Bitmap _capture;
        private readonly List<Stroke> _strokes = new List<Stroke>();
        /// <summary>
        /// The stroke the held mouse button is drawing; null while no button is down.
        /// </summary>
        private Stroke _currentStroke;
        private Stroke.DrawingMode _drawingMode = Stroke.DrawingMode.RedArrow;

        public FrmScreenCapture(Action<Control> showHelp)
        {
            InitializeComponent();
            _showHelp = showHelp;
            Size = new Size(Settings.main_window_width, Settings.main_window_height);
            btnRedArrow.Tag = Stroke.DrawingMode.RedArrow;
            btnRedMarker.Tag = Stroke.DrawingMode.RedMarker;
            btnYellowHighlighter.Tag = Stroke.DrawingMode.YellowHighlighter;

            // Taken before the form shows, so the capture holds the screen without this window.
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            _capture = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(_capture))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            picCapture.Image = _capture;
        }

        private void btnDrawingMode_Click(object sender, EventArgs e)
        {
            _drawingMode = (Stroke.DrawingMode)((ToolStripButton)sender).Tag;
            btnRedArrow.Checked = _drawingMode == Stroke.DrawingMode.RedArrow;
            btnRedMarker.Checked = _drawingMode == Stroke.DrawingMode.RedMarker;
            btnYellowHighlighter.Checked = _drawingMode == Stroke.DrawingMode.YellowHighlighter;
        }

        private void picCapture_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            _currentStroke = new Stroke { drawingMode = _drawingMode };
            _currentStroke.points.Add(e.Location);
            _strokes.Add(_currentStroke);
        }

        private void picCapture_MouseMove(object sender, MouseEventArgs e)
        {
            if (_currentStroke == null)
                return;
            _currentStroke.points.Add(e.Location);
            picCapture.Invalidate();
        }

        private void picCapture_MouseUp(object sender, MouseEventArgs e)
        {
            _currentStroke = null;
        }

        private void picCapture_Paint(object sender, PaintEventArgs e)
        {
            DrawStrokes(e.Graphics);
        }

        /// <summary>
        /// An arrow runs from a stroke's first point to its last; marker and highlighter follow
        /// every point. The highlighter is half transparent, so the capture shows through.
        /// </summary>
        private void DrawStrokes(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (Stroke stroke in _strokes)
            {
                if (stroke.points.Count < 2)
                    continue;
                switch (stroke.drawingMode)
                {
                    case Stroke.DrawingMode.RedArrow:
                        using (Pen pen = new Pen(Color.Red, 4) { CustomEndCap = new AdjustableArrowCap(4, 4) })
                            g.DrawLine(pen, stroke.points[0], stroke.points[stroke.points.Count - 1]);
                        break;
                    case Stroke.DrawingMode.RedMarker:
                        using (Pen pen = new Pen(Color.Red, 3) { LineJoin = LineJoin.Round })
                            g.DrawLines(pen, stroke.points.ToArray());
                        break;
                    case Stroke.DrawingMode.YellowHighlighter:
                        using (Pen pen = new Pen(Color.FromArgb(128, Color.Yellow), 16) { LineJoin = LineJoin.Round })
                            g.DrawLines(pen, stroke.points.ToArray());
                        break;
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG image (*.png)|*.png", FileName = "ScreenCapture.png" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // The strokes are drawn on a copy, so the capture on screen stays as it was.
                using (Bitmap picture = new Bitmap(_capture))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                    {
                        DrawStrokes(g);
                    }
                    picture.Save(dialog.FileName, ImageFormat.Png);
                }
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            _showHelp(this);
        }
    }
}
