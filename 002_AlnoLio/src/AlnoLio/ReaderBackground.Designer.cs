namespace AlnoLio
{
    partial class ReaderBackground
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grbox = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.qlabel = new System.Windows.Forms.Label();
            this.btn_halt = new System.Windows.Forms.Button();
            this.grbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // grbox
            // 
            this.grbox.Controls.Add(this.label1);
            this.grbox.Controls.Add(this.qlabel);
            this.grbox.Location = new System.Drawing.Point(4, 2);
            this.grbox.Name = "grbox";
            this.grbox.Size = new System.Drawing.Size(120, 80);
            this.grbox.TabIndex = 0;
            this.grbox.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Pages in queue:";
            // 
            // qlabel
            // 
            this.qlabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.qlabel.Location = new System.Drawing.Point(16, 38);
            this.qlabel.Name = "qlabel";
            this.qlabel.Size = new System.Drawing.Size(81, 27);
            this.qlabel.TabIndex = 1;
            this.qlabel.Text = "0";
            this.qlabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.qlabel.Click += new System.EventHandler(this.qlabel_Click);
            // 
            // btn_halt
            // 
            this.btn_halt.Location = new System.Drawing.Point(637, 261);
            this.btn_halt.Name = "btn_halt";
            this.btn_halt.Size = new System.Drawing.Size(137, 49);
            this.btn_halt.TabIndex = 1;
            this.btn_halt.Text = "Bezárás";
            this.btn_halt.UseVisualStyleBackColor = true;
            this.btn_halt.Click += new System.EventHandler(this.btn_halt_Click);
            // 
            // ReaderBackground
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(120, 77);
            this.ControlBox = false;
            this.Controls.Add(this.btn_halt);
            this.Controls.Add(this.grbox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReaderBackground";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Detect barcodes";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReaderBackground_FormClosing);
            this.Shown += new System.EventHandler(this.ReaderBackground_Shown);
            this.grbox.ResumeLayout(false);
            this.grbox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grbox;
        private System.Windows.Forms.Button btn_halt;
        private System.Windows.Forms.Label qlabel;
        private System.Windows.Forms.Label label1;
    }
}
