/*
 * The main window ties the scanner, job and profile pickers to a work folder of batch subfolders
 * and to the pages of the one batch that is active. On load it fills the scanners, reads the job
 * list from the XML beside the program, lists the profile files and batch folders, and reopens the
 * last used batch if its folder still exists. aktivmappa is the shared state: scan, build, new
 * document and release each check it through vanaktiv first, and aktivbeallit is the one place
 * that changes it, stores it as LastUsedFolder and refreshes the page list. Scanner and profile
 * picks go into the settings as they change, and the settings are saved when the batch changes and
 * when the form closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using ValmeRo;
using Vintasoft.Imaging;
using Vintasoft.Imaging.Codecs.ImageFiles.Tiff;

namespace AlnoLio
{
    /// <summary>
    /// ScanStation's main window: scanner, job and profile choice, the batches of the station's
    /// work folder, the pages of the active batch, and the dialogs that scan, build documents and
    /// release them.
    /// </summary>
    public class mainfrm : Form
    {
        /// <summary>
        /// The jobs file beside the exe: a serialized list of Job, its properties as element names.
        /// </summary>
        public const string _jobsfile = "jobs.xml";

        /// <summary>
        /// Replaced as a whole by the deserialized list in mainfrm_Load; cbJob holds these same Job
        /// objects, so aktjob returns one of them.
        /// </summary>
        private List<Job> jobok = new List<Job>();
        private string profilmappa;
        private string munkamappa;
        /// <summary>
        /// The active batch folder, without a trailing separator; empty when none is open.
        /// </summary>
        private string aktivmappa = "";

        public mainfrm()
        {
            InitializeComponent();
            // Trailing separators are trimmed so the folders join cleanly with Path.Combine;
            // btnDeleteBatch compares a Path.Combine result with aktivmappa as plain strings, so
            // both must be built the same way.
            profilmappa = CymemexSysControl.SubFolderMaker("", ImageCommons._capturestation, "Profiles").TrimEnd('\\', '/');
            munkamappa = CymemexSysControl.SubFolderMaker("", ImageCommons._capturestation, "Batches").TrimEnd('\\', '/');
        }

        private Job aktjob
        {
            // Null while nothing is selected, for example when jobs.xml holds no job.
            get { return (Job)cbJob.SelectedItem; }
        }

        private string aktszkenner
        {
            // Convert.ToString gives an empty string, not null, when nothing is selected.
            get { return Convert.ToString(cbScanner.SelectedItem); }
        }

        private void mainfrm_Load(object sender, EventArgs e)
        {
            new ImageScanPro().fillscanners(cbScanner, Properties.Settings.Default.LastUsedScanner);
            // With no scanner found, a placeholder entry keeps the combo selectable; btnScan_Click
            // refuses to scan while that entry is chosen.
            if (cbScanner.Items.Count == 0)
            {
                cbScanner.Items.Add(ImageCommons._nincsszkenner);
            }
            if (cbScanner.SelectedIndex < 0)
            {
                cbScanner.SelectedIndex = 0;
            }

            string jobsfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _jobsfile);
            // A missing or unreadable jobs.xml throws here, out of the Load handler.
            using (FileStream fs = File.OpenRead(jobsfile))
            {
                jobok = (List<Job>)new XmlSerializer(typeof(List<Job>)).Deserialize(fs);
            }
            cbJob.Items.AddRange(jobok.ToArray());
            // A job flagged default wins, else the first job; with an empty list nothing is
            // selected.
            cbJob.SelectedItem = jobok.FirstOrDefault(j => j.@default) ?? jobok.FirstOrDefault();

            profilokfeltolt(Properties.Settings.Default.LastUsedProfile);
            kotegekfeltolt();
            string utolso = Properties.Settings.Default.LastUsedFolder;
            // LastUsedFolder is a full path and is reopened only if the folder still exists; an
            // empty value, saved when the batch was closed or deleted, opens nothing.
            if (utolso.Length > 0 && Directory.Exists(utolso))
            {
                aktivbeallit(utolso);
            }
        }

        private void profilokfeltolt(string kijelol)
        {
            cbProfile.Items.Clear();
            // This entry is always first, so the combo has something to select even when the
            // profile folder has no .ocf files.
            cbProfile.Items.Add(ImageCommons._kotegtipusalapu);
            // Each profile appears under its file name without extension; all files share one
            // folder, so sorting by full path sorts them by name.
            foreach (string f in Directory.GetFiles(profilmappa, "*.ocf").OrderBy(f => f))
            {
                cbProfile.Items.Add(Path.GetFileNameWithoutExtension(f));
            }
            // A name not in the list leaves SelectedIndex at -1, which the next lines turn into
            // entry 0; for example, once A.ocf is deleted, a remembered "A" falls back to the
            // first entry.
            cbProfile.SelectedItem = kijelol;
            if (cbProfile.SelectedIndex < 0)
            {
                cbProfile.SelectedIndex = 0;
            }
        }

        private void kotegekfeltolt()
        {
            lbBatches.Items.Clear();
            // Batches created by btnNewBatch_Click start with a zero-padded timestamp, so this
            // sort lists them oldest first.
            foreach (string d in Directory.GetDirectories(munkamappa).OrderBy(d => d))
            {
                lbBatches.Items.Add(Path.GetFileName(d));
            }
        }

        private void aktivbeallit(string mappa)
        {
            // An empty path closes the batch: the label shows "-", oldalakfeltolt clears the list,
            // and the empty value is saved so no batch reopens on the next start.
            aktivmappa = mappa;
            Properties.Settings.Default.LastUsedFolder = mappa;
            Properties.Settings.Default.Save();
            lbActive.Text = mappa.Length > 0 ? Path.GetFileName(mappa) : "-";
            oldalakfeltolt();
        }

        /// <summary>
        /// The scanned pages of the active batch, each with the barcode its .txt holds.
        /// </summary>
        private void oldalakfeltolt()
        {
            lvPages.Items.Clear();
            if (aktivmappa.Length == 0)
            {
                return;
            }
            // Only SCN*.tif files count as pages; the name order set here is also the order
            // btnBuild_Click uses to group pages.
            foreach (string f in Directory.GetFiles(aktivmappa, "SCN*.tif").OrderBy(f => f))
            {
                lvPages.Items.Add(new ListViewItem(new[] { Path.GetFileName(f), vonalkod(f) }));
            }
        }

        private static string vonalkod(string oldal)
        {
            // The barcode lives in a sidecar with the page's name and the _txtkit extension; a
            // missing sidecar or one holding only whitespace gives "", which btnBuild_Click treats
            // as a page without a barcode.
            string txt = Path.ChangeExtension(oldal, ImageCommons._txtkit);
            return File.Exists(txt) ? File.ReadAllText(txt).Trim() : "";
        }

        private bool vanaktiv()
        {
            if (aktivmappa.Length == 0)
            {
                MessageBox.Show("Open or create a batch first.", "ScanStation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        private void btnNewBatch_Click(object sender, EventArgs e)
        {
            // The timestamp is zero-padded, so batch folder names sort in creation order in
            // kotegekfeltolt.
            string nev = DateTime.Now.ToString("yyyyMMdd-HHmmss");
            using (ImageScannerProfileName f = new ImageScannerProfileName())
            {
                f.setmode(1942);
                // The name is optional: Cancel or an empty name leaves only the timestamp,
                // otherwise the folder is named timestamp-name.
                if (f.ShowDialog(this) == DialogResult.OK && f.ProfilNeve.Length > 0)
                {
                    nev += "-" + f.ProfilNeve;
                }
            }
            string mappa = Path.Combine(munkamappa, nev);
            Directory.CreateDirectory(mappa);
            // The list is refreshed before the new batch is activated, so the new folder is
            // already listed.
            kotegekfeltolt();
            aktivbeallit(mappa);
        }

        private void btnOpenBatch_Click(object sender, EventArgs e)
        {
            if (lbBatches.SelectedItem != null)
            {
                // The list holds bare folder names; the full path is rebuilt from munkamappa.
                aktivbeallit(Path.Combine(munkamappa, (string)lbBatches.SelectedItem));
            }
        }

        private void btnDeleteBatch_Click(object sender, EventArgs e)
        {
            if (lbBatches.SelectedItem == null)
            {
                return;
            }
            string mappa = Path.Combine(munkamappa, (string)lbBatches.SelectedItem);
            if (MessageBox.Show("Delete the batch " + lbBatches.SelectedItem + " with all its files?", "Delete batch",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The delete is recursive and removes every file of the batch.
                Directory.Delete(mappa, true);
                if (mappa == aktivmappa)
                {
                    // Closing the deleted batch clears aktivmappa and LastUsedFolder, so neither
                    // keeps pointing at a folder that no longer exists.
                    aktivbeallit("");
                }
                kotegekfeltolt();
            }
        }

        private void cbScanner_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only stored here; it is written to disk by the next Settings.Save in aktivbeallit or
            // on close.
            Properties.Settings.Default.LastUsedScanner = aktszkenner;
        }

        private void cbProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            Properties.Settings.Default.LastUsedProfile = Convert.ToString(cbProfile.SelectedItem);
        }

        /// <summary>
        /// Opens ImageScanPro in mode 0 (scan), 1 (new profile) or 2 (modify profile).
        /// </summary>
        private ImageScanPro szkenpro(int mod)
        {
            ImageScanPro isp = new ImageScanPro();
            isp.beallitas(aktszkenner, profilmappa, Convert.ToString(cbProfile.SelectedItem), aktjob, aktivmappa, mod,
                Properties.Settings.Default.MaxTasks, aktjob.prefix, aktjob.prefix, Properties.Settings.Default.TwainTransferMode);
            // Modal: the form has already closed when it is returned but is not yet disposed, so
            // callers can read results such as profilnevelett and must Dispose it themselves.
            isp.ShowDialog(this);
            return isp;
        }

        private void btnNewProfile_Click(object sender, EventArgs e)
        {
            ImageScanPro isp = szkenpro(1);
            // Reloads the profile list and selects the new profile's name; if that name is not in
            // the list, the first entry is selected.
            profilokfeltolt(isp.profilnevelett());
            isp.Dispose();
        }

        private void btnModifyProfile_Click(object sender, EventArgs e)
        {
            ImageScanPro isp = szkenpro(2);
            // The list is reloaded with the current name kept selected.
            profilokfeltolt(Convert.ToString(cbProfile.SelectedItem));
            isp.Dispose();
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            // The placeholder check runs first, so with no scanner the method returns silently,
            // and the "open a batch" message appears only when a scanner exists.
            if (aktszkenner == ImageCommons._nincsszkenner || !vanaktiv())
            {
                return;
            }
            szkenpro(0).Dispose();
            // Refreshed because the scan dialog writes new page files into the active batch.
            oldalakfeltolt();
        }

        /// <summary>
        /// Writes the pages, in order, as one multi-page TIFF: bilevel pages with CCITT Group 4,
        /// others with JPEG.
        /// </summary>
        private static void dokumentumir(string cel, List<string> oldalak)
        {
            // Every page of every source TIFF is appended in the given order; callers always pass
            // at least one page, which Pages[0] below needs.
            using (TiffFile doc = new TiffFile())
            {
                foreach (string oldal in oldalak)
                {
                    using (TiffFile lap = new TiffFile(oldal))
                    {
                        foreach (TiffPage p in lap.Pages)
                        {
                            doc.Pages.Add(p.GetImage());
                        }
                    }
                }
                // The compression is decided from the first page alone and set for the whole file.
                bool bitonal = doc.Pages[0].GetImage().PixelFormat == Vintasoft.Imaging.PixelFormat.Indexed1;
                doc.Pages.EncoderSettings.Compression = bitonal ? TiffCompression.CcittGroup4 : TiffCompression.Jpeg;
                doc.Save(cel);
            }
        }

        private string dokumentumnev(string bc)
        {
            // Two documents with the same barcode map to the same path in the active batch folder.
            return Path.Combine(aktivmappa, bc + ImageCommons._scanveg + ImageCommons._tifkit);
        }

        /// <summary>
        /// A page with a barcode starts a document, the pages after it without one join it; pages
        /// before the first barcode page stay alone.
        /// </summary>
        private void btnBuild_Click(object sender, EventArgs e)
        {
            if (!vanaktiv())
            {
                return;
            }
            List<string> lapok = Directory.GetFiles(aktivmappa, "SCN*.tif").OrderBy(f => f).ToList();
            ProcProgress pp = new ProcProgress();
            pp.Show(this);
            // Max(..., 1) keeps the progress range non-empty when the batch has no pages.
            pp.inipb(0, Math.Max(lapok.Count, 1));
            string bc = null;
            List<string> dok = null;
            // stopkell is checked before each page; DoEvents lets this UI-thread loop repaint the
            // progress form and register its stop request.
            for (int i = 0; i < lapok.Count && !pp.stopkell; i++)
            {
                pp.currpb(i);
                pp.mutatja(Path.GetFileName(lapok[i]));
                Application.DoEvents();
                // Example: pages SCN1 (no barcode), SCN2 (A), SCN3 (none), SCN4 (B). SCN1 comes
                // before any barcode, dok is still null, so it goes into no document; SCN2 starts
                // A and SCN3 joins it; at SCN4, A is written with SCN2 and SCN3 and B starts;
                // after the loop, B is written with SCN4.
                string ujbc = vonalkod(lapok[i]);
                if (ujbc.Length > 0)
                {
                    if (dok != null)
                    {
                        // The previous document is written under its own barcode before bc is
                        // overwritten, so this order matters.
                        dokumentumir(dokumentumnev(bc), dok);
                    }
                    bc = ujbc;
                    dok = new List<string> { lapok[i] };
                }
                else if (dok != null)
                {
                    dok.Add(lapok[i]);
                }
                Application.DoEvents();
            }
            // After a stop, the document being gathered is not written; documents finished earlier
            // remain.
            if (dok != null && !pp.stopkell)
            {
                dokumentumir(dokumentumnev(bc), dok);
            }
            pp.Close();
            pp.Dispose();
        }

        private void btnNewDocument_Click(object sender, EventArgs e)
        {
            if (!vanaktiv() || lvPages.SelectedItems.Count == 0)
            {
                return;
            }
            using (ImageScannerProfileName f = new ImageScannerProfileName())
            {
                f.setmode(2);
                // The dialog receives the active folder with a trailing separator.
                f.pth = CymemexSysControl.PathAddBackslash(aktivmappa);
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    // Each row's Text is the page file name, so joining it to aktivmappa gives the
                    // page path; the pages follow list order.
                    dokumentumir(dokumentumnev(f.ProfilNeve),
                        lvPages.SelectedItems.Cast<ListViewItem>().Select(i => Path.Combine(aktivmappa, i.Text)).ToList());
                }
            }
        }

        private void btnRelease_Click(object sender, EventArgs e)
        {
            if (!vanaktiv())
            {
                return;
            }
            using (UploadData u = new UploadData(aktivmappa, aktjob, null, null, aktjob.prefix, null))
            {
                u.ShowDialog(this);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void mainfrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the scanner and profile picks stored since the last save.
            Properties.Settings.Default.Save();
        }

        #region Windows Form Designer generated code

        private ComboBox cbScanner, cbJob, cbProfile;
        private ListBox lbBatches;
        private ListView lvPages;
        private Label lbActive;
        private Button btnNewProfile, btnModifyProfile, btnNewBatch, btnOpenBatch, btnDeleteBatch;
        private Button btnScan, btnBuild, btnNewDocument, btnRelease, btnExit;

        /// <summary>
        /// Adds the label to the form and returns it, so lbActive can be kept and updated.
        /// </summary>
        private Label felirat(string szoveg, int x, int y)
        {
            Label l = new Label { Text = szoveg, Location = new System.Drawing.Point(x, y), AutoSize = true };
            Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Every button has the same size, shows its image left of its text and gets its click
        /// handler wired here.
        /// </summary>
        private Button gomb(string nev, string szoveg, System.Drawing.Image kep, int x, int y, EventHandler katt)
        {
            Button b = new Button
            {
                Name = nev, Text = szoveg, Image = kep, Location = new System.Drawing.Point(x, y),
                Size = new System.Drawing.Size(130, 32), ImageAlign = System.Drawing.ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText, UseVisualStyleBackColor = true
            };
            b.Click += katt;
            Controls.Add(b);
            return b;
        }

        /// <summary>
        /// The layout is built in code; Load and FormClosing are wired last, so mainfrm_Load runs
        /// only after every control exists. cbJob has no change handler, so only the scanner and
        /// profile picks are remembered.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            felirat("Scanner:", 12, 15);
            cbScanner = new ComboBox { Name = "cbScanner", Location = new System.Drawing.Point(80, 12), Size = new System.Drawing.Size(260, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            cbScanner.SelectedIndexChanged += cbScanner_SelectedIndexChanged;
            felirat("Job:", 12, 45);
            cbJob = new ComboBox { Name = "cbJob", Location = new System.Drawing.Point(80, 42), Size = new System.Drawing.Size(260, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            felirat("Profile:", 12, 75);
            cbProfile = new ComboBox { Name = "cbProfile", Location = new System.Drawing.Point(80, 72), Size = new System.Drawing.Size(260, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            cbProfile.SelectedIndexChanged += cbProfile_SelectedIndexChanged;
            Controls.AddRange(new Control[] { cbScanner, cbJob, cbProfile });
            btnNewProfile = gomb("btnNewProfile", "New profile", Properties.Resources.createnew, 350, 66, btnNewProfile_Click);
            btnModifyProfile = gomb("btnModifyProfile", "Modify profile", Properties.Resources.Gears, 490, 66, btnModifyProfile_Click);

            felirat("Batches:", 12, 110);
            lbBatches = new ListBox { Name = "lbBatches", Location = new System.Drawing.Point(12, 128), Size = new System.Drawing.Size(190, 250) };
            Controls.Add(lbBatches);
            btnNewBatch = gomb("btnNewBatch", "New batch", Properties.Resources.iconfinder_folder_add_61769, 12, 385, btnNewBatch_Click);
            btnOpenBatch = gomb("btnOpenBatch", "Open batch", Properties.Resources.iconfinder_open_61774, 12, 420, btnOpenBatch_Click);
            btnDeleteBatch = gomb("btnDeleteBatch", "Delete batch", Properties.Resources.iconfinder_folder_delete_61770, 12, 455, btnDeleteBatch_Click);

            felirat("Active batch:", 215, 110);
            lbActive = felirat("-", 295, 110);
            lbActive.Name = "lbActive";
            lvPages = new ListView { Name = "lvPages", Location = new System.Drawing.Point(215, 128), Size = new System.Drawing.Size(405, 250), View = View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false };
            lvPages.Columns.Add("Page", 150);
            lvPages.Columns.Add("Barcode", 230);
            Controls.Add(lvPages);
            btnScan = gomb("btnScan", "Scan", Properties.Resources.Scan_image1, 215, 385, btnScan_Click);
            btnBuild = gomb("btnBuild", "Build documents", Properties.Resources.split, 350, 385, btnBuild_Click);
            btnNewDocument = gomb("btnNewDocument", "New document", Properties.Resources.Cut, 485, 385, btnNewDocument_Click);
            btnRelease = gomb("btnRelease", "Release", Properties.Resources.Uploadanimage, 215, 420, btnRelease_Click);
            btnExit = gomb("btnExit", "Exit", Properties.Resources.Exit, 485, 455, btnExit_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 500);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "mainfrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Cymemex DDC ScanStation";
            this.Load += mainfrm_Load;
            this.FormClosing += mainfrm_FormClosing;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
