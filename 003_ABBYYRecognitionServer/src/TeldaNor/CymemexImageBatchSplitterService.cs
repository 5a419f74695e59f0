/*
 * Runs as a Windows service that watches a source folder tree for .tif and .pdf files and hands
 * each one to a worker task. Depending on the configured OEM value, the worker either splits the
 * file or extracts tables from it. Settings come from an .ini file beside the executable. A
 * one-second timer tick fills a queue when it is empty and starts up to MaxTasks workers; each
 * worker's file is first probed by moving it through a waiting folder. A shared list records paths
 * taken from the queue until their work ends, so a file in work is not queued again. Optional
 * timers send error-report mail and submit finished files to a recognition server, pausing while a
 * job runs. OnStop halts the timers, empties the queue, signals the workers through a shared
 * control object and waits for all of them to finish.
 */
using System;
using System.ServiceProcess;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Management;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Resources;
using System.ComponentModel;
using ValmeRo;
using ValmeRo.TableExtractor;

using ABBYYRecognitionServer;
using NLog;
using SharpConfig;

namespace TeldaNor
{

    /// <summary>
    /// Fields are set by OnStart and inikonfigolvas and then read by the timer handlers and by the
    /// worker tasks on other threads.
    /// </summary>
    public class CymemexImageBatchSplitterService : ServiceBase
    {
        /// <summary>
        /// Default page limit for the table extractor; inikonfigolvas overwrites it from
        /// TableExtractionMaxPages and falls back to 300 outside 0..1000.
        /// </summary>
        private int _tableextrmaxpages = 300;
        /// <summary>
        /// Threshold handed to the table extractor together with the verification folder;
        /// inikonfigolvas keeps it within 1..99, default 50.
        /// </summary>
        private int _tableextrmanualthreshold = 50;
        /// <summary>
        /// Application event log writer, created only when the process does not run interactively;
        /// OnStart and OnStop guard their writes with Environment.UserInteractive.
        /// </summary>
        private EventLog winlog;

        /// <summary>
        /// Holds the full paths of files waiting for a worker.
        /// </summary>
        private Queue kepsor;
        /// <summary>
        /// Four reusable worker slots, one task for mail and one for the bowstimer; a slot gets a
        /// new task only when its previous one has completed.
        /// </summary>
        private Task munka1, munka2, munka3, munka4, levelkuldotaszk, bowstaszk;
        /// <summary>
        /// aTimer drives scanning and worker start, uzenettimer the mail report, bowstimer its
        /// release task and ocrtimer the submissions to the recognition server.
        /// </summary>
        private System.Timers.Timer aTimer, uzenettimer, bowstimer, ocrtimer;
        /// <summary>
        /// Held by a source folder tick and by StopTimer, so a stop waits for a running tick.
        /// </summary>
        private readonly object idozitozar = new object();
        /// <summary>
        /// Engine folder handed to the table extractor, read from OCREnginePath.
        /// </summary>
        private string ocrrtlpath;

        /// <summary>
        /// Root of the scanned input tree (ImageSourceFolder); OnStart refuses to run when it is
        /// empty or equals celmappa.
        /// </summary>
        private string watchpath;
        /// <summary>
        /// Destination folder; the recognition job also reads its .pdf and .tif inputs from here
        /// and deletes them here when the job completes.
        /// </summary>
        private string celmappa;
        /// <summary>
        /// Exception folder, given to every worker and to the mail report; InditMunka also moves a
        /// file here when it cannot be moved back.
        /// </summary>
        private string errormappa;
        private string processedmappa;
        /// <summary>
        /// Verification folder, used only by the table extractor.
        /// </summary>
        private string manualmappa;
        /// <summary>
        /// Prefix handed to the splitter; at most ten characters after trimming.
        /// </summary>
        private string prefix;
        
        /// <summary>
        /// Waiting folder below the server working folder, resolved in OnStart; InditMunka moves
        /// each file through a matching path under it as a probe.
        /// </summary>
        private string _varakozokepekmappa;
        /// <summary>
        /// Mail settings; mail goes out only when the server, sender and recipient are non-empty
        /// and the port is not negative, as summed up in _uzenrendben_elvileg.
        /// </summary>
        private string _uzenszerver;
        private string _uzenUser;
        private string _uzenPassword;
        private string _uzenFelado;
        private string _uzenCimzett;
        
        /// <summary>
        /// Output folder for the recognition server's PDF export.
        /// </summary>
        private string _ocrtargetfolder;
        private string _OCRservernev;
        private string _workflownev;
        /// <summary>
        /// OEMVersion value, default 100; when it equals OcuOEMList.OEM_Market the workers run
        /// table extraction, and otherwise they run the splitter.
        /// </summary>
        private int _oem;


        private int _uzenport;
        /// <summary>
        /// Minutes between mail reports; 0, the default, creates no mail timer.
        /// </summary>
        private int _uzenidozitopercekben;
        /// <summary>
        /// Line cap for a report mail, clamped to 100..10000.
        /// </summary>
        private int _uzenmaxsorokalevelben;
        /// <summary>
        /// Minutes between recognition server submissions; 0 disables the client, and the splitter
        /// gets whether it is non-zero as a flag.
        /// </summary>
        private int _ocrserverhivaspercben;
        /// <summary>
        /// Retention in days, 0..365, handed to every worker.
        /// </summary>
        private int _filetorlesnap;
        /// <summary>
        /// Seconds a file must stay unwritten before a worker may take it, 0..600; 0 turns the
        /// check off.
        /// </summary>
        private int _startdelay;
        
        private bool _uzencsakazujfajlokalevelbe;
        /// <summary>
        /// True when the mail settings are complete; both NotifyStartTimer and leveletkuld check
        /// it.
        /// </summary>
        private bool _uzenrendben_elvileg;
        /// <summary>
        /// Sends a test mail when the service starts.
        /// </summary>
        private bool _uzenstartnal;
        

