/*
 * Shows a dialog that, when loaded, reads ProjectHistory.txt from the application's startup folder
 * line by line and rewrites each line into a multiline text box. Lines opening with "(" become
 * "Version ..." headers, and every other non-empty line becomes a tab-indented entry. If the file
 * cannot be opened or a line cannot be parsed, the error message is written into the same box
 * instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EdiComplianceEditor
{
    public class FrmProjectHistory : Form
    {
        readonly String helpPath;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txtHistory;
        private System.Windows.Forms.Label label1;

        public FrmProjectHistory()
        {
            helpPath = "Project_History.htm";
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls are built and the default path
        /// is set before the passed value replaces it.
        /// </summary>
        public FrmProjectHistory(String helpPath)
            :this()
        {
            this.helpPath = helpPath;
        }


        private void FrmProjectHistory_Load(object sender, EventArgs e)
        {
            try
            {
                using (StreamReader sr = new StreamReader(Application.StartupPath +"\\ProjectHistory.txt"))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        // An empty line is skipped, because Substring(0,1) throws on it. A line
                        // starting with "(" is a version header.
                        if (line.Length == 0)
                            continue;
                        if (line.Substring(0,1) == "(")
                        {
                            // The version text runs from index 2 up to two characters before ")".
                            // Anything starting two characters after ")" is added as the release
                            // text, and a header that ends right after ")" gets no release part.
                            if (line.Length > line.IndexOf(")") + 2)
                            line = "Version " + line.Substring(2, line.IndexOf(")") - 3) + "  Released on " + line.Substring(line.IndexOf(")") + 2);
                            else
                                line = "Version " + line.Substring(2, line.IndexOf(")") - 3);
                        }
                        else
                        {
                            // Keeps what follows the first ">" and the character after it. With no
                            // ">", IndexOf gives -1, so only the first character is dropped.
                            line = "\t" + line.Substring(line.IndexOf(">") + 2);
                        }

                        // Separators go only between entries, so the box never starts with a blank
                        // line.
                        if (txtHistory.Text.Length > 0)
                            txtHistory.AppendText(Environment.NewLine);

                        txtHistory.AppendText(line);

                    }
                }
            }
            catch (Exception ex)
            {            
                // Let the user know what went wrong.
                txtHistory.AppendText("The file could not be read:");
                
                txtHistory.AppendText(ex.Message);
            }
        }

        private void FrmProjectHistory_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            txtHistory = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // txtHistory
            // 
            txtHistory.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtHistory.Location = new System.Drawing.Point(12, 29);
            txtHistory.Multiline = true;
            txtHistory.Name = "txtHistory";
            txtHistory.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtHistory.Size = new System.Drawing.Size(850, 360);
            txtHistory.TabIndex = 0;
            txtHistory.WordWrap = false;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(157, 18);
            label1.TabIndex = 1;
            label1.Text = "Versions and Changes";
            // 
            // FrmProjectHistory
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(874, 401);
            Controls.Add(label1);
            Controls.Add(txtHistory);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmProjectHistory";
            Text = "Project History";
            Load += new System.EventHandler(FrmProjectHistory_Load);
            HelpRequested += new System.Windows.Forms.HelpEventHandler(FrmProjectHistory_HelpRequested);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
