/*
 * Wraps an AvalonEdit TextEditor, hosted through a WinForms ElementHost, as a WinForms control
 * with line numbers, word wrap and named syntax highlighting. Keyboard shortcuts, a WPF context
 * menu and public methods all lead to one shared find and replace dialog, whose events drive
 * Search and the replace handlers against the editor's text and selection. Editor text changes are
 * passed on through the public TextChanged delegate. The context menu is built once in a fixed
 * order that _contextMenu_Opened reads by position, and HighlightRegistrar receives this control
 * once the editor is in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using CP.Window.Forms;
using HipaaCustomControls.Objects;

namespace HipaaCustomControls
{
    [ToolboxBitmap(typeof(TextBox))]
    public partial class EdiTextBox : UserControl
    {
        /// <summary>
        /// One dialog instance serves every find and replace entry point, so its search text,
        /// direction and case setting persist between uses.
        /// </summary>
        readonly FindReplaceDialog _findReplace;
        System.Windows.Controls.ContextMenu _contextMenu;
        /// <summary>
        /// Public so other classes, such as the column highlighters, can reach the editor directly.
        /// </summary>
        public readonly ICSharpCode.AvalonEdit.TextEditor _textEditor;
        /// <summary>
        /// A public delegate field rather than an event, so outside code can also replace or invoke
        /// it; InvokeTextChanged calls it with this control as sender.
        /// </summary>
        public System.EventHandler TextChanged;
        public OffsetHighlighterRegistrar HighlightRegistrar;

        public void InvokeTextChanged(EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The border is drawn by the panel that holds the editor host.
        /// </summary>
        public BorderStyle BorderStyle
        {
            get { return panel1.BorderStyle; }
            set { panel1.BorderStyle = value; }
        }

        /// <summary>
        /// Declared without override, so it hides Control.Text: code holding this control as a
        /// Control or UserControl gets the inherited property, not the editor's text.
        /// </summary>
        public string Text
        {
            get { return _textEditor.Text; }
            set
            {
                _textEditor.Text = value;
            }
        }

        public double FontSize
        {
            get => _textEditor.FontSize;
            set => _textEditor.FontSize = value;
        }

        public EdiTextBox()
        {
            InitializeComponent();
            _findReplace = new FindReplaceDialog();
            _findReplace_SetProperties();
            _textEditor = new TextEditor();
            _textEditor.TextChanged += textEditor_TextChanged;
            _textEditor.KeyDown += _textEditor_KeyDown;
            _textEditor.ShowLineNumbers = true;
            _textEditor.WordWrap = true;
            // Picks the highlighting definition registered under the name Edi; SetColorSchema
            // swaps it later by name.
            _textEditor.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.GetDefinition("Edi");

            // Must follow the editor's creation because the menu is assigned to
            // _textEditor.ContextMenu.
            CreateContextMenu();

            elementHost.Child = _textEditor;
            // Created last, after the editor is hosted, since the registrar is handed this
            // control.
            HighlightRegistrar = new OffsetHighlighterRegistrar(this);
        }
        /// <summary>
        /// Looks the definition up by name in the shared HighlightingManager, as the constructor
        /// does for Edi.
        /// </summary>
        public void SetColorSchema(string colorSchema)
        {
            _textEditor.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.GetDefinition(colorSchema);
        }
        /// <summary>
        /// Same shortcuts as _textEditor_KeyDown but for WinForms key events: Ctrl+F opens Find,
        /// Ctrl+H opens Replace, and F3 repeats the last search or opens Find when no search text
        /// is set.
        /// </summary>
        public void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F && e.Control)
            {
                _findReplace.Type = FindReplaceDialogType.Find;
                _findReplace.ShowDialog(this);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.H && e.Control)
            {
                _findReplace.Type = FindReplaceDialogType.Replace;
                _findReplace.ShowDialog(this);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F3)
            {
                if (_findReplace.FindWhat.Trim() != "")
                {
                    // F3 with search text runs the search without marking the key handled.
                    _findReplace_FindNext(null, null);
                }
                else
                {
                    _findReplace.Type = FindReplaceDialogType.Find;
                    _findReplace.ShowDialog(this);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Load and Save go through the editor, which reads and writes the file itself.
        /// </summary>
        public void LoadFile(string path)
        {
            _textEditor.Load(path);
        }
        public void SaveFile(string path)
        {
            _textEditor.Save(path);
        }

        private void _findReplace_SetProperties()
        {
            // Dialog defaults: search downward, case-insensitive, whole-word option hidden.
            _findReplace.Direction = FindDirection.Down;
            _findReplace.DisableMatchCase = false;
            _findReplace.DisableUpDown = false;
            _findReplace.DisableWholeWord = false;
            _findReplace.FindWhat = "";
            _findReplace.HideMatchCase = false;
            _findReplace.HideUpDown = false;
            _findReplace.HideWholeWord = true;
            _findReplace.MatchCase = false;
            _findReplace.MatchWholeWord = false;
            _findReplace.ReplaceWith = "";
            _findReplace.ShowHelp = false;

            // The dialog's buttons reach the editor through these three handlers.
            _findReplace.FindNext += new EventHandler(_findReplace_FindNext);
            _findReplace.Replace += new EventHandler(_findReplace_Replace);
            _findReplace.ReplaceAll += new EventHandler(_findReplace_ReplaceAll);
        }
        /// <summary>
        /// Rebuilds the whole text in a StringBuilder, copying the gap before each match and then
        /// the replacement, and swaps it in with one Document.Replace. Example: a-b-c with -
        /// replaced by + gives a+b+c and reports 2.
        /// </summary>
        private void _findReplace_ReplaceAll(object sender, EventArgs e)
        {
            int occurrences = 0;
            // Case-sensitive matching uses current culture rules; otherwise the invariant culture
            // ignoring case.
            StringComparison comparison = _findReplace.MatchCase ? StringComparison.CurrentCulture : StringComparison.InvariantCultureIgnoreCase;

            int oldLength = _textEditor.Text.Length;
            StringBuilder sb = new StringBuilder(oldLength);
            int startIndex = 0;
            int findWhatLength = _findReplace.FindWhat.Length;
            int index = _textEditor.Text.IndexOf(_findReplace.FindWhat, comparison);
            // Empty search text matches everywhere without advancing, so it replaces nothing.
            while (index >= 0 && findWhatLength > 0)
            {
                occurrences++;
                sb.Append(_textEditor.Text, startIndex, index - startIndex);
                sb.Append(_findReplace.ReplaceWith);
                // Resuming after the match keeps matches from overlapping, and since the original
                // text is searched, inserted replacement text is never matched again.
                startIndex = index + findWhatLength;
                index = _textEditor.Text.IndexOf(_findReplace.FindWhat, startIndex, comparison);
            }
            sb.Append(_textEditor.Text, startIndex, oldLength - startIndex);

            // The document is replaced even when nothing matched, with identical text.
            _textEditor.Document.Replace(0, _textEditor.Document.TextLength, sb.ToString());
            MessageBox.Show(occurrences.ToString() + " occurrences were replaced", "Replace All");
        }
        private void _findReplace_Replace(object sender, EventArgs e)
        {
            // The current selection is overwritten as it is, then Search moves on to the next
            // match.
            if (_textEditor.SelectionLength > 0)
            {
                _textEditor.SelectedText = _findReplace.ReplaceWith;
                Search(false);
            }
            else
                Search(false);
        }

        private void _findReplace_FindNext(object sender, EventArgs e)
        {
            Search(false);
        }
        /// <summary>
        /// Selects and scrolls to the next match in the dialog's direction, wrapping once round the
        /// text, and returns whether one was found; replaceAll only suppresses the not-found
        /// message.
        /// </summary>
        private bool Search(bool replaceAll)
        {
            int startIndex = _textEditor.SelectionStart;
            int length = _textEditor.SelectionLength;
            int pos;

            if (_findReplace.Direction == FindDirection.Down)
            {
                // Searching from the end of the selection skips a match that is already selected.
                // Example: in abcabc with abc selected at 0 the search starts at 3 and finds 3;
                // from there it finds nothing after 6 and wraps to 0.
                pos = startIndex + length;
                // Case-sensitive IndexOf with a string argument compares by current culture rules,
                // like the case-insensitive branch.
                int index = _findReplace.MatchCase ? _textEditor.Text.IndexOf(_findReplace.FindWhat, pos) : _textEditor.Text.IndexOf(_findReplace.FindWhat, pos, StringComparison.CurrentCultureIgnoreCase);
                if (index > -1)
                {
                    _textEditor.Select(index, _findReplace.FindWhat.Length);
                    // The match offset is turned into a line and column for ScrollTo.
                    TextLocation loc = _textEditor.Document.GetLocation(index);
                    _textEditor.ScrollTo(loc.Line, loc.Column);
                    return true;
                }
                else
                {
                    index = _findReplace.MatchCase ? _textEditor.Text.IndexOf(_findReplace.FindWhat, 0) : _textEditor.Text.IndexOf(_findReplace.FindWhat, 0, StringComparison.CurrentCultureIgnoreCase);
                    if (index > -1)
                    {
                        _textEditor.Select(index, _findReplace.FindWhat.Length);
                        TextLocation loc = _textEditor.Document.GetLocation(index);
                        _textEditor.ScrollTo(loc.Line, loc.Column);
                        return true;
                    }
                    if (!replaceAll)
                    {
                        MessageBox.Show("Could not find " + _findReplace.FindWhat);
                    }
                }
            }
            else
            {
                // Upward search looks backward from the selection start, so a selected match
                // longer than one character lies past it and is passed over.
                pos = startIndex;
                int index = _findReplace.MatchCase ? _textEditor.Text.LastIndexOf(_findReplace.FindWhat, pos, StringComparison.CurrentCulture) : _textEditor.Text.LastIndexOf(_findReplace.FindWhat, pos, StringComparison.CurrentCultureIgnoreCase);
                if (index > -1)
                {
                    _textEditor.Select(index, _findReplace.FindWhat.Length);
                    TextLocation loc = _textEditor.Document.GetLocation(index);
                    _textEditor.ScrollTo(loc.Line, loc.Column);
                    return true;
                }
                else
                {
                    // Wrapping restarts the backward search from the end of the text.
                    index = _findReplace.MatchCase ? _textEditor.Text.LastIndexOf(_findReplace.FindWhat, _textEditor.Text.Length, StringComparison.CurrentCulture) : _textEditor.Text.LastIndexOf(_findReplace.FindWhat, _textEditor.Text.Length, StringComparison.CurrentCultureIgnoreCase);
                    if (index > -1)
                    {
                        _textEditor.Select(index, _findReplace.FindWhat.Length);
                        TextLocation loc = _textEditor.Document.GetLocation(index);
                        _textEditor.ScrollTo(loc.Line, loc.Column);
                        return true;
                    }
                    if (!replaceAll)
                    {
                        MessageBox.Show("Could not find " + _findReplace.FindWhat);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ModifierKeys is the static WinForms property that reads the keyboard's current modifier
        /// state, used here because WPF key events carry no WinForms Control flag.
        /// </summary>
        private void _textEditor_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F && (ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
            {
                _findReplace.Type = FindReplaceDialogType.Find;
                _findReplace.ShowDialog(this);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.H && (ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
            {
                _findReplace.Type = FindReplaceDialogType.Replace;
                _findReplace.ShowDialog(this);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.F3)
            {
                if (_findReplace.FindWhat.Trim() != "")
                {
                    _findReplace_FindNext(null, null);
                }
                else
                {
                    _findReplace.Type = FindReplaceDialogType.Find;
                    _findReplace.ShowDialog(this);
                    e.Handled = true;
                }
            }
        }

        private void textEditor_TextChanged(object sender, EventArgs e)
        {
            // Passes the editor's change on with this control as sender.
            this.InvokeTextChanged(e);
        }

        private void CreateContextMenu()
        {
            // Item positions matter: 0 Undo, 2 Cut, 3 Copy, 4 Paste, 5 Delete, 7 Select All, 9
            // Find, 10 Replace, 12 Go to Line, with separators at 1, 6, 8 and 11.
            // _contextMenu_Opened indexes them by number, so inserting or moving an item shifts
            // those indices.
            _contextMenu = new System.Windows.Controls.ContextMenu();
            _contextMenu.Opened +=
            new System.Windows.RoutedEventHandler(_contextMenu_Opened);

            System.Windows.Controls.MenuItem menuItemUndo = new System.Windows.Controls.MenuItem();
            menuItemUndo.Header = "Undo";
            menuItemUndo.Click += new System.Windows.RoutedEventHandler(menuItemUndo_Click);
            _contextMenu.Items.Add(menuItemUndo);
            System.Windows.Controls.Separator sep = new System.Windows.Controls.Separator();
            _contextMenu.Items.Add(sep);

            System.Windows.Controls.MenuItem menuItemCut = new System.Windows.Controls.MenuItem();
            menuItemCut.Header = "Cut";
            menuItemCut.Click += new System.Windows.RoutedEventHandler(menuItemCut_Click);
            _contextMenu.Items.Add(menuItemCut);
            System.Windows.Controls.MenuItem menuItemCopy = new System.Windows.Controls.MenuItem();
            menuItemCopy.Header = "Copy";
            menuItemCopy.Click += new System.Windows.RoutedEventHandler(menuItemCopy_Click);
            _contextMenu.Items.Add(menuItemCopy);

            System.Windows.Controls.MenuItem menuItemPaste = new System.Windows.Controls.MenuItem();
            menuItemPaste.Header = "Paste";
            menuItemPaste.Click += new System.Windows.RoutedEventHandler(menuItemPaste_Click);
            _contextMenu.Items.Add(menuItemPaste);
            System.Windows.Controls.MenuItem menuItemDelete = new System.Windows.Controls.MenuItem();
            menuItemDelete.Header = "Delete";
            menuItemDelete.Click += new System.Windows.RoutedEventHandler(menuItemDelete_Click);
            _contextMenu.Items.Add(menuItemDelete);
            System.Windows.Controls.Separator sep2 = new System.Windows.Controls.Separator();
            _contextMenu.Items.Add(sep2);
            System.Windows.Controls.MenuItem menuItemSelectAll = new System.Windows.Controls.MenuItem();
            menuItemSelectAll.Header = "Select All";
            menuItemSelectAll.Click += new System.Windows.RoutedEventHandler(menuItemSelectAll_Click);
            _contextMenu.Items.Add(menuItemSelectAll);
            System.Windows.Controls.Separator sep3 = new System.Windows.Controls.Separator();
            _contextMenu.Items.Add(sep3);
            System.Windows.Controls.MenuItem menuItemFind = new System.Windows.Controls.MenuItem();
            menuItemFind.Header = "Find";
            menuItemFind.Click += new System.Windows.RoutedEventHandler(menuItemFind_Click);
            _contextMenu.Items.Add(menuItemFind);
            System.Windows.Controls.MenuItem menuItemReplace = new System.Windows.Controls.MenuItem();
            menuItemReplace.Header = "Replace";
            menuItemReplace.Click += new System.Windows.RoutedEventHandler(menuItemReplace_Click);
            _contextMenu.Items.Add(menuItemReplace);
            System.Windows.Controls.Separator sep4 = new System.Windows.Controls.Separator();
            _contextMenu.Items.Add(sep4);
            System.Windows.Controls.MenuItem menuItemGoto = new System.Windows.Controls.MenuItem();
            menuItemGoto.Header = "Go to Line...";
            menuItemGoto.Click += new System.Windows.RoutedEventHandler(menuItemGoto_Click);
            _contextMenu.Items.Add(menuItemGoto);

            _textEditor.ContextMenu = _contextMenu;
        }

        /// <summary>
        /// value is both the initial text and the result. The result is read whatever button closed
        /// the form; the button is returned.
        /// </summary>
        private static DialogResult InputBox(string title, string promptText, ref string value)
        {
            System.Windows.Forms.Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new System.Windows.Forms.Control[] { label, textBox, buttonOk, buttonCancel });
            // The auto-sized label is measured by now, so the width becomes 300 or the label's
            // right edge plus 10, whichever is larger. Example: a label ending at 150 gives 300,
            // the right-anchored text box shrinks from 372 to 276 and both buttons move 96 pixels
            // left.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter triggers OK and Esc triggers Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();

            value = textBox.Text;
            form.Dispose();
            return dialogResult;
        }
        private void menuItemGoto_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GoTo();
        }
        public void GoTo()
        {
            try
            {
                // The box starts with the last line number, such as 40 for a 40-line document.
                string s = _textEditor.LineCount.ToString();

                // Cancel goes nowhere.
                if (InputBox("Go to Line...", "Line number (1 - " + _textEditor.LineCount.ToString() + ")", ref s) != DialogResult.OK)
                    return;

                int lineNum;
                // Non-numeric input only shows a message; numbers out of range are reported by
                // GoToLine.
                if (int.TryParse(s, out lineNum))
                {
                    GoToLine(lineNum);
                }
                else
                {
                    MessageBox.Show(s + " is not a line number");
                }
            }
            catch (Exception ex)
            {
                // Any other failure is shown to the user rather than thrown.
                MessageBox.Show(ex.Message, ex.GetType().ToString());
            }
        }
        public void GoToLine(int lineNum)
        {
            // Only 1 to LineCount is accepted; with 40 lines, 41 shows "41 must be between 1 and
            // 40" and leaves the caret where it was.
            if (lineNum > 0 && lineNum <= _textEditor.LineCount)
            {
                _textEditor.ScrollToLine(lineNum);
                // Scrolling alone does not move the caret, so the caret is placed on the line
                // separately.
                _textEditor.CaretOffset = _textEditor.Document.GetOffset(lineNum, 0);
            }
            else
            {
                MessageBox.Show(lineNum.ToString() + " must be between 1 and " + _textEditor.LineCount.ToString());
            }
        }

        private void menuItemReplace_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Replace();
        }
        public void Replace()
        {
            _findReplace.Type = FindReplaceDialogType.Replace;
            _findReplace.ShowDialog(this);
        }

        private void menuItemFind_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Find();
        }
        public void Find()
        {
            _findReplace.Type = FindReplaceDialogType.Find;
            _findReplace.ShowDialog(this);
        }

        /// <summary>
        /// Refreshes each item's enabled state every time the menu opens, using the fixed positions
        /// set in CreateContextMenu.
        /// </summary>
        private void _contextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            (_contextMenu.Items[0] as System.Windows.Controls.MenuItem).IsEnabled = _textEditor.CanUndo;
            // Cut, Copy and Delete need a selection; below, Paste needs text on the clipboard and
            // Select All is off when everything is already selected, which includes an empty
            // document, where 0 equals 0.
            if (_textEditor.SelectionLength > 0)
            {
                (_contextMenu.Items[2] as System.Windows.Controls.MenuItem).IsEnabled = true;
                (_contextMenu.Items[3] as System.Windows.Controls.MenuItem).IsEnabled = true;
                (_contextMenu.Items[5] as System.Windows.Controls.MenuItem).IsEnabled = true;
            }
            else
            {
                (_contextMenu.Items[2] as System.Windows.Controls.MenuItem).IsEnabled = false;
                (_contextMenu.Items[3] as System.Windows.Controls.MenuItem).IsEnabled = false;
                (_contextMenu.Items[5] as System.Windows.Controls.MenuItem).IsEnabled = false;
            }
            (_contextMenu.Items[4] as System.Windows.Controls.MenuItem).IsEnabled = Clipboard.ContainsText();
            (_contextMenu.Items[7] as System.Windows.Controls.MenuItem).IsEnabled = _textEditor.SelectionLength != _textEditor.Text.Length;
        }

        private void menuItemSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _textEditor.SelectAll();
        }

        private void menuItemDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int start = _textEditor.SelectionStart;
            int length = _textEditor.SelectionLength;

            // A negative start or an empty selection removes nothing.
            if (start > -1 && length > 0)
            {
                // Removal goes straight to the document, leaving the clipboard untouched.
                _textEditor.Document.Remove(start, length);
            }
        }

        private void menuItemPaste_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _textEditor.Paste();
        }

        private void menuItemCopy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _textEditor.Copy();
        }

        private void menuItemCut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _textEditor.Cut();
        }

        private void menuItemUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _textEditor.Undo();
        }

        /// <summary>
        /// Public pass-throughs to the editor's clipboard and undo commands for callers outside the
        /// control.
        /// </summary>
        public void Paste()
        {
            _textEditor.Paste();
        }

        public void Copy()
        {
            _textEditor.Copy();
        }

        public void Cut()
        {
            _textEditor.Cut();
        }

        public void Undo()
        {
            _textEditor.Undo();
        }

        public void Redo()
        {
            _textEditor.Redo();
        }
        /// <summary>
        /// Reflects the editor's undo stack at the moment it is read.
        /// </summary>
        public bool CanUndo
        {
            get { return _textEditor.CanUndo; }
        }

        public bool CanRedo
        {
            get { return _textEditor.CanRedo; }
        }

    }
}