        /// <summary>
        /// Stop signal shared with every worker and with the mail notification; OnStop calls
        /// AlljMeg on it before waiting for the workers.
        /// </summary>
        CymemexTaskControl stopkontroll;
        /// <summary>
        /// Recognition server client, created only when the OCR period is positive.
        /// </summary>
        ABBYYRecognitionServer.Client ClientObject;

        /// <summary>
        /// Text resources for log and event messages, set in OnStart and cleared at the end of
        /// OnStop.
        /// </summary>
        public static ResourceManager langman;

        /// <summary>
        /// License result; handed to the splitter, and it decides whether the start message shows
        /// license details.
        /// </summary>
        private bool licencokes;
        private bool tif2pdf;
        /// <summary>
        /// License details filled by Titok.islicenced, read only when licencokes is true.
        /// </summary>
        private Dictionary<string, string> licinfo;

        /// <summary>
        /// OCR languages from OCRLanguages, kept in file order and added to each recognition
        /// ticket.
        /// </summary>
        StringCollection sc;

        /// <summary>
        /// Subfolder name passed to GetServerWorkingFolder to locate the waiting folder.
        /// </summary>
        private const string _wishedsubfolder = "CymemexDDCImages";

        /// <summary>
        /// Number of worker slots in use, 0..4; the first slot starts regardless, so both 0 and 1
        /// give one worker.
        /// </summary>
        private int maksztask;
        

        /// <summary>
        /// The values match the Win32 service state constants that SetServiceStatus expects.
        /// </summary>
        public enum ServiceState
        {
            SERVICE_STOPPED = 0x00000001,
            SERVICE_START_PENDING = 0x00000002,
            SERVICE_STOP_PENDING = 0x00000003,
            SERVICE_RUNNING = 0x00000004,
            SERVICE_CONTINUE_PENDING = 0x00000005,
            SERVICE_PAUSE_PENDING = 0x00000006,
            SERVICE_PAUSED = 0x00000007,
        }

        /// <summary>
        /// Sequential layout keeps the field order of the Win32 SERVICE_STATUS structure, which
        /// SetServiceStatus reads by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ServiceStatus
        {
            public int dwServiceType;
            public ServiceState dwCurrentState;
            public int dwControlsAccepted;
            public int dwWin32ExitCode;
            public int dwServiceSpecificExitCode;
            public int dwCheckPoint;
            public int dwWaitHint;
        };

        /// <summary>
        /// Reports stop progress to the service control manager; OnStop calls it only when not
        /// interactive.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);


       
       

