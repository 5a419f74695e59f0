namespace AlnoLio
{
    partial class UploadData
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
            this.label1 = new System.Windows.Forms.Label();
            this.btn_close = new System.Windows.Forms.Button();
            this.filesLB = new System.Windows.Forms.ListBox();
            this.uploadBtn = new System.Windows.Forms.Button();
            this.uploadallbtn = new System.Windows.Forms.Button();
            this.lbcel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Files";
            // 
            // btn_close
            // 
            this.btn_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_close.Image = global::AlnoLio.Properties.Resources.Close;
            this.btn_close.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_close.Location = new System.Drawing.Point(329, 236);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(140, 52);
            this.btn_close.TabIndex = 3;
            this.btn_close.Text = "Close";
            this.btn_close.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btn_close.UseVisualStyleBackColor = true;
            // 
            // filesLB
            // 
            this.filesLB.FormattingEnabled = true;
            this.filesLB.Location = new System.Drawing.Point(12, 25);
            this.filesLB.Name = "filesLB";
            this.filesLB.Size = new System.Drawing.Size(457, 186);
            this.filesLB.TabIndex = 0;
            // 
            // uploadBtn
            // 
            this.uploadBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uploadBtn.Enabled = false;
            this.uploadBtn.Image = global::AlnoLio.Properties.Resources.One_of_many_parcels_32;
            this.uploadBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.uploadBtn.Location = new System.Drawing.Point(12, 236);
            this.uploadBtn.Name = "uploadBtn";
            this.uploadBtn.Size = new System.Drawing.Size(140, 52);
            this.uploadBtn.TabIndex = 2;
            this.uploadBtn.Text = "Release new files only";
            this.uploadBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.uploadBtn.UseVisualStyleBackColor = true;
            this.uploadBtn.Click += new System.EventHandler(this.uploadBtn_Click);
            // 
            // uploadallbtn
            // 
            this.uploadallbtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uploadallbtn.Enabled = false;
            this.uploadallbtn.Image = global::AlnoLio.Properties.Resources.Wholesale_quantity_32;
            this.uploadallbtn.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.uploadallbtn.Location = new System.Drawing.Point(158, 236);
            this.uploadallbtn.Name = "uploadallbtn";
            this.uploadallbtn.Size = new System.Drawing.Size(140, 52);
            this.uploadallbtn.TabIndex = 4;
            this.uploadallbtn.Text = "Release all files";
            this.uploadallbtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.uploadallbtn.UseVisualStyleBackColor = true;
            this.uploadallbtn.Click += new System.EventHandler(this.uploadallbtn_Click);
            // 
            // lbcel
            // 
            this.lbcel.Location = new System.Drawing.Point(15, 216);
            this.lbcel.Name = "lbcel";
            this.lbcel.Size = new System.Drawing.Size(454, 13);
            this.lbcel.TabIndex = 5;
            this.lbcel.TabStop = true;
            this.lbcel.Text = "c:\\";
            this.lbcel.DoubleClick += new System.EventHandler(this.lbcel_DoubleClick);
            // 
            // UploadData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 300);
            this.Controls.Add(this.lbcel);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.uploadBtn);
            this.Controls.Add(this.uploadallbtn);
            this.Controls.Add(this.filesLB);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UploadData";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Release of documents";
            this.Load += new System.EventHandler(this.UploadData_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.ListBox filesLB;
        private System.Windows.Forms.Button uploadBtn;
        private System.Windows.Forms.Button uploadallbtn;
        private System.Windows.Forms.LinkLabel lbcel;
    }
}
