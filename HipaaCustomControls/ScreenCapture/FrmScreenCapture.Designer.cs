namespace HipaaCustomControls.ScreenCapture
{
    partial class FrmScreenCapture
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _capture.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnRedArrow = new System.Windows.Forms.ToolStripButton();
            this.btnRedMarker = new System.Windows.Forms.ToolStripButton();
            this.btnYellowHighlighter = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnHelp = new System.Windows.Forms.ToolStripButton();
            this.panelCapture = new System.Windows.Forms.Panel();
            this.picCapture = new System.Windows.Forms.PictureBox();
            this.toolStrip.SuspendLayout();
            this.panelCapture.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picCapture)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRedArrow,
            this.btnRedMarker,
            this.btnYellowHighlighter,
            this.toolStripSeparator,
            this.btnSave,
            this.btnHelp});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(800, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // btnRedArrow
            // 
            this.btnRedArrow.Checked = true;
            this.btnRedArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRedArrow.Name = "btnRedArrow";
            this.btnRedArrow.Text = "Red arrow";
            this.btnRedArrow.Click += new System.EventHandler(this.btnDrawingMode_Click);
            // 
            // btnRedMarker
            // 
            this.btnRedMarker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRedMarker.Name = "btnRedMarker";
            this.btnRedMarker.Text = "Red marker";
            this.btnRedMarker.Click += new System.EventHandler(this.btnDrawingMode_Click);
            // 
            // btnYellowHighlighter
            // 
            this.btnYellowHighlighter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnYellowHighlighter.Name = "btnYellowHighlighter";
            this.btnYellowHighlighter.Text = "Yellow highlighter";
            this.btnYellowHighlighter.Click += new System.EventHandler(this.btnDrawingMode_Click);
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "Save...";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // panelCapture
            // 
            this.panelCapture.AutoScroll = true;
            this.panelCapture.Controls.Add(this.picCapture);
            this.panelCapture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCapture.Location = new System.Drawing.Point(0, 25);
            this.panelCapture.Name = "panelCapture";
            this.panelCapture.Size = new System.Drawing.Size(800, 575);
            this.panelCapture.TabIndex = 1;
            // 
            // picCapture
            // 
            this.picCapture.Cursor = System.Windows.Forms.Cursors.Cross;
            this.picCapture.Location = new System.Drawing.Point(0, 0);
            this.picCapture.Name = "picCapture";
            this.picCapture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picCapture.TabIndex = 0;
            this.picCapture.TabStop = false;
            this.picCapture.Paint += new System.Windows.Forms.PaintEventHandler(this.picCapture_Paint);
            this.picCapture.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picCapture_MouseDown);
            this.picCapture.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picCapture_MouseMove);
            this.picCapture.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picCapture_MouseUp);
            // 
            // FrmScreenCapture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.panelCapture);
            this.Controls.Add(this.toolStrip);
            this.Name = "FrmScreenCapture";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Screen Capture";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.panelCapture.ResumeLayout(false);
            this.panelCapture.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picCapture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnRedArrow;
        private System.Windows.Forms.ToolStripButton btnRedMarker;
        private System.Windows.Forms.ToolStripButton btnYellowHighlighter;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton btnSave;
        private System.Windows.Forms.ToolStripButton btnHelp;
        private System.Windows.Forms.Panel panelCapture;
        private System.Windows.Forms.PictureBox picCapture;
    }
}