        /// <summary>
        /// NLog logger, created in OnStart before the settings are read, because inikonfigolvas
        /// logs its errors through it.
        /// </summary>
        private static Logger OcuLog;
        /// <summary>
        /// Holds the paths taken from the queue whose processing has not finished yet.
        /// </summary>
        private List<string> imagelist;
        
        
        /// <summary>
        /// Reads all settings from the applicationSettings section and returns false when the file
        /// cannot be loaded. Each key has its own try, so a missing or unparsable key falls back to
        /// its default without affecting the others. Several numeric keys are then reset or clamped
        /// into a range.
        /// </summary>
        private bool inikonfigolvas()
        {
            bool _nincshiba=true;

            string _execPath = Assembly.GetExecutingAssembly().Location;
            // The settings file sits next to the executable with the same name and an .ini
            // extension, for example C:\Svc\TeldaNor.exe reads
            // C:\Svc\TeldaNor.ini.
            string _execFileName = _execPath.Substring(0, _execPath.LastIndexOf('\\') + 1) + System.IO.Path.GetFileNameWithoutExtension(_execPath) + ".ini";
            Section section = null;

            try
            {
                
                // An exception here leaves section null and skips every read below.
                section = Configuration.LoadFromFile(_execFileName)["applicationSettings"]; 
            }
            catch (Exception e)
            {
                _nincshiba = false;
                OcuLog.Error("INI file " + e.Message);
            }

            if (_nincshiba == true)
            {

                try
                {
                    // A missing or non-numeric OEMVersion gives 100.
                    _oem = section["OEMVersion"].IntValue;
                }
                catch (Exception)
                {
                    _oem = 100;
                }

                try
                {
                    _tableextrmaxpages = section["TableExtractionMaxPages"].IntValue;
                }
                catch (Exception)
                {
                    _tableextrmaxpages = 300;
                }

                // Out-of-range values reset to the default instead of being clamped: 1200 becomes
                // 300.
                if (_tableextrmaxpages < 0 || _tableextrmaxpages > 1000)
                {
                    _tableextrmaxpages = 300;
                }

                try
                {
                    _tableextrmanualthreshold = section["TableExtractionManualVerificationThreshold"].IntValue;
                }
                catch (Exception)
                {
                    _tableextrmanualthreshold = 50;
                }

                // 100 counts as out of range too, so the accepted values are 1..99.
                if (_tableextrmanualthreshold < 1 || _tableextrmanualthreshold >= 100)
                {
                    _tableextrmanualthreshold = 50;
                }
                    
                try
                {
                    maksztask = section["MaxTasks"].IntValue;
                }
                catch (Exception)
                {
                    maksztask =   1;
                }
                // MaxTasks=6 falls back to 1, not to 4.
                if (maksztask < 0 || maksztask > 4)
                {
                    maksztask = 1;
                }

                try
                {
                    _filetorlesnap = section["FileRetentionDays"].IntValue;
                }
                catch (Exception)
                {
                    _filetorlesnap = 7;
                }
                if (_filetorlesnap < 0 || _filetorlesnap > 365)
                {
                    _filetorlesnap = 7;
                }


                _startdelay = 0;
                try
                {
                    _startdelay = section["ProcessingStartDelayInSecs"].IntValue;
                }
                catch (Exception)
                {
                    _startdelay = 0;
                }
                // A value of 900 resets to 0, which turns off the age check in InditMunka.
                if (_startdelay < 0 || _startdelay > 600)
                {
                    _startdelay = 0;
                }


                try
                {
                    // A missing key leaves the path empty; for the source and destination folders
                    // OnStart then stops the start.
                    watchpath = CymemexSysControl.PathAddBackslash(section["ImageSourceFolder"].StringValue);
                }
                catch (Exception)
                {
                    watchpath = "";
                }


                try
                {
                    celmappa = CymemexSysControl.PathAddBackslash(section["ImageDestinationFolder"].StringValue);
                }
                catch (Exception)
                {
                    celmappa = "";
                }

                try
                {
                    manualmappa = CymemexSysControl.PathAddBackslash(section["ImageVerificationFolder"].StringValue);
                }
                catch (Exception)
                {
                    manualmappa = "";
                }

                sc = new StringCollection();

                // Languages keep the order given in the file.
                foreach (string _nyelv in section["OCRLanguages"].StringValueArray)
                {
                    sc.Add(_nyelv);
                }

                try
                {
                    errormappa = CymemexSysControl.PathAddBackslash(section["ImageExceptionFolder"].StringValue);
                }
                catch (Exception)
                {
                    errormappa = "";
                }

                try
                {
                    processedmappa = CymemexSysControl.PathAddBackslash(section["ImageProcessedFolder"].StringValue);
                }
                catch (Exception)
                {
                    processedmappa = "";
                }

                
                try
                {
                    prefix = section["Prefix"].StringValue;
                }
                catch (Exception)
                {
                    prefix = "";
                }
                // Trimming comes before the length test: "  AB  " becomes "AB", while an
                // eleven-character value becomes empty.
                prefix = prefix.Trim();
                if (prefix.Length > 10)
                {
                    prefix = "";
                }


                //SMTP részletei
                try
                {
                    _uzenszerver = section["SMTPServer"].StringValue;
                }
                catch (Exception)
                {
                    _uzenszerver="";
                }

                try
                {
                    _uzenport = section["SMTPPort"].IntValue;
                }
                catch (Exception)
                {
                    _uzenport=25;
                }

                try
                {
                    _uzenUser = section["SMTPUser"].StringValue;
                }
                catch (Exception)
                {
                    _uzenUser="";
                }

                try
                {
                    _uzenPassword = section["SMTPPassword"].StringValue;
                }
                catch (Exception)
                {
                    _uzenPassword="";
                }

                _uzenFelado = "";
                try
                {
                    _uzenFelado = section["MailSender"].StringValue;
                }
                catch (Exception)
                {
                    _uzenFelado = "";
                }

                _uzenCimzett = "";
                try
                {
                    _uzenCimzett = section["MailRecipient"].StringValue;
                }
                catch (Exception)
                {
                    _uzenCimzett = "";
                }

                try
                {
                    _uzenidozitopercekben = section["MailSendingPeriod"].IntValue;
                }
                catch (Exception)
                {
                    _uzenidozitopercekben = 0;
                }

                try
                {
                    _uzenmaxsorokalevelben = section["MailMaxLineNumbers"].IntValue;
                }
                catch (Exception)
                {
                    _uzenmaxsorokalevelben = 500;
                }
                // Clamped rather than reset, unlike most numeric keys here: 50 becomes 100 and
                // 20000 becomes 10000.
                if (_uzenmaxsorokalevelben < 100)
                {
                    _uzenmaxsorokalevelben = 100;
                }
                if (_uzenmaxsorokalevelben > 10000)
                {
                    _uzenmaxsorokalevelben = 10000;
                }

                try
                {
                    _uzencsakazujfajlokalevelbe = section["MailAlertOnNewFilesOnly"].BoolValue;
                }
                catch (Exception)
                {
                    _uzencsakazujfajlokalevelbe = true;
                }

                try
                {
                    _uzenstartnal = section["MailSendOnStart"].BoolValue;
                }
                catch (Exception)
                {
                    _uzenstartnal = false;
                }

                // User and password may stay empty; only server, port, sender and recipient decide
                // whether mail is configured.
                _uzenrendben_elvileg = true;
                _uzenrendben_elvileg &= _uzenszerver.Length > 0;
                _uzenrendben_elvileg &= _uzenport >= 0;
                _uzenrendben_elvileg &= _uzenFelado.Length > 0;
                _uzenrendben_elvileg &= _uzenCimzett.Length > 0;


                //OCR
                try
                {
                    _ocrtargetfolder = CymemexSysControl.PathAddBackslash(section["OCRDestinationFolder"].StringValue);
                }
                catch (Exception)
                {
                    _ocrtargetfolder = "";
                }


                try
                {
                    _OCRservernev = section["OCRServerName"].StringValue;
                }
                catch (Exception)
                {
                    // Without OCRServerName the client addresses the local machine.
                    _OCRservernev = "127.0.0.1";
                }


                try
                {
                    _workflownev = section["OCRWorkflowName"].StringValue;
                }
                catch (Exception)
                {
                    _workflownev = "Default Workflow";
                }

                try
                {
                    // 0, also the default, keeps OnStart from creating the recognition client and
                    // its timer.
                    _ocrserverhivaspercben = section["OCRServerSendingPeriod"].IntValue;
                }
                catch (Exception)
                {
                    _ocrserverhivaspercben = 0;
                }
                //OCR

                try
                {
                    tif2pdf = section["TifToPdf"].BoolValue;
                }
                catch (Exception)
                {
                    tif2pdf = false;
                }
            

                try
                {
                    ocrrtlpath = section["OCREnginePath"].StringValue;
                }
                catch (Exception)
                {
                    ocrrtlpath =  @"C:\Program Files\ABBYY SDK\11\FineReader Engine\";
                }




            }
            else
            {
                // Logged when the ini cannot be loaded; OnStart then throws.
                OcuLog.Error("This software uses .ini file that cannot be found. Convert the application .exe.config file to .ini file with oddcconfig2ini.exe tool.");
            }
            return _nincshiba;
        }

