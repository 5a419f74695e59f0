/*
 * Emails lists of PDF files found in a work folder through SMTP and marks each reported file with
 * an empty ".sent" file of the same base name. GenerateErrorReport first collects the files,
 * skipping those already marked unless every file is to be reported. It then sends the names split
 * across messages of at most _maxlevelsor lines each, and marks the files only after all sends
 * have returned. GenerateTest sends one fixed message using the same settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using NLog;

namespace ValmeRo {
    class Notification {
        private string _smptserver;
        private string _smtpuser;
        private string _smtppassword;
        private string _felado;
        private string _cimzett;
        private int _smtpport;
        private int _maxlevelsor;
        private string _workdir;
        private Logger _lokallog;
        /// <summary>
        /// The inverse of the constructor's _newfilesonly: true means every PDF is reported again,
        /// false means files that already have a .sent marker are skipped.
        /// </summary>
        private bool _mindenfajltkuld;
        private CymemexTaskControl _allni;
        /// <summary>
        /// Filled by kigyujt and read by levelez and megjelol within one go call.
        /// </summary>
        List<string> fajlok;


        public Notification(string _szerver, int _port, string _usr, string _passw, string _feladocim,
            string _tcim, int _nagysor, string _konyvt, bool _newfilesonly, Logger logparam, CymemexTaskControl _controll) {
            this._smptserver = _szerver;
            this._smtpport = _port;
            this._smtpuser = _usr;
            this._smtppassword = _passw;
            this._cimzett = _tcim;
            this._felado = _feladocim;
            this._maxlevelsor = _nagysor;
            this._workdir = _konyvt;
            this._lokallog = logparam;
            this._allni = _controll;
            _mindenfajltkuld = !_newfilesonly;
            fajlok = new List<string>();
        }
        public void GenerateErrorReport() {
            go();
        }
        /// <summary>
        /// Marking runs only after levelez; if any send throws, the exception leaves go and no
        /// files are marked, so they are reported again next time.
        /// </summary>
        private void go() {
            kigyujt();
            if (fajlok.Count > 0) {
                levelez();
                megjelol();
            }
        }
        public void GenerateTest() {
            elkuld("Test message from Cymemex DDC Software");
        }
        /// <summary>
        /// Sends one message with a 10-second timeout; both the message and the client are disposed
        /// even when Send throws.
        /// </summary>
        private void elkuld(string uzenet) {
            SmtpClient levelkuldo = new SmtpClient();
            levelkuldo.Port = this._smtpport;
            levelkuldo.Host = this._smptserver;
            levelkuldo.Timeout = 10000;
            levelkuldo.DeliveryMethod = SmtpDeliveryMethod.Network;
            levelkuldo.UseDefaultCredentials = false;
            levelkuldo.Credentials = new NetworkCredential(_smtpuser, _smtppassword);
            var level = new MailMessage(_felado, _cimzett, "Report on unprocessed image files " + DateTime.Now.ToString(), uzenet);
            level.BodyEncoding = UTF8Encoding.UTF8;
            level.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
            try {
                levelkuldo.Send(level);
            } finally {
                level.Dispose();
                levelkuldo.Dispose();
            }
        }
        /// <summary>
        /// The header is counted as no lines, and only the first message carries it. With 5 files
        /// and _maxlevelsor 2, three messages go out with 2, 2 and 1 names. A _maxlevelsor of 0 or
        /// less is never reached by nmb, so all names go in one message.
        /// </summary>
        private void levelez() {
            int a, nmb = 0;
            string fajlnev;
            string _levelszoveg = "Cymemex DDC Software - Report of unprocessed image files" + Environment.NewLine;
            _levelszoveg += "----------------------------------------------------------------------" + Environment.NewLine;
            _levelszoveg += "Date:             " + DateTime.Now.ToString() + " (" + (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName) + ")" + Environment.NewLine;
            _levelszoveg += "Server:           " + Environment.MachineName + Environment.NewLine;
            // The folder is taken from the first file only; all files come from the same _workdir.
            _levelszoveg += "Exception folder: " + Path.GetDirectoryName(fajlok[0]) + Environment.NewLine + Environment.NewLine;

            for (a = 0; a < fajlok.Count; a++) {
                fajlnev = Path.GetFileName(fajlok[a]);
                _levelszoveg += fajlnev + Environment.NewLine;
                nmb++;
                if (nmb == _maxlevelsor) {
                    elkuld(_levelszoveg);
                    _levelszoveg = "";
                    nmb = 0;
                }
            }
            if (_levelszoveg.Length != 0) {
                elkuld(_levelszoveg);
                _levelszoveg = "";
                nmb = 0;
            }
        }
        /// <summary>
        /// Path.ChangeExtension replaces ".pdf", so "scan.pdf" is marked by an empty "scan.sent" in
        /// the same folder.
        /// </summary>
        private void megjelol() {
            for (int g = 0; g < fajlok.Count; g++) {
                File.Create(Path.ChangeExtension(fajlok[g], ".sent")).Dispose();
            }
        }
        /// <summary>
        /// Searches only the top level of _workdir for "*.pdf" and clears the list first, so every
        /// call starts fresh.
        /// </summary>
        private void kigyujt() {
            var d = new DirectoryInfo(_workdir);
            var fileek = d.GetFiles("*.pdf");
            fajlok.Clear();
            foreach (var fajl in fileek) {
                string teljesnev = fajl.FullName;
                if (_mindenfajltkuld) {
                    fajlok.Add(teljesnev);
                } else {
                    if (!File.Exists(Path.ChangeExtension(teljesnev, ".sent"))) {
                        fajlok.Add(teljesnev);
                    }
                }
            }
        }
    }
}
