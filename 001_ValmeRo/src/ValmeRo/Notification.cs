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
        private bool _mindenfajltkuld;
        private CymemexTaskControl _allni;
        List<string> fajlok;


        public Notification(string _szerver, int _port, string _usr, string _passw, string _feladoxxx,
            string _tcim, int _nagysor, string _konyvt, bool _newfilesonly, Logger logparam, CymemexTaskControl _controll) {
            this._smptserver = _szerver;
            this._smtpport = _port;
            this._smtpuser = _usr;
            this._smtppassword = _passw;
            this._cimzett = _tcim;
            this._felado = _feladoxxx;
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
        private void elkuld(string uzenet) {
            SmtpClient levelhelyek = new SmtpClient();
            levelhelyek.Port = this._smtpport;
            levelhelyek.Host = this._smptserver;
            levelhelyek.Timeout = 10000;
            levelhelyek.DeliveryMethod = SmtpDeliveryMethod.Network;
            levelhelyek.UseDefaultCredentials = false;
            levelhelyek.Credentials = new NetworkCredential(_smtpuser, _smtppassword);
            var levelcim = new MailMessage(_felado, _cimzett, "Report on unprocessed image files " + DateTime.Now.ToString(), uzenet);
            levelcim.BodyEncoding = UTF8Encoding.UTF8;
            levelcim.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
            try {
                levelhelyek.Send(levelcim);
            } finally {
                levelcim.Dispose();
                levelhelyek.Dispose();
            }
        }
        private void levelez() {
            int a, nmb = 0;
            string string_mappa;
            string _publikus = "Cymemex DDC Software - Report of unprocessed image files" + Environment.NewLine;
            _publikus += "----------------------------------------------------------------------" + Environment.NewLine;
            _publikus += "Date:             " + DateTime.Now.ToString() + " (" + (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName) + ")" + Environment.NewLine;
            _publikus += "Server:           " + Environment.MachineName + Environment.NewLine;
            _publikus += "Exception folder: " + Path.GetDirectoryName(fajlok[0]) + Environment.NewLine + Environment.NewLine;

            for (a = 0; a < fajlok.Count; a++) {
                string_mappa = Path.GetFileName(fajlok[a]);
                _publikus += string_mappa + Environment.NewLine;
                nmb++;
                if (nmb == _maxlevelsor) {
                    elkuld(_publikus);
                    _publikus = "";
                    nmb = 0;
                }
            }
            if (_publikus.Length != 0) {
                elkuld(_publikus);
                _publikus = "";
                nmb = 0;
            }
        }
        private void megjelol() {
            for (int g = 0; g < fajlok.Count; g++) {
                File.Create(Path.ChangeExtension(fajlok[g], ".sent")).Dispose();
            }
        }
        private void kigyujt() {
            var d = new DirectoryInfo(_workdir);
            var fileek = d.GetFiles("*.pdf");
            fajlok.Clear();
            foreach (var fajl in fileek) {
                string pel = fajl.FullName;
                if (_mindenfajltkuld) {
                    fajlok.Add(pel);
                } else {
                    if (!File.Exists(Path.ChangeExtension(pel, ".sent"))) {
                        fajlok.Add(pel);
                    }
                }
            }
        }
    }
}