        /// <summary>
        /// The tick disables the timer while it runs, so ticks never overlap. It fills free worker
        /// slots from the queue and rescans the source tree only when the queue is empty. Files
        /// found by that rescan get their workers on the next tick.
        /// </summary>
        private void ATimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // StopTimer takes the same lock: a stop waits for a running tick, and a tick that comes
            // after the stop finds no timer and does nothing.
            lock (idozitozar)
            {
                if (aTimer == null)
                {
                    return;
                }
                aTimer.Enabled = false;

                // The first slot starts whatever maksztask holds.
                if (munka1 == null)
                {
                    InditMunka(ref munka1);
                }
                else if (munka1.IsCompleted)
                {
                    InditMunka(ref munka1);
                }

                // Slots 2 to 4 start only when maksztask reaches their number; with MaxTasks=2,
                // slots 3 and 4 stay null.
                if (munka2 == null)
                {
                    if (maksztask >= 2)
                    {
                        InditMunka(ref munka2);
                    }
                }
                else if (munka2.IsCompleted && maksztask >= 2)
                {
                    InditMunka(ref munka2);
                }

                if (munka3 == null)
                {
                    if (maksztask >= 3)
                    {
                        InditMunka(ref munka3);
                    }
                }
                else if (munka3.IsCompleted && maksztask >= 3)
                {
                    InditMunka(ref munka3);
                }

                if (munka4 == null)
                {
                    if (maksztask >= 4)
                    {
                        InditMunka(ref munka4);
                    }

                }
                else if (munka4.IsCompleted && maksztask >= 4)
                {
                    InditMunka(ref munka4);
                }

                // Scanning only when the queue is empty lists each file once per pass; AddPdfImage
                // also skips paths that are still queued or in work.
                if (kepsor.Count==0)
                {
                    fillpdf();
                }


                // Re-enabled only after the work above, so the next tick comes at least a second
                // after this one ends.
                aTimer.Enabled = true;
            }
        }



