/*
 * Reads barcodes from scanned TIFF pages in one folder and writes each result beside its image as
 * a .txt file. File names enter a shared queue from a startup scan of SCN*.tif and from a watcher
 * on LastWrite changes of any *.tif. A one-second timer hands queued names to up to four task
 * slots. Each task runs imagetobctxt, which keeps the first Code128 or Code39 value starting with
 * the prefix and writes it cleaned, or writes an empty file. The window shows the waiting count,
 * and closing it stops the watcher and the timer.
 */
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Vintasoft.Barcode;
using Vintasoft.Imaging;

namespace AlnoLio
{
    public partial class ReaderBackground : Form
    {
        /// <summary>
        /// Names of images still waiting, relative to watchpath. Adding and taking go through the
        /// locks in AddScnImage and GetScnImage. The count is also read for display and for
        /// closing.
        /// </summary>
        Queue kepsor = new Queue();
        /// <summary>
        /// Worker slots, where null means free. ATimer_Elapsed starts, clears and refills them, and
        /// GetQLen counts those running.
        /// </summary>
        System.Threading.Tasks.Task munka1 = null;
        System.Threading.Tasks.Task munka2 = null;
        System.Threading.Tasks.Task munka3 = null;
        System.Threading.Tasks.Task munka4 = null;
        /// <summary>
        /// Created in StartTimer. Its Elapsed handler runs on thread-pool threads, not on the UI
        /// thread.
        /// </summary>
        System.Timers.Timer aTimer;
        /// <summary>
        /// Folder with a trailing separator. Workers get watchpath plus a queued name as the full
        /// path.
        /// </summary>
        string watchpath;
        string _prefix;
        string _testprefix;
        System.IO.FileSystemWatcher watcher = null;
        /// <summary>
        /// Slot one is filled whatever this value is. Slots two to four are used only when it is at
        /// least 2, 3 or 4, so values above 4 act as 4.
        /// </summary>
        int maksztask;
        /// <summary>
        /// 1 while a tick runs: a tick that comes while the previous one still runs is skipped, so
        /// only one tick at a time fills the worker slots.
        /// </summary>
        int tickfut = 0;
        int w_x;
        int w_y;
        /// <summary>
        /// spth gets a trailing separator because queued names are later joined to it directly.
        /// readermode 1 queues every existing SCN*.tif at startup, mode 2 queues only those without
        /// a result .txt, and any other value queues none.
        /// </summary>
        public ReaderBackground(string spth, int readermode, int maksztaszk, int win_x, int win_y, string prfx, string testprfx)
        {
            InitializeComponent();
            watchpath = ValmeRo.CymemexSysControl.PathAddBackslash(spth);
            maksztask = maksztaszk;
            _prefix = prfx;
            _testprefix = testprfx;
            w_x = win_x;
            w_y = win_y;
            kepsor = new Queue();
            // The first tick comes 1000 ms later, and a tick that finds the queue empty starts
            // nothing, so names the scan adds afterwards are picked up by later ticks.
            StartTimer(1000);
            munka1 = null;
            munka2 = null;
            munka3 = null;
            munka4 = null;
            if ((readermode == 1) || (readermode == 2))
            {
                filltif(readermode);
            }
            BuildWatcher();
            StartWatcher();
        }
        
        /// <summary>
        /// Queues the names of SCN*.tif files already in watchpath. In mode 2, SCN0001.tif is
        /// skipped when SCN0001.txt already exists there, that is, when its result was already
        /// written.
        /// </summary>
        private void filltif(int readermode)
        {
            int i;
            string kepfajl;
            string txtfajl;
            // Directory.GetFiles throws when watchpath does not exist, and that exception leaves
            // the constructor.
            string[] fajlok = System.IO.Directory.GetFiles(watchpath, "SCN*.tif");
            for (i = 0; i < fajlok.Length; i++)
            {
                kepfajl = fajlok[i];
                if (readermode == 2)
                {
                    txtfajl = System.IO.Path.GetFileNameWithoutExtension(kepfajl);
                    txtfajl += ".txt";
                    if (System.IO.File.Exists(watchpath + txtfajl) == false)
                    {
                        AddScnImage(System.IO.Path.GetFileName(fajlok[i]));
                    }
                }
                if (readermode == 1)
                {
                    AddScnImage(System.IO.Path.GetFileName(fajlok[i]));
                }
            }
        }
        /// <summary>
        /// Returns the waiting names plus the slots whose task is Running at this moment; a task
        /// created but not yet Running is not counted. For example, 3 waiting and 2 running gives
        /// 5.
        /// </summary>
        public int GetQLen()
        {
            int futo = 0;
            if (munka1 != null)
            {
                if (munka1.Status == TaskStatus.Running)
                {
                    futo++;
                }
            }
            if (munka2 != null)
            {
                if (munka2.Status == TaskStatus.Running)
                {
                    futo++;
                }
            }
            if (munka3 != null)
            {
                if (munka3.Status == TaskStatus.Running)
                {
                    futo++;
                }
            }
            if (munka4 != null)
            {
                if (munka4.Status == TaskStatus.Running)
                {
                    futo++;
                }
            }
            return futo + kepsor.Count;
        }

