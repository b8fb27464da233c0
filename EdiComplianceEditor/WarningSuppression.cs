/*
 * Dialog for editing the ignored-codes list and its enable flag, both stored in the registry
 * instance that ComplianceChecker.LoadFile reads when filtering errors. Load fills the controls
 * from the registry, Save writes them back, and Close leaves without writing. Changes to the list
 * therefore take effect only after Save.
 */
using HIPAABase;
using HIPAABase.Messages;
using System;
using System.Linq;
using System.Windows.Forms;

namespace EdiComplianceEditor
{
    public partial class WarningSuppression : Form
    {
        private readonly RegistryBase _reg;

        public WarningSuppression()
        {
            InitializeComponent();
            _reg = RegistryBase.GetInstance("HIPAAComplianceEditor");
        }

        /// <summary>
        /// The text is added as typed, and the box is cleared for the next code.
        /// </summary>
        private void AddCodeBtn_Click(object sender, EventArgs e)
        {
            CodeLbx.Items.Add(CodeTbx.Text);
            CodeTbx.Text = string.Empty;
        }

        /// <summary>
        /// Typed text takes precedence: if it matches an item, only that item is removed; otherwise
        /// every selected item is removed.
        /// </summary>
        private void RemoveCodeBtn_Click(object sender, EventArgs e)
        {
            if (CodeLbx.Items.Contains(CodeTbx.Text))
            {
                CodeLbx.Items.Remove(CodeTbx.Text);
                CodeTbx.Text = string.Empty;
            }
            else if (CodeLbx.SelectedItems.Count > 0)
            {
                // The selection is copied to a list first, because removing items changes
                // SelectedItems while it is being enumerated.
                foreach (object item in CodeLbx.SelectedItems.Cast<object>().ToList())
                {
                    CodeLbx.Items.Remove(item);
                }
            }
        }

        private void RemoveAllBtn_Click(object sender, EventArgs e)
        {
            CodeLbx.Items.Clear();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                _reg["IgnoredCodesEnabled"] = CodeChbx.Checked;
                // Items are joined with commas, for example "A1" and "B2" become "A1,B2"; LoadFile
                // and the dialog's Load handler split the list on the same character.
                _reg["IgnoredCodesList"] = string.Join(",", CodeLbx.Items.Cast<string>().ToArray());
            }
            catch (Exception ex)
            {
                // A failed registry write is reported in a message box, and the dialog stays open.
                HIPAAMessageBox.ShowError(ex.Message, "Error");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void WarningSuppression_Load(object sender, EventArgs e)
        {
            CodeChbx.Checked = _reg.BooleanValue("IgnoredCodesEnabled");
            CodeLbx.Items.Clear();
            // An empty or missing list is skipped, so no blank item is added to the list box.
            if (!string.IsNullOrEmpty(_reg.StringValue("IgnoredCodesList")))
            {
                CodeLbx.Items.AddRange(_reg.StringValue("IgnoredCodesList")?.Split(','));
            }
        }
    }
}
