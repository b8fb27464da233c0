/*
 * The editor's main window: an EDI text editor above a grid of compliance warnings. Opening a file
 * builds a ComplianceChecker, checks and loads it behind a progress screen, then fills the editor
 * with its text, binds its warnings to the grid and highlights each warning's range. Checking a
 * folder instead loads every file on thread-pool threads and goes straight to reports. The last
 * file opened without error is kept in _checker, and the Save and Reports commands act on it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ComplianceEditorBase;
using EdiComplianceEditor.Classes;
using HIPAABase.Messages;
using HipaaCustomControls;

namespace EdiComplianceEditor
{
    public class FrmEdiEditor : Form
    {
        #region Private Variables
        /// <summary>
        /// Only the first argument is used, as a path to open on load.
        /// </summary>
        private readonly string[] _args;
        /// <summary>
        /// Null until a file has loaded without error; Save, the file reports and the summary do
        /// nothing while it is null.
        /// </summary>
        private ComplianceChecker _checker;
        /// <summary>
        /// Null until the Load event, so the Edit menu handlers assume Load has run.
        /// </summary>
        private EdiTextBox _ediTextBox;
        #endregion

        #region Constructors
        public FrmEdiEditor(string[] args)
        {
            InitializeComponent();
            _args = args;
            Load += FrmEdiEditor_Load;
            openFileMenuItem.Click += OpenFileMenuItem_Click;
            checkFolderMenuItem.Click += CheckFolderMenuItem_Click;
            // Writes the editor's current text to the path of the file last opened; nothing is
            // re-checked, so the grid and highlights stay as they were.
            saveMenuItem.Click += (s, e) => { if (_checker != null) _ediTextBox.SaveFile(_checker.FilePath); };
            exitMenuItem.Click += (s, e) => Close();
            undoMenuItem.Click += (s, e) => _ediTextBox.Undo();
            redoMenuItem.Click += (s, e) => _ediTextBox.Redo();
            cutMenuItem.Click += (s, e) => _ediTextBox.Cut();
            copyMenuItem.Click += (s, e) => _ediTextBox.Copy();
            pasteMenuItem.Click += (s, e) => _ediTextBox.Paste();
            findMenuItem.Click += (s, e) => _ediTextBox.Find();
            replaceMenuItem.Click += (s, e) => _ediTextBox.Replace();
            goToLineMenuItem.Click += (s, e) => _ediTextBox.GoTo();
            fileReportsMenuItem.Click += (s, e) => { if (_checker != null) ReportGeneratorWrapper.GenerateForms(new List<ComplianceChecker> { _checker }, false); };
            fileSummaryMenuItem.Click += (s, e) => { if (_checker != null) new SummaryForm(_checker.handler.Interchanges).ShowDialog(this); };
            loopSplitterMenuItem.Click += (s, e) => new LoopSplitterSettings().ShowDialog(this);
            warningSuppressionMenuItem.Click += (s, e) => new WarningSuppression().ShowDialog(this);
            projectHistoryMenuItem.Click += (s, e) => new FrmProjectHistory().ShowDialog(this);
            warningsGrid.CellDoubleClick += WarningsGrid_CellDoubleClick;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs on the UI thread; the await lets the form paint while the file named on the command
        /// line loads.
        /// </summary>
        private async void FrmEdiEditor_Load(object sender, EventArgs e)
        {
            // The WPF editor is built here rather than in InitializeComponent, so the licence
            // prompt that Main shows before Application.Run needs no WPF.
            _ediTextBox = new EdiTextBox { Dock = DockStyle.Fill };
            // With a horizontal split, Panel1 is the top pane; the warnings grid sits in Panel2
            // below.
            splitContainer.Panel1.Controls.Add(_ediTextBox);
            // The shell passes the file first; "--debug" alone is not a file.
            if (_args.Length > 0 && _args[0] != "--debug" && File.Exists(_args[0]))
            {
                await OpenFile(_args[0]);
            }
        }

        private async void OpenFileMenuItem_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    await OpenFile(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// The order matters: CheckFile runs before the progress screen is shown, so a rejected
        /// file shows only an error. On any failure the method returns before touching _checker or
        /// the editor, so the previously loaded file stays on screen and in use.
        /// </summary>
        private async Task OpenFile(string path)
        {
            var checker = new ComplianceChecker(path, Path.GetFileName(path));
            var loading = new LoadingScreenIndefinite(checker);
            try
            {
                // CheckFile throws for a missing or oversized file before anything is parsed.
                checker.CheckFile();
                loading.Show(this);
                // Awaited from the UI thread, so the code after it resumes there and may update
                // the controls directly.
                await checker.LoadFile(true, loading.ReportProgress);
            }
            catch (Exception ex)
            {
                HIPAAMessageBox.ShowError(ex.Message, "Error");
                return;
            }
            finally
            {
                // Runs on success and also before the catch's return, so the progress screen is
                // closed on every path.
                loading.SafeClose();
            }
            // Assigned only after a successful load, keeping _checker and the editor's contents in
            // step.
            _checker = checker;
            // Cleared first; otherwise the previous file's ranges would stay registered and colour
            // the new text at the same offsets.
            _ediTextBox.HighlightRegistrar.ClearHighlighters();
            _ediTextBox.Text = checker._text.ToString();
            warningsGrid.DataSource = checker.Warnings;
            // Each warning colours HighlightStart up to, but not including, HighlightEnd; where
            // ranges overlap, the popup shows the warning registered last.
            foreach (SimpleEdiWarning warning in checker.HighlighterWarningsWithOffset)
            {
                _ediTextBox.HighlightRegistrar.RegisterHighlighter(warning.HighlightStart, warning.HighlightEnd, System.Drawing.Color.LightCoral, warning.Description);
            }
            Text = "HIPAA Compliance Editor - " + checker.ShortFileName;
        }

        /// <summary>
        /// Every file gets its own checker and its own thread-pool task, and the reports come only
        /// after all tasks end.
        /// </summary>
        private async void CheckFolderMenuItem_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Only files directly in the folder are checked, as on the command line.
                var checkers = Directory.GetFiles(dialog.SelectedPath).Select(f => new ComplianceChecker(f, Path.GetFileName(f))).ToList();
                // A concurrent collection because the tasks add to it from several threads at
                // once.
                var errors = new ConcurrentBag<string>();
                var loading = new LoadingScreen(checkers.Count);
                loading.Show(this);
                // Inside Task.Run there is no UI synchronization context, so waiting on LoadFile
                // with GetResult blocks only that pool thread.
                await Task.WhenAll(checkers.Select(checker => Task.Run(() =>
                {
                    try
                    {
                        checker.CheckFile();
                        checker.LoadFile(false).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex.Message);
                    }
                    // Called after a failure as well as a success, so the progress count reaches
                    // the number of files.
                    loading.ReportProgress();
                })));
                loading.SafeClose();
                // Files that could not be checked are named in one message; the reports list every file, as on the command line.
                if (!errors.IsEmpty)
                {
                    // One line per failed file; a ConcurrentBag keeps no order, so the lines need
                    // not follow the folder's file order.
                    HIPAAMessageBox.ShowError(string.Join(Environment.NewLine, errors), "Error");
                }
                ReportGeneratorWrapper.GenerateForms(checkers, false);
            }
        }

        private void WarningsGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is the header row, which has no line to go to.
            if (e.RowIndex >= 0)
            {
                // The grid builds its columns from the bound warnings' properties, so this relies
                // on a column named Line holding a line number.
                _ediTextBox.GoToLine(int.Parse(warningsGrid.Rows[e.RowIndex].Cells["Line"].Value.ToString()));
            }
        }
        #endregion

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out the menus and a horizontal split, the top pane 440 pixels high and the
        /// read-only, full-row-select warnings grid below. Ctrl+O, Ctrl+S and Ctrl+G are the only
        /// shortcuts. The menu items get their Click handlers in the constructor, not here.
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip = new MenuStrip();
            fileMenu = new ToolStripMenuItem();
            openFileMenuItem = new ToolStripMenuItem();
            checkFolderMenuItem = new ToolStripMenuItem();
            saveMenuItem = new ToolStripMenuItem();
            exitMenuItem = new ToolStripMenuItem();
            editMenu = new ToolStripMenuItem();
            undoMenuItem = new ToolStripMenuItem();
            redoMenuItem = new ToolStripMenuItem();
            cutMenuItem = new ToolStripMenuItem();
            copyMenuItem = new ToolStripMenuItem();
            pasteMenuItem = new ToolStripMenuItem();
            findMenuItem = new ToolStripMenuItem();
            replaceMenuItem = new ToolStripMenuItem();
            goToLineMenuItem = new ToolStripMenuItem();
            reportsMenu = new ToolStripMenuItem();
            fileReportsMenuItem = new ToolStripMenuItem();
            fileSummaryMenuItem = new ToolStripMenuItem();
            settingsMenu = new ToolStripMenuItem();
            loopSplitterMenuItem = new ToolStripMenuItem();
            warningSuppressionMenuItem = new ToolStripMenuItem();
            helpMenu = new ToolStripMenuItem();
            projectHistoryMenuItem = new ToolStripMenuItem();
            splitContainer = new SplitContainer();
            warningsGrid = new DataGridView();
            menuStrip.SuspendLayout();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            ((ISupportInitialize)warningsGrid).BeginInit();
            SuspendLayout();
            menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, editMenu, reportsMenu, settingsMenu, helpMenu });
            menuStrip.Location = new System.Drawing.Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Size = new System.Drawing.Size(984, 24);
            menuStrip.TabIndex = 0;
            fileMenu.DropDownItems.AddRange(new ToolStripItem[] { openFileMenuItem, checkFolderMenuItem, saveMenuItem, exitMenuItem });
            fileMenu.Name = "fileMenu";
            fileMenu.Text = "File";
            openFileMenuItem.Name = "openFileMenuItem";
            openFileMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            openFileMenuItem.Text = "Open file...";
            checkFolderMenuItem.Name = "checkFolderMenuItem";
            checkFolderMenuItem.Text = "Check folder...";
            saveMenuItem.Name = "saveMenuItem";
            saveMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            saveMenuItem.Text = "Save";
            exitMenuItem.Name = "exitMenuItem";
            exitMenuItem.Text = "Exit";
            editMenu.DropDownItems.AddRange(new ToolStripItem[] { undoMenuItem, redoMenuItem, cutMenuItem, copyMenuItem, pasteMenuItem, findMenuItem, replaceMenuItem, goToLineMenuItem });
            editMenu.Name = "editMenu";
            editMenu.Text = "Edit";
            undoMenuItem.Name = "undoMenuItem";
            undoMenuItem.Text = "Undo";
            redoMenuItem.Name = "redoMenuItem";
            redoMenuItem.Text = "Redo";
            cutMenuItem.Name = "cutMenuItem";
            cutMenuItem.Text = "Cut";
            copyMenuItem.Name = "copyMenuItem";
            copyMenuItem.Text = "Copy";
            pasteMenuItem.Name = "pasteMenuItem";
            pasteMenuItem.Text = "Paste";
            findMenuItem.Name = "findMenuItem";
            findMenuItem.Text = "Find...";
            replaceMenuItem.Name = "replaceMenuItem";
            replaceMenuItem.Text = "Replace...";
            goToLineMenuItem.Name = "goToLineMenuItem";
            goToLineMenuItem.ShortcutKeys = Keys.Control | Keys.G;
            goToLineMenuItem.Text = "Go to line...";
            reportsMenu.DropDownItems.AddRange(new ToolStripItem[] { fileReportsMenuItem, fileSummaryMenuItem });
            reportsMenu.Name = "reportsMenu";
            reportsMenu.Text = "Reports";
            fileReportsMenuItem.Name = "fileReportsMenuItem";
            fileReportsMenuItem.Text = "Generate reports for this file";
            fileSummaryMenuItem.Name = "fileSummaryMenuItem";
            fileSummaryMenuItem.Text = "File Summary";
            settingsMenu.DropDownItems.AddRange(new ToolStripItem[] { loopSplitterMenuItem, warningSuppressionMenuItem });
            settingsMenu.Name = "settingsMenu";
            settingsMenu.Text = "Settings";
            loopSplitterMenuItem.Name = "loopSplitterMenuItem";
            loopSplitterMenuItem.Text = "Loop Splitter Settings";
            warningSuppressionMenuItem.Name = "warningSuppressionMenuItem";
            warningSuppressionMenuItem.Text = "Warning Suppression";
            helpMenu.DropDownItems.AddRange(new ToolStripItem[] { projectHistoryMenuItem });
            helpMenu.Name = "helpMenu";
            helpMenu.Text = "Help";
            projectHistoryMenuItem.Name = "projectHistoryMenuItem";
            projectHistoryMenuItem.Text = "Project History";
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Location = new System.Drawing.Point(0, 24);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Panel2.Controls.Add(warningsGrid);
            splitContainer.Size = new System.Drawing.Size(984, 637);
            splitContainer.SplitterDistance = 440;
            splitContainer.TabIndex = 1;
            warningsGrid.AllowUserToAddRows = false;
            warningsGrid.AllowUserToDeleteRows = false;
            warningsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            warningsGrid.Dock = DockStyle.Fill;
            warningsGrid.Name = "warningsGrid";
            warningsGrid.ReadOnly = true;
            warningsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            warningsGrid.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(984, 661);
            Controls.Add(splitContainer);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            Name = "FrmEdiEditor";
            Text = "HIPAA Compliance Editor";
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ((ISupportInitialize)warningsGrid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Private Variables
        private IContainer components = null;
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem openFileMenuItem;
        private ToolStripMenuItem checkFolderMenuItem;
        private ToolStripMenuItem saveMenuItem;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem editMenu;
        private ToolStripMenuItem undoMenuItem;
        private ToolStripMenuItem redoMenuItem;
        private ToolStripMenuItem cutMenuItem;
        private ToolStripMenuItem copyMenuItem;
        private ToolStripMenuItem pasteMenuItem;
        private ToolStripMenuItem findMenuItem;
        private ToolStripMenuItem replaceMenuItem;
        private ToolStripMenuItem goToLineMenuItem;
        private ToolStripMenuItem reportsMenu;
        private ToolStripMenuItem fileReportsMenuItem;
        private ToolStripMenuItem fileSummaryMenuItem;
        private ToolStripMenuItem settingsMenu;
        private ToolStripMenuItem loopSplitterMenuItem;
        private ToolStripMenuItem warningSuppressionMenuItem;
        private ToolStripMenuItem helpMenu;
        private ToolStripMenuItem projectHistoryMenuItem;
        private SplitContainer splitContainer;
        private DataGridView warningsGrid;
        #endregion
    }
}