        /// <summary>
        /// AutoReset raises Elapsed every ido milliseconds until StopTimer, each time on a
        /// thread-pool thread, which is why qlabupdate marshals to the UI thread.
        /// </summary>
        private void StartTimer(int ido)
        {
            aTimer = new System.Timers.Timer(ido);
            aTimer.Elapsed += ATimer_Elapsed;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }
        private void StopTimer()
        {
            aTimer.Enabled = false;
            aTimer.Elapsed -= ATimer_Elapsed;
            aTimer.Dispose();
        }
        /// <summary>
        /// Walks the four slots in order. A null slot is filled from the queue. A slot whose task
        /// ran to completion is cleared and refilled in the same tick. A canceled or faulted task
        /// only frees its slot, which is refilled next tick. Each slot starts at most one file per
        /// tick, so at most four files start per second.
        /// </summary>
        private void ATimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            if (System.Threading.Interlocked.Exchange(ref tickfut, 1) == 1)
            {
                return;
            }
            // InditMunka leaves the slot null when the queue is empty, so an idle slot is tried
            // again on every tick.
            if (munka1 == null)
            {
                InditMunka(ref munka1);
            }
            else
            {
                switch (munka1.Status )
                {
                    case TaskStatus.Created:
                    case TaskStatus.WaitingForActivation:
                    case TaskStatus.WaitingToRun:
                    case TaskStatus.Running:
                    case TaskStatus.WaitingForChildrenToComplete:
                        break;
                    case TaskStatus.RanToCompletion:
                        munka1 = null;
                        InditMunka(ref munka1);
                        break;
                    // The file name this task had taken is not queued again.
                    case TaskStatus.Canceled:
                    case TaskStatus.Faulted:
                        munka1 = null;
                        break;
                    default:
                        munka1 = null;
                        break;
                }
            }

            if (munka2 == null)
            {
                if (maksztask >= 2)
                {
                    InditMunka(ref munka2);
                }
            }
            else
            {
                if (maksztask >= 2)
                switch (munka2.Status)
                {
                    case TaskStatus.Created:
                    case TaskStatus.WaitingForActivation:
                    case TaskStatus.WaitingToRun:
                    case TaskStatus.Running:
                    case TaskStatus.WaitingForChildrenToComplete:
                        break;
                    case TaskStatus.RanToCompletion:
                        munka2 = null;
                        InditMunka(ref munka2);
                        break;
                    case TaskStatus.Canceled:
                    case TaskStatus.Faulted:
                        munka2 = null;
                        break;
                    default:
                        munka2 = null;
                        break;
                }
            }

            if (munka3 == null)
            {
                if (maksztask >= 3)
                {
                    InditMunka(ref munka3);
                }
            }
            else
            {
                if (maksztask >= 3)
                switch (munka3.Status)
                {
                    case TaskStatus.Created:
                    case TaskStatus.WaitingForActivation:
                    case TaskStatus.WaitingToRun:
                    case TaskStatus.Running:
                    case TaskStatus.WaitingForChildrenToComplete:
                        break;
                    case TaskStatus.RanToCompletion:
                        munka3 = null;
                        InditMunka(ref munka3);
                        break;
                    case TaskStatus.Canceled:
                    case TaskStatus.Faulted:
                        munka3 = null;
                        break;
                    default:
                        munka3 = null;
                        break;
                }
            }

