namespace EdiComplianceEditor
{
    partial class WarningSuppression
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.CodeChbx = new System.Windows.Forms.CheckBox();
            this.RemoveAllBtn = new System.Windows.Forms.Button();
            this.RemoveCodeBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.CodeLbx = new System.Windows.Forms.ListBox();
            this.CodeTbx = new System.Windows.Forms.TextBox();
            this.AddCodeBtn = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.CodeChbx);
            this.groupBox7.Controls.Add(this.RemoveAllBtn);
            this.groupBox7.Controls.Add(this.RemoveCodeBtn);
            this.groupBox7.Controls.Add(this.label2);
            this.groupBox7.Controls.Add(this.CodeLbx);
            this.groupBox7.Controls.Add(this.CodeTbx);
            this.groupBox7.Controls.Add(this.AddCodeBtn);
            this.groupBox7.Location = new System.Drawing.Point(12, 12);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(220, 489);
            this.groupBox7.TabIndex = 14;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Compliance checking settings";
            // 
            // CodeChbx
            // 
            this.CodeChbx.AutoSize = true;
            this.CodeChbx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CodeChbx.Location = new System.Drawing.Point(6, 21);
            this.CodeChbx.Name = "CodeChbx";
            this.CodeChbx.Size = new System.Drawing.Size(199, 24);
            this.CodeChbx.TabIndex = 12;
            this.CodeChbx.Text = "Ignore specific codes?";
            this.CodeChbx.UseVisualStyleBackColor = true;
            // 
            // RemoveAllBtn
            // 
            this.RemoveAllBtn.Font = new System.Drawing.Font("Arial", 9.75F);
            this.RemoveAllBtn.Location = new System.Drawing.Point(120, 459);
            this.RemoveAllBtn.Name = "RemoveAllBtn";
            this.RemoveAllBtn.Size = new System.Drawing.Size(94, 24);
            this.RemoveAllBtn.TabIndex = 11;
            this.RemoveAllBtn.Text = "Remove All";
            this.RemoveAllBtn.UseVisualStyleBackColor = true;
            this.RemoveAllBtn.Click += new System.EventHandler(this.RemoveAllBtn_Click);
            // 
            // RemoveCodeBtn
            // 
            this.RemoveCodeBtn.Font = new System.Drawing.Font("Arial", 9.75F);
            this.RemoveCodeBtn.Location = new System.Drawing.Point(6, 459);
            this.RemoveCodeBtn.Name = "RemoveCodeBtn";
            this.RemoveCodeBtn.Size = new System.Drawing.Size(108, 24);
            this.RemoveCodeBtn.TabIndex = 10;
            this.RemoveCodeBtn.Text = "Remove";
            this.RemoveCodeBtn.UseVisualStyleBackColor = true;
            this.RemoveCodeBtn.Click += new System.EventHandler(this.RemoveCodeBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(6, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(132, 20);
            this.label2.TabIndex = 9;
            this.label2.Text = "Codes to ignore:";
            // 
            // CodeLbx
            // 
            this.CodeLbx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CodeLbx.FormattingEnabled = true;
            this.CodeLbx.ItemHeight = 20;
            this.CodeLbx.Location = new System.Drawing.Point(6, 70);
            this.CodeLbx.Name = "CodeLbx";
            this.CodeLbx.Size = new System.Drawing.Size(208, 344);
            this.CodeLbx.TabIndex = 8;
            // 
            // CodeTbx
            // 
            this.CodeTbx.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CodeTbx.Location = new System.Drawing.Point(6, 431);
            this.CodeTbx.Name = "CodeTbx";
            this.CodeTbx.Size = new System.Drawing.Size(113, 26);
            this.CodeTbx.TabIndex = 7;
            // 
            // AddCodeBtn
            // 
            this.AddCodeBtn.Font = new System.Drawing.Font("Arial", 9.75F);
            this.AddCodeBtn.Location = new System.Drawing.Point(125, 429);
            this.AddCodeBtn.Name = "AddCodeBtn";
            this.AddCodeBtn.Size = new System.Drawing.Size(89, 24);
            this.AddCodeBtn.TabIndex = 6;
            this.AddCodeBtn.Text = "Add";
            this.AddCodeBtn.UseVisualStyleBackColor = true;
            this.AddCodeBtn.Click += new System.EventHandler(this.AddCodeBtn_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnCancel.Location = new System.Drawing.Point(12, 507);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(95, 30);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.Location = new System.Drawing.Point(137, 507);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(95, 30);
            this.btnSave.TabIndex = 12;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // WarningSuppression
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(244, 551);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WarningSuppression";
            this.Text = "Warning Suppression";
            this.Load += new System.EventHandler(this.WarningSuppression_Load);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.CheckBox CodeChbx;
        private System.Windows.Forms.Button RemoveAllBtn;
        private System.Windows.Forms.Button RemoveCodeBtn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox CodeLbx;
        private System.Windows.Forms.TextBox CodeTbx;
        private System.Windows.Forms.Button AddCodeBtn;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSave;
    }
}
