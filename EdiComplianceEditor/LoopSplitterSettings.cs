/*
 * A Windows Forms dialog edits a JSON dictionary stored in one registry value. Each entry maps a
 * standard key to a comma-separated list of repeating loops and an optional anchor loop. On load
 * it reads that value, or seeds defaults and saves them if it is blank, then lists the keys and
 * selects the first. Selecting a key fills the two text boxes. Save writes the trimmed text back
 * into that entry and stores the whole dictionary again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Newtonsoft.Json;
using HIPAABase;

namespace EdiComplianceEditor
{
    public class LoopSplitterSettings : Form
    {
        #region Private Variables
        private RegistryBase _reg;
        /// <summary>
        /// Keyed by standard identifier; the enumeration order of the keys sets the list box order
        /// and so which entry is selected on load.
        /// </summary>
        private Dictionary<string, StandardConfig> _standards = new Dictionary<string, StandardConfig>();
        /// <summary>
        /// Set by any text edit and cleared on select, save and cancel.
        /// </summary>
        private bool _isDirty;
        #endregion

        #region Constructors
        public LoopSplitterSettings()
        {
            InitializeComponent();
            // Handlers are attached only after InitializeComponent, because the controls do not
            // exist before it runs.
            Load += LoopSplitter_Load;
            StandardLbx.SelectedIndexChanged += StandardLbx_SelectedIndexChanged;
            LoopsTbx.TextChanged += LoopsTbx_TextChanged;
            AnchorLoopsTbx.TextChanged += AnchorLoopsTbx_TextChanged;
            saveBtn.Click += SaveBtn_Click;
            btnCancel.Click += CancelBtn_Click;
        }
        #endregion

        #region Private Methods
        private void LoopSplitter_Load(object sender, EventArgs e)
        {
            _reg = RegistryBase.GetInstance("HIPAAComplianceEditor");
            string jsonConfig = _reg.StringValue("StandardLoopMappings");

            if (!string.IsNullOrWhiteSpace(jsonConfig))
            {
                _standards = JsonConvert.DeserializeObject<Dictionary<string, StandardConfig>>(jsonConfig);
            }
            else
            {
                LoadDefaultStandards();
                // At this point the list box has no selection, so only the default dictionary is
                // serialized and stored, and the "saved" message box appears on first run.
                SaveBtn_Click(null, null); 
            }

            StandardLbx.Items.Clear();
            foreach (string key in _standards.Keys)
            {
                StandardLbx.Items.Add(key);
            }

            // Moving from no selection to index 0 raises SelectedIndexChanged, which fills the
            // text boxes.
            StandardLbx.SelectedIndex = 0;
        }

        private void LoadDefaultStandards()
        {
            _standards = new Dictionary<string, StandardConfig>
            {
                { "005010X212", new StandardConfig { Loops = "2000C, 2000D", Anchor = "2000C" } },
                { "005010X364", new StandardConfig { Loops = "2000C, 2000D", Anchor = "2000C" } },
                { "005010X220", new StandardConfig { Loops = "2000" } },
                { "005010X221", new StandardConfig { Loops = "2000" } },
                { "005010X222", new StandardConfig { Loops = "2000B, 2000C" } },
                { "005010X223", new StandardConfig { Loops = "2000B, 2000C" } },
                { "005010X224", new StandardConfig { Loops = "2000B, 2000C" } },
                { "005010X214", new StandardConfig { Loops = "2000C, 2000D", Anchor = "2000C" } },
                { "005010X218", new StandardConfig { Loops = "2000B" } },
                { "005010X279", new StandardConfig { Loops = "2000C, 2000D" } }
            };
        }

        private void StandardLbx_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (StandardLbx.SelectedItem is string key && _standards.TryGetValue(key, out var config))
            {
                LoopsTbx.Text = config.Loops;
                // A null anchor shows as empty; after a Save it is stored as an empty string
                // rather than null.
                AnchorLoopsTbx.Text = config.Anchor ?? "";
                // Must come after the text assignments, since those raise TextChanged, which sets
                // the flag again.
                _isDirty = false;
            }
        }
        
        private void LoopsTbx_TextChanged(object sender, EventArgs e)
        {
            _isDirty = true;
        }

        private void AnchorLoopsTbx_TextChanged(object sender, EventArgs e)
        {
            _isDirty = true;
        }
        
        private void SaveBtn_Click(object sender, EventArgs e)
        {
            if (StandardLbx.SelectedItem is string key && _standards.ContainsKey(key))
            {
                // Only the selected entry is updated. Text typed for another key is overwritten
                // when the selection changes, so it is lost unless saved first.
                _standards[key].Loops = LoopsTbx.Text.Trim();
                _standards[key].Anchor = AnchorLoopsTbx.Text.Trim();
            }
            // The whole dictionary is written, including entries this session did not touch.
            string jsonToSave = JsonConvert.SerializeObject(_standards);
            _reg["StandardLoopMappings"] = jsonToSave;
            _isDirty = false;
            MessageBox.Show("Changes saved successfully.", "Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Restores from the in-memory entry, which holds the values from the last Save or from
            // load, not a fresh registry read.
            if (StandardLbx.SelectedItem is string key && _standards.TryGetValue(key, out var config))
            {
                LoopsTbx.Text = config.Loops;
                AnchorLoopsTbx.Text = config.Anchor ?? "";
                _isDirty = false;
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

        private void InitializeComponent()
        {
            groupBox1 = new GroupBox();
            StandardLbx = new ListBox();
            LoopsTbx = new TextBox();
            label1 = new Label();
            groupBox2 = new GroupBox();
            AnchorLoopsTbx = new TextBox();
            label2 = new Label();
            saveBtn = new Button();
            btnCancel = new Button();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            groupBox1.Controls.Add(StandardLbx);
            groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(167, 306);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Standards";
            StandardLbx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            StandardLbx.FormattingEnabled = true;
            StandardLbx.ItemHeight = 15;
            StandardLbx.Location = new System.Drawing.Point(6, 19);
            StandardLbx.Name = "StandardLbx";
            StandardLbx.Size = new System.Drawing.Size(151, 274);
            StandardLbx.TabIndex = 0;
            LoopsTbx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            LoopsTbx.Location = new System.Drawing.Point(115, 22);
            LoopsTbx.Multiline = true;
            LoopsTbx.Name = "LoopsTbx";
            LoopsTbx.Size = new System.Drawing.Size(175, 57);
            LoopsTbx.TabIndex = 1;
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            label1.Location = new System.Drawing.Point(8, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(101, 15);
            label1.TabIndex = 2;
            label1.Text = "Repeating Loops";
            groupBox2.Controls.Add(AnchorLoopsTbx);
            groupBox2.Controls.Add(label2);
            groupBox2.Controls.Add(LoopsTbx);
            groupBox2.Controls.Add(label1);
            groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            groupBox2.Location = new System.Drawing.Point(185, 12);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(296, 151);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "Loops";
            AnchorLoopsTbx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            AnchorLoopsTbx.Location = new System.Drawing.Point(115, 85);
            AnchorLoopsTbx.Multiline = true;
            AnchorLoopsTbx.Name = "AnchorLoopsTbx";
            AnchorLoopsTbx.Size = new System.Drawing.Size(175, 57);
            AnchorLoopsTbx.TabIndex = 3;
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            label2.Location = new System.Drawing.Point(8, 85);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(82, 15);
            label2.TabIndex = 4;
            label2.Text = "Anchor Loops";
            saveBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            saveBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            saveBtn.Location = new System.Drawing.Point(401, 292);
            saveBtn.Name = "saveBtn";
            saveBtn.Size = new System.Drawing.Size(80, 26);
            saveBtn.TabIndex = 29;
            saveBtn.Text = "Save";
            saveBtn.UseVisualStyleBackColor = true;
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnCancel.Location = new System.Drawing.Point(185, 292);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 26);
            btnCancel.TabIndex = 30;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(494, 327);
            Controls.Add(btnCancel);
            Controls.Add(saveBtn);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Name = "LoopSplitter";
            Text = "Loop Splitter Settings";
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

        #region Private Variables
        private IContainer components = null;
        private GroupBox groupBox1;
        private ListBox StandardLbx;
        private TextBox LoopsTbx;
        private Label label1;
        private GroupBox groupBox2;
        private TextBox AnchorLoopsTbx;
        private Label label2;
        private Button saveBtn;
        private Button btnCancel;
        #endregion
    }
}
