/*
 * Always-on-top progress window: a caller sets the range with inipb, moves the bar with currpb,
 * shows text with mutatja, and polls stopkell, which the Stop button sets.
 */
using System;
using System.Windows.Forms;

namespace AlnoLio
{
    public class ProcProgress : Form
    {
        System.ComponentModel.IContainer components = null;
        private ProgressBar pb;
        private Label timelabel;
        /// <summary>
        /// After construction only the Stop button sets this flag and nothing resets it, so one
        /// press requests a stop for the rest of the window's life.
        /// </summary>
        public bool stopkell; 

        private Button btnstop;

        public ProcProgress()
    {
      InitializeComponent();
          stopkell= false;
          btnstop.Enabled = true;
        }

        public void inipb(int mini, int maxi)
        {
            pb.Minimum = mini;
            pb.Maximum = maxi;
            pb.Value = pb.Minimum;
            pb.Update();
    }
        public void currpb(int i)
        {
            // The value must lie between the limits given to inipb, or ProgressBar throws.
            pb.Value = i;
        }
        public void mutatja(string szoveg)
    {
      timelabel.Text = szoveg;
      timelabel.Update();
    }

        private void pb_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disables itself so the stop request can be made only once.
        /// </summary>
        private void btnstop_Click(object sender, EventArgs e)
        {
            this.stopkell = true;
            btnstop.Enabled = false;
        }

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
            this.pb = new System.Windows.Forms.ProgressBar();
            this.timelabel = new System.Windows.Forms.Label();
            this.btnstop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pb
            // 
            this.pb.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.pb.Location = new System.Drawing.Point(12, 24);
            this.pb.Name = "pb";
            this.pb.Size = new System.Drawing.Size(455, 23);
            this.pb.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pb.TabIndex = 0;
            this.pb.Click += new System.EventHandler(this.pb_Click);
            // 
            // timelabel
            // 
            this.timelabel.Location = new System.Drawing.Point(12, 57);
            this.timelabel.Name = "timelabel";
            this.timelabel.Size = new System.Drawing.Size(200, 23);
            this.timelabel.TabIndex = 1;
            // 
            // btnstop
            // 
            this.btnstop.Location = new System.Drawing.Point(493, 24);
            this.btnstop.Name = "btnstop";
            this.btnstop.Size = new System.Drawing.Size(75, 23);
            this.btnstop.TabIndex = 2;
            this.btnstop.Text = "Stop";
            this.btnstop.UseVisualStyleBackColor = true;
            this.btnstop.Click += new System.EventHandler(this.btnstop_Click);
            // 
            // ProcProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(585, 69);
            this.ControlBox = false;
            this.Controls.Add(this.btnstop);
            this.Controls.Add(this.timelabel);
            this.Controls.Add(this.pb);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Build output documents";
            this.TopMost = true;
            this.ResumeLayout(false);
    }
    #endregion

  }
}
