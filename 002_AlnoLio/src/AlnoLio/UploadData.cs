/*
 * Releases scanned pages. On load it lists the *-scan.tif files in aktivmappa, and each button
 * passes that list to feltoltws. For each name starting with the prefix, feltoltws copies the file
 * to the job's destination folder as <barcode>.tif and writes <barcode>.xml with job and page
 * data. It then creates an empty .snt marker beside the original. The new-files-only button skips
 * names that already have a marker. The dialog stays open if a name was skipped for a marker or
 * the prefix, or failed, and the last error message is shown.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Vintasoft.Imaging;



namespace AlnoLio
{
    public partial class UploadData : Form
    {
        static readonly Logger logger = LogManager.GetLogger("ODDCScanStation");
        string aktivmappa;
        string prfxeles;
        Job actualJob;
        /// <summary>
        /// Only _prfeles is kept, as the prefix that both release buttons pass to feltoltws.
        /// </summary>
        public UploadData(string aktivmappa, Job actualJob, string _wseles, string _wsteszt, string _prfeles, string _prfxteszt)
        {
            this.actualJob = actualJob;
            this.aktivmappa = aktivmappa;
            prfxeles = _prfeles;
            InitializeComponent();
        }

        private void UploadData_Load(object sender, EventArgs e)
        {
            // The fallback to My Documents is written into actualJob itself, so it also holds for
            // later uses of that job.
            if(actualJob.imagedestinationfolder == null || actualJob.imagedestinationfolder.Trim().Length == 0)
            {
                actualJob.imagedestinationfolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            lbcel.Text = actualJob.imagedestinationfolder;
            // Only names are listed, and feltoltws joins them to aktivmappa again. The buttons
            // stay disabled when no file matches.
            string[] files = System.IO.Directory.GetFiles(aktivmappa + "\\", "*-scan.tif");
            if (files.Length != 0)
            {
                foreach (string f in files)
                {
                    filesLB.Items.Add(Path.GetFileName(f));
                }
                uploadBtn.Enabled = true;
                uploadallbtn.Enabled = true;
            }
        }

        /// <summary>
        /// Mode 1 skips files that already have a .snt marker; any other mode takes all of them.
        /// Returns the message of the last failed copy or XML save, or null when none failed.
        /// </summary>
        private string feltoltws(int mode, string pref, string addrURL)
        {
            
            bool benne;
            string snt;
            bool nincsvalasz;
            string resp;
            resp = null;
            benne = true;
            if (actualJob.imagedestinationfolder == null || actualJob.imagedestinationfolder.Trim().Length == 0)
            {
                actualJob.imagedestinationfolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            Dictionary<string, string> adatok = new Dictionary<string, string>();
            nincsvalasz = false;
            List<string> fajllista = filesLB.Items.Cast<string>().ToList();
            foreach (string o in fajllista)
            {
                benne = true;
                // For example, ABC123-scan.tif has the marker ABC123-scan.snt.
                snt = aktivmappa + "\\" + System.IO.Path.GetFileNameWithoutExtension(o) + ".snt";
                //Egyszer elküldött fájlok - csak ez után
                if (((mode == 1) && (System.IO.File.Exists(snt))))
                {
                    benne = false;
                    nincsvalasz = true;

                }
                // IndexOf is culture-sensitive. prefixchecker then also requires the name to be at
                // least two characters longer than the prefix, and a name that fails only that
                // test does not keep the dialog open.
                if ((benne == true) && (o.IndexOf(pref) != 0))
                {
                    benne = false;
                    nincsvalasz = true;
                }
                if (benne == true)
                {
                    benne = ReaderBackground.prefixchecker(o, pref);
                }
                if (benne == true)
                {
                    adatok.Clear();
                    // Barcode is the text before the first hyphen, for example ABC123 from
                    // ABC123-scan.tif. Every listed name ends in -scan.tif, so a hyphen is always
                    // found.
                    string vonalkod = o.Substring(0, o.IndexOf('-'));
                    adatok.Add("Barcode", vonalkod);
                    adatok.Add("JobTitle", actualJob.title);
                    adatok.Add("ScanStation", actualJob.scanstation);
                    adatok.Add("Prefix", actualJob.prefix);
                    adatok.Add("PageCount", getPageCount(aktivmappa + "\\" + o));
                    adatok.Add("PixelType", actualJob.pixeltype.ToString());
                    adatok.Add("Resolution", actualJob.resolution.ToString());
                    adatok.Add("ReleaseFileType", actualJob.releasefiletype.ToString());
                    adatok.Add("DateTimeStamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    adatok.Add("OriginalFileName", o);
                    // File.Copy without overwrite throws when the target exists, so an earlier
                    // copy is deleted first.
                    try
                    {
                        System.IO.File.Delete(actualJob.imagedestinationfolder + "\\" + vonalkod + ".tif");
                    }
                    catch (Exception)
                    {

                    }
                    try
                    {
                        System.IO.File.Copy(aktivmappa + "\\" + o, actualJob.imagedestinationfolder + "\\" + vonalkod + ".tif");
                    }
                    catch (Exception ex)
                    {
                        benne = false;
                        nincsvalasz = true;
                        resp = "Exception: " + ex.Message;
                    }
                    if (benne)
                    {
                        XElement x = new XElement("imagedata", adatok.Select(kv => new XElement(kv.Key, kv.Value)));
                        try
                        {
                            x.Save(actualJob.imagedestinationfolder + "\\" + vonalkod + ".xml");
                        }
                        catch (Exception ex)
                        {
                            benne = false;
                            nincsvalasz = true;
                            resp = "Exception: " + ex.Message;
                        }
                    }
                    if (benne)
                    {
                        // The marker is made only after the copy and the XML both succeed, so in
                        // mode 1 a failed file is still taken next time.
                        System.IO.File.Create(snt).Dispose();
                    }
                }
            }
            // The buttons are disabled and the dialog closes only when nothing was skipped or
            // failed.
            if (nincsvalasz == false)
            {
                uploadBtn.Enabled = false;
                uploadallbtn.Enabled = false;
                this.Close();
            }
            return resp;
        }
        private void uploadBtn_Click(object sender, EventArgs e)
        {
            if (prfxeles != null)
            {
                string resps = feltoltws(1, prfxeles, "");
                if (resps != null)
                {
                    MessageBox.Show(resps, "Releasing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Counts frames with the imaging library's ImageCollection, and returns "1" when the file
        /// cannot be opened.
        /// </summary>
        private string getPageCount(string fileName)
        {
            Int32 count = 1;
            try
            {
                using (ImageCollection imageCollection = new ImageCollection())
                {
                    imageCollection.Add(fileName);
                    count = imageCollection.Count;
                    imageCollection.ClearAndDisposeItems();
                }
                GC.WaitForPendingFinalizers();
            }
            catch (Exception)
            {

            }
            return count.ToString();
        }

        /// <summary>
        /// Creates the destination folder if it is missing, then opens it in Explorer. Quotes in
        /// the path are removed and the whole path is quoted so that spaces survive.
        /// </summary>
        private void lbcel_DoubleClick(object sender, EventArgs e)
        {
            if (!Directory.Exists(actualJob.imagedestinationfolder))
            {
                try
                {
                    Directory.CreateDirectory(actualJob.imagedestinationfolder);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Couldn't create folder: " + actualJob.imagedestinationfolder + "\nMessage: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (Directory.Exists(actualJob.imagedestinationfolder))
            {
                ProcessStartInfo f = new ProcessStartInfo();
                f.FileName = "explorer.exe";
                f.Arguments = "\"" + actualJob.imagedestinationfolder.Replace("\"", "") + "\"";
                f.UseShellExecute = true;
                f.Verb = "open";
                try
                {
                    Process.Start(f);
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Mode 0 releases every listed file, including those that have a marker from an earlier
        /// release.
        /// </summary>
        private void uploadallbtn_Click(object sender, EventArgs e)
        {
            if (prfxeles != null)
            {
                string resps = feltoltws(0, prfxeles, "");
                if (resps != null)
                {
                    MessageBox.Show(resps, "Adatküldés", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