            if (munka4 == null)
            {
                if (maksztask >= 4)
                {
                    InditMunka(ref munka4);
                }
            }
            else
            {
                if (maksztask >= 4)
                switch (munka4.Status)
                {
                    case TaskStatus.Created:
                    case TaskStatus.WaitingForActivation:
                    case TaskStatus.WaitingToRun:
                    case TaskStatus.Running:
                    case TaskStatus.WaitingForChildrenToComplete:
                        break;
                    case TaskStatus.RanToCompletion:
                        munka4 = null;
                        InditMunka(ref munka4);
                        break;
                    case TaskStatus.Canceled:
                    case TaskStatus.Faulted:
                        munka4 = null;
                        break;
                    default:
                        munka4 = null;
                        break;
                }
            }
            System.Threading.Interlocked.Exchange(ref tickfut, 0);
        }
        /// <summary>
        /// Posts the count to the UI thread when called from a timer thread, without waiting: the
        /// UI thread may itself wait for the queue to empty. Errors are swallowed, for example
        /// once the form's handle is gone.
        /// </summary>
        public void qlabupdate()
        {
            if (qlabel.InvokeRequired)
            {
                try
                {
                    // Each delegate reads the count when it runs on the UI thread, not when it is
                    // posted.
                    qlabel.BeginInvoke(new MethodInvoker(delegate { qlabel.Text = kepsor.Count.ToString(); }));
                    qlabel.BeginInvoke(new MethodInvoker(delegate { this.Update(); }));
                }
                catch (Exception)
                {

                }
            }
            else
            {
                qlabel.Text = kepsor.Count.ToString();
                this.Update();
            }
        }
        /// <summary>
        /// Takes one name from the queue, stores a started task for it in the slot passed by ref,
        /// and refreshes the label either way. On an empty queue GetScnImage returns an empty
        /// string and the slot is not touched.
        /// </summary>
        private void InditMunka(ref System.Threading.Tasks.Task k)
        {
            string filetoproc;
            filetoproc = GetScnImage();
            if (filetoproc != null)
            {
                if (filetoproc.Length > 0)
                {
                    // filetoproc is a local, so each task captures its own name; C# does not let a
                    // lambda capture the ref parameter itself.
                    k = new Task(() => imagetobctxt(watchpath + filetoproc, _prefix));
                    k.Start();
                }
            }
            qlabupdate();
        }
        /// <summary>
        /// Watches only the top folder, for LastWrite changes of any *.tif, not only the SCN*.tif
        /// names the startup scan takes. A single write can raise Changed more than once.
        /// </summary>
        private void BuildWatcher()
        {
            watcher = new System.IO.FileSystemWatcher();
            watcher.Path = watchpath;
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Filter = "*.tif";
            watcher.Changed += new FileSystemEventHandler(WatchOnChanged);
            StartWatcher();
        }
        private void StartWatcher()
        {
            watcher.EnableRaisingEvents = true;
        }
        private void StopWatcher()
        {
            watcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Runs on a watcher thread. e.Name is relative to watchpath, like the names the startup
        /// scan queues.
        /// </summary>
        private void WatchOnChanged(object source, FileSystemEventArgs e)
        {
            AddScnImage(e.Name);
        }
        private void AddScnImage(string fajlnev)
        {
            // Duplicates are checked only against names still waiting. A name that was already
            // taken by a worker can be queued again. The watcher, the startup scan and the timer
            // use the queue from their own threads.
            lock (kepsor)
            {
                if (kepsor.Contains(fajlnev)==false)
                {
                    kepsor.Enqueue(fajlnev);
                }
            }
        }
        /// <summary>
        /// Returns an empty string, not null, when nothing waits, and InditMunka treats that as no
        /// work.
        /// </summary>
        private string GetScnImage()
        {
            string vissza = "";
            lock (kepsor)
            {
                if (kepsor.Count > 0)
                {
                    vissza = (string)kepsor.Dequeue();
                }
            }
            return vissza;
        }
        private void ReaderBackground_Shown(object sender, EventArgs e)
        {
            this.Top = w_y;
            this.Left = w_x;
            this.BringToFront(); /*Shows window*/
        }

        /// <summary>
        /// True when no names wait; tasks that are already running are not checked.
        /// </summary>
        private bool NyugiVan()
        {
            bool vissza;
            vissza = false;
            if (kepsor.Count == 0) { vissza = true; }
            return vissza;
        }
        private void qlabel_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Stops new names from arriving and stops further ticks. Tasks already started are not
        /// waited for and finish on their own.
        /// </summary>
        private void ReaderBackground_FormClosing(object sender, FormClosingEventArgs e)
        {
            StopWatcher();
            StopTimer();
        }

        private void btn_halt_Click(object sender, EventArgs e)
        {
            if (NyugiVan())
            {
                this.Close();
            }
        }
        /// <summary>
        /// Keeps characters from code 32 up, plus newline, carriage return and tab, and drops the
        /// other control characters. For example, a value holding a group separator (code 29)
        /// between fields comes back with the fields joined.
        /// </summary>
        private static string bccleaner(string bestr)
        {
            int i;
            StringBuilder sb = new StringBuilder();
            for (i = 0; i < bestr.Length; i++)
            {
                if (bestr[i] >= 32 || bestr[i] == '\n' ||
                bestr[i] == '\r' || bestr[i] == '\t')
                {
                    sb.Append(bestr[i]);
                }
            }
            string s2 = sb.ToString();
            sb = null;
            return (s2);
        }
        /// <summary>
        /// True when vk starts with prfx, tested by culture-sensitive IndexOf, and is at least two
        /// characters longer. With prefix AB, AB12 passes (4 &gt; 3) but AB1 fails (3 &gt; 3 is
        /// false). An empty prfx lets any vk of two or more characters pass.
        /// </summary>
        public static bool prefixchecker(string vk, string prfx)
        {
            bool vissza = false;
            if (vk.Length > prfx.Length + 1)
            {
                vissza = vk.IndexOf(prfx) == 0;
            }
            return vissza;
        }
        /// <summary>
        /// Worker body: loads the image, reads its barcodes, takes the first value that passes
        /// prefixchecker with elo, and replaces the .txt beside the image with that cleaned value
        /// or with an empty file.
        /// </summary>
        public static void imagetobctxt(string imagefile, string elo)
        {
            Bitmap bitmapp = null;
            string ertek;
            string imagefiletxt;
            int bccounter;
            IBarcodeInfo[] inpbc = null;
            bool voltvalid = false;
            bool isFileReady = true;

            string dirname = System.IO.Path.GetDirectoryName(imagefile);
            char separatorChar = System.IO.Path.DirectorySeparatorChar;
            imagefiletxt = dirname + separatorChar + System.IO.Path.GetFileNameWithoutExtension(imagefile) + ".txt";
            // Retries every 500 ms until the image opens, so a file that is locked or still being
            // written only delays the read. After 20 tries (10 s) a file that does not open (not
            // an image, or gone) gets an empty result and the worker is free again.
            int probak = 0;
            do
            {
                try
                {
                    bitmapp = (Bitmap)Bitmap.FromFile(imagefile, true);
                    isFileReady = true;
                }
                catch (Exception)
                {
                    isFileReady = false;
                    bitmapp = null;
                }
                if (!isFileReady)
                {
                    System.Threading.Thread.Sleep(500);
                }
            } while (!isFileReady && ++probak < 20);
            voltvalid = false;
            ertek = "";
            if (voltvalid == false)
            {
                if (bitmapp != null)
                {
                    BarcodeReader olvaso = new BarcodeReader();
                    // Searches only Code128 and Code39, in horizontal, vertical and diagonal
                    // directions, and drops reads below confidence 95.
                    olvaso.Settings.ScanDirection = ScanDirection.Horizontal | ScanDirection.Vertical | ScanDirection.Angle45and135;
                    olvaso.Settings.ScanBarcodeTypes = BarcodeType.Code128 | BarcodeType.Code39;
                    olvaso.Settings.ExpectedBarcodes = 5;
                    olvaso.Settings.ScanInterval = 5;
                    olvaso.Settings.AutomaticRecognition = true;
                    olvaso.Settings.MinConfidence = 95;
                    // The bitmap is re-encoded as BMP in memory and decoded again to get the
                    // library's own bitmap type for the reader. BMP holds one frame, so for a
                    // multi-page TIFF only the active first page is searched.
                    MemoryStream ms = new MemoryStream();
                    bitmapp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    Vintasoft.Imaging.VintasoftBitmap segment;
                    segment = Vintasoft.Barcode.ImageCodecs.Default.Decode(ms);
                    ms.Dispose();
                    try
                    {
                        // A read failure counts as no barcode, so the .txt file is still written.
                        inpbc = olvaso.ReadBarcodes(segment);
                    }
                    catch (Exception)
                    {
                        inpbc = null;
                    }
                    segment.Dispose();
                    if (inpbc != null)
                    {
                        if ((inpbc.Length > 0) && (elo != null))
                        {
                            for (bccounter = 0; bccounter < inpbc.Length; bccounter++)
                            {
                                inpbc[bccounter].ShowNonDataFlagsInValue = false;
                                ertek = inpbc[bccounter].Value;
                                // The first value in the reader's result order that passes wins,
                                // and later values are ignored.
                                if (prefixchecker(ertek, elo))
                                {
                                    ertek = bccleaner(ertek);
                                    voltvalid = true;
                                    break;
                                }
                            }
                        }
                    }
                    olvaso.Dispose();
                }
            }
            // Errors from the delete and from both writes are ignored, so a failed write is not
            // reported.
            try
            {
                System.IO.File.Delete(imagefiletxt);
            }
            catch (Exception)
            {

            }
            if (((ertek.Length > 0) & (voltvalid == true)))
            {
                try
                {
                    System.IO.File.WriteAllText(imagefiletxt, ertek);
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // An empty file marks the page as processed without a match, so readermode 2 skips
                // it on the next start.
                try
                {
                    System.IO.File.WriteAllText(imagefiletxt, "");
                }
                catch (Exception)
                {

                }
            }
            // The image file stays open until here, because a Bitmap made by FromFile keeps its
            // file locked while it is alive.
            if (bitmapp != null)
            {
                bitmapp.Dispose();
            }
        }
    }
}
