/*
 * Dialog that asks for one alphanumeric name and is reused in three modes: new profile name,
 * barcode of a new document, or an optional addendum to a batch name. The caller sets pth and
 * calls setmode before showing it. The mode decides both the captions and which file under pth
 * must not already exist. On OK the trimmed text is placed in ProfilNeve and the dialog returns
 * OK. Cancel (or Skip) returns Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

namespace AlnoLio
{
    public class ImageScannerProfileName : Form
    {
        /// <summary>
        /// Any value other than these three leaves the designer captions in place and skips the
        /// file-existence check.
        /// </summary>
        int xmode; //1 = profile; 2=document; 1942=batch name addendum
      

        public string ProfilNeve { get; set; }          //profile name
        public string pth { get; set; }                 //profile path


        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox textprofil;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// In mode 1942 the cancel button becomes "Skip" with a forward arrow, since the addendum
        /// may be left out.
        /// </summary>
        private void feliratok()        //captions
        {
            if (xmode==1)
            {
                this.Text = "New profile name";
                label1.Text = "Profile name: ";
                buttonCancel.Text = "Cancel";
                buttonCancel.Image = Properties.Resources.Cancel;
            }

            if (xmode == 2)
            {
                this.Text = "New document";
                label1.Text = "Barcode: ";
                buttonCancel.Text = "Cancel";
                buttonCancel.Image = Properties.Resources.Cancel;
            }

            if (xmode==1942)
            {
                this.Text = "Addendum to the batch name";
                label1.Text = "Optional addendum: ";
                buttonCancel.Text = "Skip";
                buttonCancel.Image = Properties.Resources.Forward;
            }

        }
        
        public void setmode(int i)      //save the specified opening mode
        {
            xmode = i;
            feliratok();            //change captions as appropriate
        }
        /// <summary>
        /// Runs feliratok after InitializeComponent, because it writes to the controls created
        /// there and replaces the designer caption "Mégsem". Profile mode is the default.
        /// </summary>
        public ImageScannerProfileName()
        {
            InitializeComponent();
            xmode = 1;
            feliratok();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            bool ervenyes;
            string szoveg = "";

            ervenyes=true;

            // Only ASCII letters and digits pass: "abc-1" fails, "Abc12" passes. The empty string
            // also matches here.
            Regex r = new Regex("^[a-zA-Z0-9]*$");
            if (!r.IsMatch(textprofil.Text))     //allowed characters
            {
                ervenyes = false;
            }
            if (ervenyes)
            {
                try
                {
                    // The FileInfo is built only to see whether the constructor throws. Empty text
                    // throws here and is rejected.
                    FileInfo fi = new FileInfo(textprofil.Text);
                }
                catch (Exception)
                {
                    ervenyes = false;
                }

            }
            if (ervenyes)      //the profile file name
            {
                // pth is joined as-is, so it needs a trailing separator. With pth "C:\p\" and text
                // "abc", mode 1 checks C:\p\abc.ocf and mode 2 checks C:\p\abc-scan.tif.
                if (xmode == 1)
                {
                    szoveg = pth + textprofil.Text + ".ocf";
                }
                if (xmode == 2)
                {
                    szoveg = pth + textprofil.Text + "-scan.tif";
                }

                if ((System.IO.File.Exists(szoveg)) && (xmode != 1942))
                {
                    ervenyes = false;
                }
            }
            if (ervenyes)     //the profile is OK
            {
                ProfilNeve = textprofil.Text.Trim();
                DialogResult = DialogResult.OK;
                Close();
            }
            else     //error
            {
                // Only modes 1 and 2 show a message. In mode 1942 a rejected entry just leaves the
                // dialog open.
                if (xmode == 1)
                {
                    MessageBox.Show("Invalid profilname or the profile exists.",
                     "Error",
                     MessageBoxButtons.OK,
                     MessageBoxIcon.Error);
                }

                if (xmode == 2)
                {
                    MessageBox.Show("Illegal barcode or the image file exists!",
                 "Error",
                 MessageBoxButtons.OK,
                 MessageBoxIcon.Error);
                }

            }

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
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
        /// textprofil.MaxLength caps input at 20 characters.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            textprofil = new TextBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(16, 24);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(68, 13);
            label1.TabIndex = 0;
            label1.Text = "Profile name:";
            // 
            // textprofil
            // 
            textprofil.Location = new System.Drawing.Point(20, 41);
            textprofil.MaxLength = 20;
            textprofil.Name = "textprofil";
            textprofil.Size = new System.Drawing.Size(215, 20);
            textprofil.TabIndex = 1;
            // 
            // buttonOK
            // 
            buttonOK.Image = Properties.Resources.Ok;
            buttonOK.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            buttonOK.Location = new System.Drawing.Point(19, 83);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(140, 52);
            buttonOK.TabIndex = 2;
            buttonOK.Text = "OK";
            buttonOK.TextImageRelation = TextImageRelation.ImageBeforeText;
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Image = Properties.Resources.Cancel;
            buttonCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            buttonCancel.Location = new System.Drawing.Point(193, 83);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(140, 52);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Mégsem";
            buttonCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // ImageScannerProfileName
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(345, 147);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Controls.Add(textprofil);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ImageScannerProfileName";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "New scanner profile";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
