/*
 * A progress dialog that can show either a percentage or a done/total count, with a label that
 * estimates the time left. Both ReportProgress overloads return at once while the bar is in
 * Marquee style, which the constructor sets, so the form shows only the animated bar unless the
 * style is changed. Otherwise the first report records the start time. For the next ten seconds
 * the label shows "estimating" followed by one dot per elapsed second, and after that it projects
 * the remaining time from the average rate so far. All UI work goes through Invoke, and SafeClose
 * closes the form the same way.
 */
using EdiComplianceEditor.Classes;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace EdiComplianceEditor
{
    public class LoadingScreenIndefinite : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.HelpProvider helpProvider1;

        /// <summary>
        /// DateTime.MinValue means no report has arrived yet. The first report that gets past the
        /// Marquee check replaces it with the current time.
        /// </summary>
        DateTime start = DateTime.MinValue;
        
        public LoadingScreenIndefinite(ComplianceChecker checker)
        {
            InitializeComponent();
            this.TopMost = true;

            this.StartPosition = FormStartPosition.CenterScreen;
            start = DateTime.MinValue;
            this.progressBar1.Style = ProgressBarStyle.Marquee;
            this.progressBar1.MarqueeAnimationSpeed = 30;
            this.progressBar1.Maximum = 100;
            Application.EnableVisualStyles();
        }

        public void ReportProgress(int percent)
        {
            if (progressBar1.Style == ProgressBarStyle.Marquee)
                return;

            if (start == DateTime.MinValue)
                start = DateTime.Now;
            try
            {
                // During the first ten seconds only dots are shown. The Seconds part of the
                // elapsed time is 0 to 9 here, so 4.7 s gives four dots.
                if (start.AddSeconds(10) > DateTime.Now)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        // The count overload may have set another maximum, so it is put back to
                        // 100 before a percentage is assigned.
                        if (progressBar1.Maximum != 100)
                            progressBar1.Maximum = 100;
                        progressBar1.Value = percent;

                        label1.Text = string.Format("Running compliance checking and generating reports... {0}% ; estimating time left{1}", percent, new string(Enumerable.Repeat('.', (DateTime.Now - start).Seconds).ToArray()));

                    }));
                }
                else
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        progressBar1.Value = percent;
                        // Time left is (100 - percent) divided by the percent per second. For
                        // example, 25% after 20 s is 1.25%/s, and 75 / 1.25 gives 60 s, shown as "1
                        // minutes 0 seconds".
                        int estimated = (int)((100 - percent) / ((double)percent / (DateTime.Now - start).TotalSeconds));
                        string estimatedStr;
                        if (estimated >= 60)
                            estimatedStr = string.Format("{0} minutes {1} seconds", estimated / 60, estimated % 60);
                        else
                            estimatedStr = string.Format("{0} seconds", estimated);

                        label1.Text = string.Format("Running compliance checking and generating reports... {0}% ; estimated time left {1}", percent, estimatedStr);
                    }));
                }
            }
            catch
            {
                // Exceptions from Invoke, including an out-of-range Value raised on the UI thread,
                // end the report silently.
                return;
            }
        }

        /// <summary>
        /// This is the count-based variant: done of total items are finished, and total becomes the
        /// bar maximum.
        /// </summary>
        public void ReportProgress(int done, int total)
        {
            if (progressBar1.Style == ProgressBarStyle.Marquee)
                return;

            if (start == DateTime.MinValue)
                start = DateTime.Now;
            try
            {
                // This is the same ten-second dot phase as in the percentage overload, showing
                // done/total instead of a percentage.
                if (start.AddSeconds(10) > DateTime.Now)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        // Maximum is set before Value, so done is checked against the new total.
                        if (progressBar1.Maximum != total)
                            progressBar1.Maximum = total;
                        progressBar1.Value = done;
                        label1.Text = string.Format("Running compliance checking and generating reports.. ({0}/{1}); estimating time left{2}", done, total, new string(Enumerable.Repeat('.', (DateTime.Now - start).Seconds).ToArray()));
                    }));
                }
                else
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        if (progressBar1.Maximum != total)
                            progressBar1.Maximum = total;
                        // Time left is (total - done) divided by items per second, plus a fixed 5 s.
                        // For example, 30 of 120 after 15 s is 2/s, and 90 / 2 + 5 gives 50 s.
                        int estimated = (int)((total - done) / ((double)done / (DateTime.Now - start).TotalSeconds)) + 5;

                        string estimatedStr;
                        if (estimated >= 60)
                            estimatedStr = string.Format("{0} minutes {1} seconds", estimated / 60, estimated % 60);
                        else
                            estimatedStr = string.Format("{0} seconds", estimated);

                        // Value is assigned after Maximum has been matched to total, so any done
                        // up to total fits the bar.
                        progressBar1.Value = done;
                        label1.Text = string.Format("Running compliance checking and generating reports... ({0}/{1}); estimated time left {2}", done, total, estimatedStr);
                    }));
                }
            }
            catch
            {
                // As in the percentage overload, any failure just skips this report.
                return;
            }
        }

        public void SafeClose()
        {
            try
            {
                // Close runs on the UI thread, and if Invoke fails, the exception is discarded.
                this.Invoke(new MethodInvoker(() =>
                {
                    this.Close();
                }));
            }
            catch
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The help provider points at a .chm file in the startup folder, and the
        /// bar starts in Marquee style here as well as in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            progressBar1 = new System.Windows.Forms.ProgressBar();
            label1 = new System.Windows.Forms.Label();
            helpProvider1 = new System.Windows.Forms.HelpProvider();
            SuspendLayout();
            // 
            // progressBar1
            // 
            progressBar1.Location = new System.Drawing.Point(12, 52);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(776, 23);
            progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(9, 24);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(309, 15);
            label1.TabIndex = 1;
            label1.Text = "Running compliance checking and generating reports...";
            // 
            // helpProvider1
            // 
            helpProvider1.HelpNamespace = System.IO.Path.Combine(Application.StartupPath, "HIPAAComplianceEditor.chm");
            // 
            // LoadingScreenIndefinite
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 102);
            Controls.Add(label1);
            Controls.Add(progressBar1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LoadingScreenIndefinite";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Processing...";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
