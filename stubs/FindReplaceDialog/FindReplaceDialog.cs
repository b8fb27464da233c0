// Stand-in for the find and replace dialog library (CP.Window.Forms): a WinForms dialog that raises FindNext, Replace and ReplaceAll for its owner to search with.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CP.Window.Forms
{
    public enum FindReplaceDialogType
    {
        Find,
        Replace
    }

    public enum FindDirection
    {
        Up,
        Down
    }

    /// <summary>
    /// The dialog does no searching itself: its buttons raise the events, and the owner reads
    /// FindWhat, ReplaceWith and the options. Closing hides it, so one dialog can be shown again.
    /// </summary>
    public class FindReplaceDialog : Form
    {
        readonly TextBox _findWhat = new TextBox();
        readonly TextBox _replaceWith = new TextBox();
        readonly Label _replaceLabel = new Label { Text = "Replace with:" };
        readonly CheckBox _matchCase = new CheckBox { Text = "Match case" };
        readonly CheckBox _matchWholeWord = new CheckBox { Text = "Match whole word" };
        readonly GroupBox _upDown = new GroupBox { Text = "Direction" };
        readonly RadioButton _up = new RadioButton { Text = "Up" };
        readonly RadioButton _down = new RadioButton { Text = "Down", Checked = true };
        readonly Button _findNext = new Button { Text = "Find Next" };
        readonly Button _replace = new Button { Text = "Replace" };
        readonly Button _replaceAll = new Button { Text = "Replace All" };
        readonly Button _cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        FindReplaceDialogType _type;

        public event EventHandler FindNext;
        public event EventHandler Replace;
        public event EventHandler ReplaceAll;

        public FindReplaceDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 150);
            AcceptButton = _findNext;
            CancelButton = _cancel;

            Label findLabel = new Label { Text = "Find what:" };
            findLabel.SetBounds(10, 13, 80, 20);
            _findWhat.SetBounds(95, 10, 200, 20);
            _replaceLabel.SetBounds(10, 41, 80, 20);
            _replaceWith.SetBounds(95, 38, 200, 20);
            _matchCase.SetBounds(10, 70, 130, 20);
            _matchWholeWord.SetBounds(10, 95, 130, 20);
            _upDown.SetBounds(150, 66, 145, 50);
            _up.SetBounds(10, 20, 55, 20);
            _down.SetBounds(75, 20, 60, 20);
            _upDown.Controls.AddRange(new Control[] { _up, _down });
            _findNext.SetBounds(310, 8, 80, 25);
            _replace.SetBounds(310, 38, 80, 25);
            _replaceAll.SetBounds(310, 68, 80, 25);
            _cancel.SetBounds(310, 98, 80, 25);
            Controls.AddRange(new Control[] { findLabel, _findWhat, _replaceLabel, _replaceWith, _matchCase, _matchWholeWord, _upDown, _findNext, _replace, _replaceAll, _cancel });

            _findNext.Click += (s, e) => FindNext?.Invoke(this, EventArgs.Empty);
            _replace.Click += (s, e) => Replace?.Invoke(this, EventArgs.Empty);
            _replaceAll.Click += (s, e) => ReplaceAll?.Invoke(this, EventArgs.Empty);
            Type = FindReplaceDialogType.Find;
        }

        /// <summary>
        /// Find hides the replace text and buttons.
        /// </summary>
        public FindReplaceDialogType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                bool replace = value == FindReplaceDialogType.Replace;
                Text = replace ? "Replace" : "Find";
                _replaceLabel.Visible = replace;
                _replaceWith.Visible = replace;
                _replace.Visible = replace;
                _replaceAll.Visible = replace;
            }
        }

        public FindDirection Direction
        {
            get { return _up.Checked ? FindDirection.Up : FindDirection.Down; }
            set
            {
                _up.Checked = value == FindDirection.Up;
                _down.Checked = value == FindDirection.Down;
            }
        }

        public string FindWhat
        {
            get { return _findWhat.Text; }
            set { _findWhat.Text = value; }
        }

        public string ReplaceWith
        {
            get { return _replaceWith.Text; }
            set { _replaceWith.Text = value; }
        }

        public bool MatchCase
        {
            get { return _matchCase.Checked; }
            set { _matchCase.Checked = value; }
        }

        public bool MatchWholeWord
        {
            get { return _matchWholeWord.Checked; }
            set { _matchWholeWord.Checked = value; }
        }

        // The option flags are set only: a control's Visible reads false until the dialog shows.
        public bool DisableMatchCase
        {
            set { _matchCase.Enabled = !value; }
        }

        public bool DisableWholeWord
        {
            set { _matchWholeWord.Enabled = !value; }
        }

        public bool DisableUpDown
        {
            set { _upDown.Enabled = !value; }
        }

        public bool HideMatchCase
        {
            set { _matchCase.Visible = !value; }
        }

        public bool HideWholeWord
        {
            set { _matchWholeWord.Visible = !value; }
        }

        public bool HideUpDown
        {
            set { _upDown.Visible = !value; }
        }

        /// <summary>
        /// Shows the caption's help button, which raises HelpRequested.
        /// </summary>
        public bool ShowHelp
        {
            get { return HelpButton; }
            set { HelpButton = value; }
        }
    }
}
