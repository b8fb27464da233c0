/*
 * Shows a fixed-size "File Summary" dialog filled by a docked FileSummary control that displays
 * the given interchanges. Its help button opens the HIPAAComplianceEditor.chm file in the
 * application's startup folder.
 */
using AuroraParser;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComplianceEditorBase
{
    public class SummaryForm : Form
    {
        private IContainer components;
        private HelpProvider helpProvider1;

        public SummaryForm(List<Interchange> interchanges)
        {
            InitializeComponent();

            var summary = new HIPAAsuite.AuroraWinFormsControlsLibrary.FileSummaryControl.FileSummary() {
                Parent = this,
                Dock = DockStyle.Fill
            };
            
            Controls.Add(summary);
            // The interchanges are handed over only after the control is docked and added to the
            // form.
            summary.interchanges = interchanges;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryForm));
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = System.IO.Path.Combine(Application.StartupPath, "HIPAAComplianceEditor.chm");
            // 
            // SummaryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(463, 657);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SummaryForm";
            this.Text = "File Summary";
            this.ResumeLayout(false);

        }
    }
}
