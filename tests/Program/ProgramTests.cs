/*
 * Runs the compliance editor's command-line path, its compliance checker and several settings
 * forms against sample X12 files, with behaviour steered by values written to the shared registry
 * settings. WorkWithCommandLine writes the export flags, folders and copy actions, then invokes
 * the private static Program method by reflection and rethrows its real exception. The form tests
 * show each form non-modally, close any message box through a timer, and drive named controls.
 * Settings a test turns on are turned off again afterwards, most of them in finally blocks, and
 * the Registry collection makes xUnit run these tests one after another.
 */
using ComplianceEditorBase;
using EdiComplianceEditor;
using EdiComplianceEditor.Classes;
using HIPAABase;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    [Collection("Registry")]
    public class ProgramTests
    {
        /// <summary>
        /// Settings store for the HIPAAComplianceEditor application; values set through its indexer
        /// are what the checker, Program and the forms read back.
        /// </summary>
        private static readonly RegistryBase Reg = RegistryBase.GetInstance("HIPAAComplianceEditor");

        /// <summary>
        /// CallerFilePath supplies the compile-time path of this source file, so a sample resolves
        /// to the Data folder beside this file's folder, for example
        /// tests/Program/../Data/clean837p.x12.
        /// </summary>
        private static string Data(string name, [CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "..", "Data", name);

        private static string NewDir(params string[] samples)
        {
            // A hyphen-free GUID in the name gives every call its own folder, so copies and
            // reports from different tests or runs are kept apart.
            var dir = Path.Combine(Path.GetTempPath(), "prog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "in"));
            foreach (var sample in samples)
                File.Copy(Data(sample), Path.Combine(dir, "in", sample));
            return dir;
        }

        // The command line as Main runs it behind the licence check: copy actions, and with
        // AutoGenerateReport the listed report formats written to dir/reports.
        private static int WorkWithCommandLine(string dir, string[] formats, string path)
        {
            // Every flag not listed in formats is written false, so flags left over from an
            // earlier test cannot add report formats.
            foreach (var name in new[] { "ExportWord", "ExportExcel", "ExportCSV", "ExportJSON", "ExportXML", "ExportWordPerEdiFile", "ExportExcelPerEdiFile", "dontGenerateForValidFiles" })
                Reg[name] = formats.Contains(name);
            Reg["AutoGenerateReport"] = true;
            Reg["ExportPath"] = Path.Combine(dir, "reports");
            // Compliant and non-compliant files are both copied, but into the separate ok and bad
            // folders, so the folder a file ends up in shows its verdict.
            Reg["CompliantActionToTake"] = Reg["NonCompliantActionToTake"] = "copy";
            Reg["CompliantPath"] = Directory.CreateDirectory(Path.Combine(dir, "ok")).FullName;
            Reg["NonCompliantPath"] = Directory.CreateDirectory(Path.Combine(dir, "bad")).FullName;
            // Program is looked up by name in the editor assembly, and WorkWithCommandLine is
            // private and static, hence the NonPublic and Static binding flags.
            var method = typeof(FrmEdiEditor).Assembly.GetType("EdiComplianceEditor.Program").GetMethod("WorkWithCommandLine", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // The method's one parameter is a string array, so the path array is wrapped in an
                // object array; Task.Run runs it on a thread-pool thread while the test blocks for
                // the result.
                return Task.Run(() => (int)method.Invoke(null, new object[] { new[] { path } })).GetAwaiter().GetResult();
            }
            catch (TargetInvocationException ex)
            {
                // Rethrowing the inner exception lets tests assert the real type, as the
                // missing-path test does with FileNotFoundException, though its stack trace starts
                // again here.
                throw ex.InnerException;
            }
            finally
            {
                // Reset in finally, so the checker and forms used by later tests do not generate
                // reports even after a failure.
                Reg["AutoGenerateReport"] = false;
            }
        }

        [Fact]
        public void FileIsCheckedMovedByItsActionAndReported()
        {
            var dir = NewDir("errors837p.x12");
            // A return value of 0 means the run completed; a single file with errors yields one
            // Word report and one JSON report.
            Assert.Equal(0, WorkWithCommandLine(dir, new[] { "ExportWord", "ExportJSON" }, Path.Combine(dir, "in", "errors837p.x12")));
            Assert.True(File.Exists(Path.Combine(dir, "bad", "errors837p.x12")));
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "reports"), "*.docx"));
            Assert.Contains("\"FileState\":\"Invalid\"", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "reports"), "*.json").Single()));
        }

        [Fact]
        public void FolderChecksEachFileAndWritesCombinedReports()
        {
            var dir = NewDir("clean837p.x12", "errors837p.x12");
            // Given a folder, each file in it is checked and sorted; the formats here give one
            // combined CSV that names the errors file, and one XML report.
            Assert.Equal(0, WorkWithCommandLine(dir, new[] { "ExportExcel", "ExportCSV", "ExportXML" }, Path.Combine(dir, "in")));
            Assert.True(File.Exists(Path.Combine(dir, "ok", "clean837p.x12")));
            Assert.True(File.Exists(Path.Combine(dir, "bad", "errors837p.x12")));
            Assert.Contains("\"errors837p.x12\"", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "reports"), "*.csv").Single()));
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "reports"), "*.xml"));
        }

        [Fact]
        public void MissingPathThrowsTheExceptionMainTurnsIntoMinusOne()
        {
            Assert.Throws<FileNotFoundException>(() => WorkWithCommandLine(NewDir(), new string[0], Path.Combine(Path.GetTempPath(), "no-such-file.x12")));
        }

        [Fact]
        public void FileOverOneHundredMegabytesIsRefusedByCheckFile()
        {
            var path = Path.Combine(NewDir(), "big.x12");
            // 104857601 bytes is one byte more than 100 × 1024 × 1024 = 104857600; the file is
            // given that size only by setting its length.
            using (var stream = new FileStream(path, FileMode.Create))
                stream.SetLength(104857601L);
            Assert.Throws<FileExceededPermittedLengthException>(() => new ComplianceChecker(path, "big.x12").CheckFile());
        }

        [Fact]
        public async Task IgnoredCodesAreSkippedWhileEnabled()
        {
            // With "5,8" ignored and the list enabled, no warning starting "IK4-5:" or "IK4-8:"
            // may appear, while other warnings still must.
            Reg["IgnoredCodesList"] = "5,8";
            Reg["IgnoredCodesEnabled"] = true;
            try
            {
                var checker = new ComplianceChecker(Data("errors837p.x12"), "errors837p.x12");
                await Task.Run(() => checker.LoadFile(false));
                var messages = checker.Warnings.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["ErrorMessage"]).ToList();
                Assert.NotEmpty(messages);
                Assert.DoesNotContain(messages, m => m.StartsWith("IK4-5:") || m.StartsWith("IK4-8:"));
            }
            finally
            {
                Reg["IgnoredCodesEnabled"] = false;
            }
        }

        // As the editor's File Summary menu item shows the interchanges of the file it checked.
        [Fact]
        public async Task SummaryFormShowsEachInterchangeGroupAndTransactionSet()
        {
            var checker = new ComplianceChecker(Data("clean837p.x12"), "clean837p.x12");
            await Task.Run(() => checker.LoadFile(false));
            // The form is built from the interchanges the checker's handler parsed, as the menu
            // item passes them.
            Show(new SummaryForm(checker.handler.Interchanges), form =>
            {
                var interchange = form.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<TreeView>()).Single().Nodes.Cast<TreeNode>().Single();
                // The expected node text carries the interchange control number and the sender and
                // receiver ids taken from the clean sample.
                Assert.Equal("Interchange 000000001: from SUBMITTERID to RECEIVERID", interchange.Text);
                var group = interchange.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Group 1: 837 005010X222A1", group.Text);
                Assert.Equal("Transaction set 837 0001: 21 segments", group.Nodes.Cast<TreeNode>().Single().Text);
            });
        }

        // Shows form and closes each message box it raises, as a user pressing OK would.
        private static T Show<T>(T form, Action<T> act = null) where T : Form
        {
            // A WinForms timer ticks on this thread only while messages are pumped; every 200 ms
            // it closes each modal form other than this one, so message boxes cannot block the
            // test.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList().ForEach(f => f.Close());
            timer.Start();
            form.Show();
            // DoEvents pumps pending messages so the form has loaded and laid out its controls
            // before act inspects them.
            Application.DoEvents();
            act?.Invoke(form);
            timer.Dispose();
            form.Close();
            return form;
        }

        /// <summary>
        /// Controls.Find with true searches nested controls too, and Single fails when the name
        /// matches no control or more than one.
        /// </summary>
        private static TControl Find<TControl>(Form form, string name) where TControl : Control => (TControl)form.Controls.Find(name, true).Single();

        [Fact]
        public void LoopSplitterSettingsWritesDefaultsOnFirstOpenAndSavesAnEdit()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\HIPAAsuite\HIPAAComplianceEditor", true))
                key.DeleteValue("StandardLoopMappings", false);
            Show(new LoopSplitterSettings(), form =>
            {
                Assert.Contains("\"005010X220\":{\"Anchor\":\"\",\"Loops\":\"2000\"}", Reg.StringValue("StandardLoopMappings"));
                // On opening, the form selects 005010X212 in the standards list, so the edit below
                // applies to that standard.
                Assert.Equal("005010X212", Find<ListBox>(form, "StandardLbx").SelectedItem);
                Find<TextBox>(form, "LoopsTbx").Text = "2000C";
                Find<Button>(form, "saveBtn").PerformClick();
            });
            // After saving with LoopsTbx set to "2000C", the stored mapping for 005010X212 has
            // "2000C" as both its anchor and its loops.
            Assert.Contains("\"005010X212\":{\"Anchor\":\"2000C\",\"Loops\":\"2000C\"}", Reg.StringValue("StandardLoopMappings"));
        }

        [Fact]
        public void WarningSuppressionLoadsAndSavesTheIgnoredCodes()
        {
            // Starting state: only code 5 listed and suppression disabled; the form then adds 8
            // and enables it, giving "5,8" and true.
            Reg["IgnoredCodesList"] = "5";
            Reg["IgnoredCodesEnabled"] = false;
            Show(new WarningSuppression(), form =>
            {
                Assert.Equal(new[] { "5" }, Find<ListBox>(form, "CodeLbx").Items.Cast<string>());
                Find<TextBox>(form, "CodeTbx").Text = "8";
                Find<Button>(form, "AddCodeBtn").PerformClick();
                Find<CheckBox>(form, "CodeChbx").Checked = true;
                Find<Button>(form, "btnSave").PerformClick();
            });
            Assert.Equal("5,8", Reg.StringValue("IgnoredCodesList"));
            Assert.True(Reg.BooleanValue("IgnoredCodesEnabled"));
            // Turned off again so that later checker runs report every code.
            Reg["IgnoredCodesEnabled"] = false;
        }

        // Under the test host Application.StartupPath is the host's folder, not this one, so the form
        // shows its missing-file message there; the file beside the program is in the form's format.
        [Fact]
        public void ProjectHistoryIsReadFromBesideTheProgram()
        {
            Show(new FrmProjectHistory(), form =>
                Assert.StartsWith("The file could not be read:Could not find file \"" + Path.Combine(Application.StartupPath, "ProjectHistory.txt"), Find<TextBox>(form, "txtHistory").Text));
            // The copy in the test output folder stands for the file beside the program; its first
            // line starts "( 1.0 ) " and every later line starts "> ".
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectHistory.txt"));
            Assert.StartsWith("( 1.0 ) ", lines[0]);
            Assert.All(lines.Skip(1), line => Assert.StartsWith("> ", line));
        }
    }
}