        /// <summary>
        /// Takes the next queued path and starts a worker for it in slot k. The file is first
        /// probed by moving it into the waiting folder and straight back; a failed move sends the
        /// path to the end of the queue. With a start delay set, recently written files go back to
        /// the queue the same way. The slot keeps its old task when nothing starts.
        /// </summary>
        private void InditMunka(ref Task k)
        {
            string kep = GetPdfImage();
            if (kep != null)
            {

                // Holds a path that has to return to the queue.
                string vissza_mutatojel = null;

                // The file's folder is converted from watchpath to the waiting folder, and the
                // file keeps its own name there.
                string varakozo_konyvtarak_allapot = CymemexCommonUtils.FolderConversion(kep, watchpath, _varakozokepekmappa);
                string kephelye_varakozoban = Path.Combine(varakozo_konyvtarak_allapot, Path.GetFileName(kep));
                // A failure to create the folder is ignored; the probe move below then fails and
                // the file is requeued.
                if (!Directory.Exists(varakozo_konyvtarak_allapot))
                {
                    try
                    {
                        Directory.CreateDirectory(varakozo_konyvtarak_allapot);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                // Removes a leftover file of the same name, since File.Move throws when the target
                // already exists.
                try
                {
                    File.Delete(kephelye_varakozoban);
                }
                catch (Exception)
                {
                    
                }
                if (_startdelay>0)
                {
                    // With a 30 second delay, a file last written 10 seconds ago is requeued and
                    // tried again on a later tick.
                    if (File.GetLastWriteTime(kep) >= System.DateTime.Now.AddSeconds(-_startdelay))
                    {
                        vissza_mutatojel = kep;
                        kep = null;
                    }
                }
                

                if (kep != null)
                {
                    try
                    {
                        // The probe: the move throws while another process holds the file, and the
                        // path is requeued.
                        File.Move(kep, kephelye_varakozoban);
                    }
                    catch (Exception)
                    {
                        vissza_mutatojel = kep;
                        kep = null;
                    }
                }
                if (kep != null)
                {
                    try
                    {
                        // Moving back restores the source path, and the worker receives that
                        // original path, not the waiting one.
                        File.Move(kephelye_varakozoban, kep);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot go back is not left in the waiting folder, where the
                        // next probe of the same name would delete it: it goes to the exception
                        // folder, and no worker starts on the missing source path.
                        OcuLog.Error("Moving back did not succeed. File: {0} ({1})", kep, ex.Message);
                        try
                        {
                            File.Move(kephelye_varakozoban, CymemexCommonUtils.FolderConversion(kep, watchpath, errormappa) + Path.GetFileName(kep));
                        }
                        catch (Exception)
                        {
                        }
                        lock (imagelist)
                        {
                            imagelist.Remove(kep);
                        }
                        kep = "";
                    }

                    // kep is empty only after a failed move back.
                    if (kep.Length > 0)
                    {


                        // OEM_Market selects the table extractor; any other OEM value selects the
                        // splitter.
                        if (_oem == (int)OcuOEMList.OEM_Market)
                        {
                            // LongRunning hints the scheduler to use a dedicated thread, because a
                            // worker holds its thread for a whole file.
                            k = new Task(
                            () => ProcessTableExtractStart(kep),
                            TaskCreationOptions.LongRunning);
                        }
                        else
                        {
                            k = new Task(
                            () => ProcessPdfStart(kep),
                            TaskCreationOptions.LongRunning);

                        }
                        
                        k.Start();
                    }
                }

                // The path leaves imagelist first, because AddPdfImage refuses paths that are in
                // work. If the file is now locked or gone, AddPdfImage also skips it, which leaves
                // it for a later scan.
                if (vissza_mutatojel != null)
                {
                    lock (imagelist)
                    {
                        imagelist.Remove(vissza_mutatojel);
                    }
                    AddPdfImage(vissza_mutatojel);
                }
            }
        }
        /// <summary>
        /// True when the queue is empty and no slot holds an unfinished task; OnStop polls it. A
        /// queue access that throws counts as an empty queue.
        /// </summary>
        private bool ProcessingIsIdle()
        {
            bool _vissza = false;
            try
            {
                _vissza = (kepsor.Count == 0);
            }
            catch (Exception)
            {
                _vissza=true;
            }



            _vissza &= !taskisrunning(munka1);
            _vissza &= !taskisrunning(munka2);
            _vissza &= !taskisrunning(munka3);
            _vissza &= !taskisrunning(munka4);

            return _vissza;
            

        }
        /// <summary>
        /// A null slot counts as not running, so slots that were never used do not hold up a stop.
        /// </summary>
        private bool taskisrunning(Task k)
        {
            bool _vissza = false;
            if (k != null)
            {
                if (!k.IsCompleted)
                {
                    _vissza = true;
                }
            }
            return _vissza;
        }


        /// <summary>
        /// Runs on a worker thread. The splitter processes one file with the configured folders,
        /// prefix, stop control, retention and license flag. The path's imagelist entry is then
        /// removed.
        /// </summary>
        private void ProcessPdfStart(string _pdffile)
        {
            ValmeRo.CymemexImageBatchSplitter pcl = new ValmeRo.CymemexImageBatchSplitter( _pdffile, watchpath, celmappa, errormappa, processedmappa, OcuLog, stopkontroll, prefix, _ocrserverhivaspercben!=0, celmappa, _filetorlesnap, licencokes, tif2pdf, _varakozokepekmappa);
            if (pcl != null)
            {
                pcl.ProcessPdf();
                pcl = null;
            }
            
            
            
            // Workers remove their own entry when done, which frees the path to be queued again if
            // the file is still in the source folder. The list is shared with the timer thread.
            lock (imagelist)
            {
                imagelist.RemoveAt(imagelist.IndexOf(_pdffile));
            }
        }

        /// <summary>
        /// Same pattern for table extraction, with the page limit, verification threshold and
        /// engine path added; it returns the extractor's result, starting from OcuError.Neutral.
        /// </summary>
        private OcuError ProcessTableExtractStart(string _pdffile)
        {
            OcuError _vissza = OcuError.Neutral;
            CymemexTableExtractor tab = new CymemexTableExtractor();
            if (tab != null)
            {
                _vissza=tab.ProcessTableExtract(_pdffile, watchpath, celmappa, errormappa, processedmappa, manualmappa, _tableextrmanualthreshold, _tableextrmaxpages, OcuLog, stopkontroll, ocrrtlpath, _filetorlesnap, _varakozokepekmappa);
                tab = null;
            }
            lock (imagelist)
            {
                imagelist.RemoveAt(imagelist.IndexOf(_pdffile));
            }

            return _vissza;
        }

        private string supportedExtensions = "*.tif,*.pdf";
        private string procExtensions = "*.ocuproc";

        /// <summary>
        /// Looks for the lowercased extension inside supportedExtensions, so ".pdf" and ".TIF"
        /// pass. The length test rejects files without an extension, because an empty string is
        /// found in any string.
        /// </summary>
        private bool IsSupportedFile(string s)
        {
            string kiterjesztes = System.IO.Path.GetExtension(s).ToLower();
            return kiterjesztes.Length > 0 && supportedExtensions.Contains(kiterjesztes);
        }

        private bool IsProcFile(string s)
        {
            return procExtensions.Contains(System.IO.Path.GetExtension(s).ToLower());
        }


        /// <summary>
        /// Scans the whole source tree recursively and skips any path containing "__archive__", in
        /// any case and at any folder level.
        /// </summary>
        private void fillpdf()
        {
            #region loop all pdf files in source directory

            List<string> fajlok = System.IO.Directory.GetFiles(watchpath, "*.*", System.IO.SearchOption.AllDirectories).Where(s => IsSupportedFile(s)).ToList();
            foreach (var fajl in fajlok)
            {
                if (!fajl.ToLower().Contains("__archive__"))
                {
                    AddPdfImage(fajl);
                }
            }

            #endregion
        }

        private void AddPdfImage(String _fajl)
        {
            // Paths are queued as they were found, so the queue, imagelist and the workers name
            // the file itself. Locked or missing files are not queued and are picked up again on
            // a later scan.
            //érvényes-e a fájl
            if (_fajl.Length > 0)
            {
                //sorba csak akkor rakjuk, ha még nincs benne a sorban és nem dolgozzuk éppen és létezik
                lock (imagelist)
                {
                    // All four checks and the enqueue run under the imagelist lock, so a worker
                    // cannot remove its entry between the duplicate test and the enqueue.
                    if (!kepsor.Contains(_fajl) && !imagelist.Contains(_fajl) && !CymemexCommonUtils.IsFileLocked(_fajl) && File.Exists(_fajl))
                    {
                        kepsor.Enqueue(_fajl);
                        OcuLog.Info(langman.GetString("addtoq"), _fajl, kepsor.Count);
                    }
                }
            }

        }

        /// <summary>
        /// A taken path goes into imagelist at once and stays marked as in work until its worker,
        /// or InditMunka on a requeue, removes it.
        /// </summary>
        private string GetPdfImage()
        {
            string _vissza = null;

            if (kepsor.Count > 0)
            {
                _vissza = (string)kepsor.Dequeue();
                lock (imagelist)
                {
                    imagelist.Add(_vissza);
                }
            }

            return _vissza;
        }




        /// <summary>
        /// Interval in milliseconds; OnStart passes 1000. AutoReset stays on because each tick
        /// disables and re-enables the timer itself.
        /// </summary>
        private void StartTimer(int ido)
        {
            aTimer = new System.Timers.Timer(ido);
            aTimer.Elapsed += new ElapsedEventHandler(ATimer_Elapsed);
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }


        /// <summary>
        /// Expects aTimer to exist; OnStop calls it once. Setting the field to null under the lock
        /// makes a late tick return at once.
        /// </summary>
        private void StopTimer()
        {
            lock (idozitozar)
            {
                aTimer.Enabled = false;
                aTimer.Elapsed -= new ElapsedEventHandler(ATimer_Elapsed);
                aTimer.Dispose();
                aTimer = null;
            }
        }




        /// <summary>
        /// CanPauseAndContinue lets the control manager send pause and continue requests; only
        /// OnContinue is overridden here.
        /// </summary>
        public CymemexImageBatchSplitterService()
        {
            InitializeComponent();
            this.CanPauseAndContinue = true;
        }

        /// <summary>
        /// The order matters. The logger and resources come before the settings, because
        /// inikonfigolvas logs. The settings and the folder check come before any timer, so no
        /// worker starts with empty folders. The scan timer starts last. An exception thrown here
        /// makes the service start fail.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Magick.NET's native library must load before System.Drawing runs in this process.
            ImageMagick.ResourceLimits.LimitMemory(new ImageMagick.Percentage(10));

            OcuLog = LogManager.GetCurrentClassLogger();
            langman = lang_en.ResourceManager;
            stopkontroll = new CymemexTaskControl();
            kepsor = new Queue();
            imagelist = new List<string>();
            // Resolved once per start and handed to every worker.
            _varakozokepekmappa = CymemexCommonUtils.GetServerWorkingFolder(_wishedsubfolder);

            // Unlicensed, the splitter runs at its evaluation speed.
            licinfo = null;
            // licinfo is filled only on success, which is why the start message reads it only when
            // licencokes is true.
            licencokes = Titok.islicenced(Assembly.GetExecutingAssembly().Location, Titok.ProductIDs.SERVICESPLITTER, true, ref licinfo);

            if (!Environment.UserInteractive)
            {
                winlog = new EventLog("Application", ".", ServiceName);
            }

            if (!inikonfigolvas())
            {
                throw new InvalidOperationException("The settings file cannot be read.");
            }
            // The comparison ignores case: "D:\Scan\" and "d:\scan\" count as the same folder and
            // stop the start.
            if (watchpath.Length == 0 || celmappa.Length == 0 || watchpath.ToLower() == celmappa.ToLower())
            {
                OcuLog.Error(langman.GetString("errfolder"), watchpath + " -> " + celmappa);
                throw new InvalidOperationException("Source and target folders are not usable.");
            }

            OcuLog.Info(langman.GetString("helloworld"),
                Assembly.GetExecutingAssembly().GetName().Version,
                licencokes ? licinfo["productids"] : "evaluation",
                maksztask,
                licencokes ? licinfo["regcompany"] : "-",
                licencokes ? licinfo["regdepartment"] : "-",
                licencokes ? licinfo["regcity"] : "-",
                licencokes ? licinfo["regemail"] : "-",
                licencokes ? licinfo["created"] : "-",
                _varakozokepekmappa,
                celmappa + " (OEM " + _oem + ", processed: " + processedmappa + ", exception: " + errormappa + ", verification: " + manualmappa + ")",
                watchpath + " (prefix: " + prefix + ")",
                _OCRservernev + " (" + _ocrtargetfolder + ")",
                ocrrtlpath);
            OcuLog.Info(langman.GetString("started"), ServiceName);
            if (!Environment.UserInteractive)
            {
                winlog.WriteEntry(langman.GetString("started"), EventLogEntryType.Information);
            }

            // The client and its timer exist only with a positive period; a failure here is
            // logged, and the service keeps running without the server.
            if (_ocrserverhivaspercben > 0)
            {
                try
                {
                    ClientObject = new ABBYYRecognitionServer.Client();
                    ClientObject.ServerAddress = _OCRservernev;
                    ClientObject.OnJobComplete += ClientObject_OnJobComplete;
                    OcuLog.Info(langman.GetString("ocrsrvstarted"), _OCRservernev, _workflownev);
                    OcuLog.Info(langman.GetString("ocroutfolder"), _OCRservernev, _ocrtargetfolder);
                    OCRStartTimer(_ocrserverhivaspercben);
                }
                catch (Exception e)
                {
                    OcuLog.Error(langman.GetString("ocrsrvnotavailable"), _OCRservernev, e.Message);
                }
            }
            else
            {
                OcuLog.Info(langman.GetString("ocrcalldisabled"), _OCRservernev);
            }

            // Does nothing unless the period is positive and mail is configured.
            NotifyStartTimer(_uzenidozitopercekben);
            if (_uzenstartnal)
            {
                // The start mail is a test message, sent on its own task.
                startleveletkuld(true);
            }
            StartTimer(1000);
        }

        protected override void OnContinue()
        {
            CymemexOnContinue();
        }

        /// <summary>
        /// Reports STOP_PENDING with a 30 second wait hint and stops every timer, so no new work or
        /// mail begins. It then empties the queue, signals the workers and waits in 100 ms steps
        /// until every slot has finished. Only after that are the shared objects released and
        /// STOPPED reported.
        /// </summary>
        protected override void OnStop()
        {
            var serviceStatus = new ServiceStatus();
            if (!Environment.UserInteractive)
            {
                serviceStatus.dwCurrentState = ServiceState.SERVICE_STOP_PENDING;
                serviceStatus.dwWaitHint = 30000;
                SetServiceStatus(ServiceHandle, ref serviceStatus);
            }


            if (_ocrserverhivaspercben > 0)
            {
                OCRStopTimer();
            }

            BOWSStopTimer();
            NotifyStopTimer();
            // StopTimer waits for a running tick, so no worker can start after it returns.
            StopTimer();

            // Emptying the queue first lets ProcessingIsIdle turn true as soon as the running
            // workers end.
            kepsor.Clear();
            // Workers see the signal through the control object they were handed at start.
            stopkontroll.AlljMeg();
            while (!ProcessingIsIdle())
            {
                Thread.Sleep(100);
            }

            kepsor = null;
            // Workers remove their own entries, so the list goes only after the last one finished.
            imagelist = null;

            


            OcuLog.Info(langman.GetString("stopped"), ServiceName);
            if (!Environment.UserInteractive)
            {
                winlog.WriteEntry(langman.GetString("stopped"), EventLogEntryType.Information);
                winlog.Dispose();
            }

            // Cleared only after the last message that reads it.
            langman = null;
            stopkontroll = null;
            OcuLog = null;

            if (!Environment.UserInteractive)
            {
                serviceStatus.dwCurrentState = ServiceState.SERVICE_STOPPED;
                SetServiceStatus(ServiceHandle, ref serviceStatus);

            }
        }






        /// <summary>
        /// Called from OnContinue; it only writes an event log entry.
        /// </summary>
        public void CymemexOnContinue()
        {
            winlog.WriteEntry(langman.GetString("runsagain"), EventLogEntryType.Information);
        }


        /// <summary>
        /// Converts minutes to milliseconds, so 15 becomes 900000. No timer is created for 0 or a
        /// negative value, or when mail is not configured.
        /// </summary>
        private void NotifyStartTimer(int idopercben)
        {
            if (idopercben > 0)
            {
                if (_uzenrendben_elvileg)
                {
                    uzenettimer = new System.Timers.Timer(idopercben * 60 * 1000);
                    uzenettimer.Elapsed += new ElapsedEventHandler(UzenetTimer_Elapsed);
                    uzenettimer.AutoReset = true;
                    uzenettimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Acts only when NotifyStartTimer created a timer.
        /// </summary>
        private void NotifyStopTimer()
        {
            if (uzenettimer != null)
            {
                uzenettimer.Enabled = false;
                uzenettimer.Elapsed -= new ElapsedEventHandler(UzenetTimer_Elapsed);
                uzenettimer.Dispose();
            }
        }


        /// <summary>
        /// The periodic mail is the error report, not the test message.
        /// </summary>
        private void UzenetTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            startleveletkuld(false);
        }

        /// <summary>
        /// At most one mail task runs at a time; a tick that arrives while the previous mail is
        /// still being built or sent is skipped, not queued.
        /// </summary>
        private void startleveletkuld(bool csakteszt)
        {
            if (levelkuldotaszk == null)
            {
                levelkuldotaszk = new Task(
                        () => leveletkuld(csakteszt)
                    );
                levelkuldotaszk.Start();
            }
            else if (levelkuldotaszk.IsCompleted)
            {
                levelkuldotaszk = new Task(
                        () => leveletkuld(csakteszt)
                    );
                levelkuldotaszk.Start();
            }
        }

        /// <summary>
        /// Builds a Notification from the mail settings, the exception folder and the stop control.
        /// true sends the test message and false the error report; nothing happens when mail is not
        /// configured.
        /// </summary>
        private void leveletkuld(bool tesztleveletkuld)
        {
            if (_uzenrendben_elvileg)
            {
                Notification noti = new Notification(_uzenszerver, _uzenport,  _uzenUser, _uzenPassword, _uzenFelado, _uzenCimzett, _uzenmaxsorokalevelben, errormappa, _uzencsakazujfajlokalevelbe, OcuLog, stopkontroll);
                if (tesztleveletkuld == false)
                {
                    noti.GenerateErrorReport();

                }
                else
                {
                    noti.GenerateTest();
                }
            }
                    
        }



        private void BOWSStartTimer(int idopercben)
        {
            if (idopercben > 0)
            {
                bowstimer = new System.Timers.Timer(idopercben * 60 * 1000);
                bowstimer.Elapsed += new ElapsedEventHandler(BOWSTimer_Elapsed);
                bowstimer.AutoReset = true;
                bowstimer.Enabled = true;
            }
        }

        /// <summary>
        /// Acts only when a release timer was created.
        /// </summary>
        private void BOWSStopTimer()
        {
            if (bowstimer != null)
            {
                bowstimer.Enabled = false;
                bowstimer.Elapsed -= new ElapsedEventHandler(BOWSTimer_Elapsed);
                bowstimer.Dispose();
            }
        }

        private void BOWSTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            BOWSstartkuld();
        }






        /// <summary>
        /// Follows the same one-task rule as startleveletkuld.
        /// </summary>
        private void BOWSstartkuld()
        {
            if (bowstaszk == null)
            {

                bowstaszk = new Task(
                        () => BOWS_release()
                    );
                bowstaszk.Start();
            }
            else if (bowstaszk.IsCompleted)
            {
                bowstaszk = new Task(
                        () => BOWS_release()
                    );
                bowstaszk.Start();
            }
        }





        private void BOWS_release()
        {
        }

        /// <summary>
        /// Converts minutes to milliseconds, so 2 becomes 120000; Elapsed handlers run on
        /// thread-pool threads.
        /// </summary>
        private void OCRStartTimer(int idopercben)
        {
            if (idopercben > 0)
            {
                ocrtimer = new System.Timers.Timer(idopercben * 60 * 1000);
                ocrtimer.Elapsed += new ElapsedEventHandler(OCRTimer_Elapsed);
                ocrtimer.AutoReset = true;
                ocrtimer.Enabled = true;
            }
        }

        private void OCRStopTimer()
        {
            if (ocrtimer != null)
            {
                ocrtimer.Enabled = false;
                ocrtimer.Elapsed -= new ElapsedEventHandler(OCRTimer_Elapsed);
                ocrtimer.Dispose();
            }
        }




        private void OCRTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            if (_ocrserverhivaspercben > 0)
            {
                OCRstartkuld();
            }


        }


        /// <summary>
        /// Builds one recognition ticket from the files in the destination folder and submits it
        /// asynchronously. A failed ticket creation or submission is logged and retried on the next
        /// tick. A successful submission disables ocrtimer until ClientObject_OnJobComplete turns
        /// it back on, so only one job is out at a time.
        /// </summary>
        private void OCRstartkuld()
        {

            ABBYYRecognitionServer.XmlTicket ticket = null;
            bool jominden = true;
            try
            {
                ticket = ClientObject.CreateXmlTicket(_workflownev);
            }
            catch (Exception e)
            {
                jominden = false;
                OcuLog.Error(langman.GetString("ocrsrverror1"), e.Message);
            }




            if (jominden == true)
            {
                int hozzaadott=0;
                // Takes only .pdf files at the top level of the folder, not from subfolders.
                string[] szoveges_pdf= Directory.GetFiles(celmappa, "*.pdf");
                for (int i = 0; i < szoveges_pdf.Length; i++)
                {

                    ticket.AddImage(szoveges_pdf[i]);
                    OcuLog.Info(langman.GetString("ocraddedimage"), _workflownev, szoveges_pdf[i]);
                    hozzaadott++;
                    // The counter is tested after each add, so the loop stops once ten files are
                    // on the ticket.
                    if (hozzaadott > 9)
                    {
                        break;
                    }
                }
                // .tif files are added only when fewer than nine .pdf files went in. With eight
                // .pdf files, up to two .tif files follow, and the ticket holds ten.
                if (hozzaadott < 9)
                {
                    string[] kepek_OCR = Directory.GetFiles(celmappa, "*.tif");
                    for (int i = 0; i < kepek_OCR.Length; i++)
                    {

                        ticket.AddImage(kepek_OCR[i]);
                        OcuLog.Info(langman.GetString("ocraddedimage"), _workflownev, kepek_OCR[i]);
                        hozzaadott++;
                        if (hozzaadott > 9)
                        {
                            break;
                        }
                    }

                }

                // An empty folder submits nothing and leaves the timer running for the next
                // period.
                if (ticket.InputFiles.Count > 0)
                {
                    ticket.PreprocessingParams.Deskew = true;
                    ticket.PreprocessingParams.RotationType = ABBYYRecognitionServer.RotationTypeEnum.RT_Automatic;
                    ticket.RecognitionParams.LookForBarcodes = false;
                    ticket.RecognitionParams.RecognitionMode = ABBYYRecognitionServer.RecognitionModeEnum.RM_FullPage;
                    ticket.RecognitionParams.Languages.RemoveAll();
                    // Each configured language is added, and one that Add rejects is skipped so
                    // the rest still apply.
                    foreach (var someString in sc)
                    {
                        try
                        {
                            ticket.RecognitionParams.Languages.Add(someString.ToString());
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                    ticket.RecognitionParams.RecognitionQuality = ABBYYRecognitionServer.RecognitionQualitySettingEnum.RQS_Fast;
                    ticket.RecognitionParams.TextTypes = 2;
                    ticket.RecognitionParams.VerificationMode = ABBYYRecognitionServer.VerificationModeEnum.DVM_DoNotVerify;


                    ticket.RecognitionParams.TextTypes = 1;
                    ABBYYRecognitionServer.PDFExportSettings exportSettings_PDF_OCR;
                    exportSettings_PDF_OCR = (ABBYYRecognitionServer.PDFExportSettings)ClientObject.CreateOutputFormatSettings(ABBYYRecognitionServer.OutputFileFormatEnum.OFF_PDF);
                    exportSettings_PDF_OCR.PDFVersion = ABBYYRecognitionServer.PDFVersionEnum.PVN_Version14;
                    exportSettings_PDF_OCR.OutputLocation = _ocrtargetfolder;
                    exportSettings_PDF_OCR.PublishingMethod = ABBYYRecognitionServer.OutputPublishingMethodEnum.OPM_SharedFolder;
                    exportSettings_PDF_OCR.Producer = "Cymemex Document and Data Capture Service - vendor.example";
                    exportSettings_PDF_OCR.Author = "vendor.example";
                    // The job writes one output PDF per input image into _ocrtargetfolder, using
                    // the shared-folder publishing method.
                    ticket.ExportParams.SeparationMethod = ABBYYRecognitionServer.DocumentSeparationMethodEnum.DSM_OneFilePerImage;
                    ticket.ExportParams.OutputFormats.RemoveAll();
                    ticket.ExportParams.OutputFormats.Add(exportSettings_PDF_OCR);

                    ticket.PreprocessingParams.Deskew = true;
                    ticket.PreprocessingParams.RotationType = ABBYYRecognitionServer.RotationTypeEnum.RT_Automatic;


                    string job = "";

                    jominden = true;
                    try
                    {


                        job = ClientObject.ProcessXmlTicketAsync(ticket, _workflownev);
                    }
                    catch (Exception e)
                    {
                        jominden = false;
                        OcuLog.Error(langman.GetString("ocrsrverror2"), _workflownev, e.Message);
                    }

                    if (jominden == true)
                    {
                        OcuLog.Info(langman.GetString("ocrjobstart"), job, ticket.InputFiles.Count);
                        // Paused here; the job-complete handler re-enables it.
                        ocrtimer.Enabled = false;
                    }
                }
                else
                {
                    ticket = null;
                }
            }
        }


        /// <summary>
        /// Called by the client when a job ends. It logs each error and warning with its index,
        /// deletes every input file from celmappa by file name and re-enables the submission timer.
        /// </summary>
        private void ClientObject_OnJobComplete(string jobId, ABBYYRecognitionServer.XmlResult result)
        {
            for (int j = 0; j < result.Errors.Count; j++)
            {
                OcuLog.Error(langman.GetString("ocrerror0"), j, result.Errors.Item(j));
            }

            for (int j = 0; j < result.Warnings.Count; j++)
            {
                OcuLog.Error(langman.GetString("ocrwarning0"), j, result.Warnings.Item(j));
            }


            for (int j = 0; j < result.InputFiles.Count; j++)
            {

                string torlendofajl = result.InputFiles.Item(j).FileName;
                // Only the file name is kept, so a reported \\server\in\a.pdf deletes
                // celmappa\a.pdf.
                torlendofajl = Path.GetFileName(torlendofajl);
                torlendofajl = Path.Combine(celmappa, torlendofajl);
                try
                {
                    File.Delete(torlendofajl);
                }
                catch (Exception e)
                {
                    OcuLog.Error(langman.GetString("ocrsrverror3"), torlendofajl, e.Message);
                }

            }

            ocrtimer.Enabled = true;
        }

        /// <summary>
        /// Console entry point: runs OnStart, waits for Enter, then runs OnStop. Run from a
        /// console, Environment.UserInteractive is true, so the event log and SetServiceStatus
        /// calls are skipped.
        /// </summary>
        internal void TestStartupAndStop(string[] args)
        {
            this.OnStart(args);
            Console.ReadLine();
            this.OnStop();
        }

        #region Component Designer generated code

        //Required by designer
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "CymemexDDCServer";
        }

        #endregion
    }
}
