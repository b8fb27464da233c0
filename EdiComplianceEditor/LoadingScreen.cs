/*
 * A fixed-size dialog that counts finished tasks against a total given at construction, filling a
 * continuous progress bar and showing "done/total" in its label. Callers report one finished task
 * per ReportProgress call and call SafeClose at the end. Both methods marshal onto the form's UI
 * thread with Invoke and discard any exception.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace EdiComplianceEditor
{
    public class LoadingScreen : Form
    {
        int tasksCount;
        /// <summary>
        /// Starts at 0 and is changed only inside the Invoke delegate of ReportProgress.
        /// </summary>
        int finishedCount;
        object _lock;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;

        public LoadingScreen(int tasksCount)
        {
            InitializeComponent();
            this.tasksCount = tasksCount;

            progressBar1.Maximum = tasksCount;
            progressBar1.Value = finishedCount;

            this.TopMost = true;

            this.StartPosition = FormStartPosition.CenterScreen;
            _lock = new object();
        }

        public void ReportProgress()
        {
            // The lock makes concurrent callers take turns, and the increment itself runs on the
            // UI thread.
            lock (_lock)
            {
                try
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        progressBar1.Value = ++finishedCount;
                        label1.Text = string.Format("Running compliance checking and generating reports... ({0}/{1})", finishedCount, tasksCount);
                    }));
                }
                catch
                {

                }
            }
        }

        public void SafeClose()
        {
            try
            {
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

        private void InitializeComponent()
        {
            progressBar1 = new System.Windows.Forms.ProgressBar();
            label1 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // progressBar1
            // 
            progressBar1.Location = new System.Drawing.Point(12, 52);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(776, 23);
            progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(266, 25);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(309, 15);
            label1.TabIndex = 1;
            label1.Text = "Running compliance checking and generating reports...";
            // 
            // LoadingScreen
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 102);
            Controls.Add(label1);
            Controls.Add(progressBar1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LoadingScreen";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Processing...";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
