/*
 * Sets up and drives the service in-process for tests. The constructor creates a temporary root
 * and writes an .ini that points every folder setting at a subfolder of that root. Extra
 * "Key=Value" arguments override the defaults. Start makes the root the working folder and calls
 * the service's protected OnStart through reflection. Stop or Dispose calls OnStop. Log reads back
 * only what the log files gained after the host was made, while Field and Tick reach private state
 * and timer handlers by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using TeldaNor;

namespace Tests
{
    /// <summary>
    /// Runs the CymemexDDCServer service in-process as its host does: the .ini in the working
    /// folder (the service's name has no '\' on Linux), OnStart, then OnStop.
    /// </summary>
    public sealed class ServiceHost : IDisposable
    {
        public readonly string Root;
        private readonly CymemexImageBatchSplitterService service = new CymemexImageBatchSplitterService();
        private bool started;
        private readonly int logStart;

        public ServiceHost(params string[] settings)
        {
            Root = Samples.TempFolder("svc");
            Dictionary<string, string> ini = new Dictionary<string, string>
            {
                { "ImageSourceFolder", Folder("in") }, { "ImageDestinationFolder", Folder("out") },
                { "ImageExceptionFolder", Folder("err") }, { "ImageProcessedFolder", Folder("proc") },
                { "ImageVerificationFolder", Folder("man") }, { "OCRDestinationFolder", Folder("ocr") },
                { "Prefix", "DOC" }, { "FileRetentionDays", "0" }, { "OCRLanguages", "{English}" },
            };
            foreach (string s in settings)
            {
                // The key is the text before the first '=' and the value is everything after it,
                // so "A=b=c" sets A to "b=c". A later duplicate overwrites an earlier one or a
                // default.
                ini[s.Split('=')[0]] = s.Substring(s.IndexOf('=') + 1);
            }
            // Taken before the service runs, this length is the offset that Log cuts at, so
            // messages from earlier hosts in the same logs folder are skipped.
            logStart = AllLogs().Length;
            // Writes a "[applicationSettings]" header, then one "Key = Value" line per entry.
            File.WriteAllLines(Path.Combine(Root, "TeldaNor.ini"),
                new[] { "[applicationSettings]" }.Concat(ini.Select(kv => kv.Key + " = " + kv.Value)));
        }

        public string Folder(string name)
        {
            string dir = Path.Combine(Root, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public string this[string relative]
        {
            get { return Path.Combine(Root, relative); }
        }

        public void Start()
        {
            // This changes the working folder for the whole process, and the .ini is looked up
            // there.
            Environment.CurrentDirectory = Root;
            Call("OnStart", new object[] { new string[0] });
            // Set only after OnStart returns, so a start that throws leaves Stop and Dispose with
            // nothing to call.
            started = true;
        }

        public void Stop()
        {
            // The flag makes Stop safe to call twice, so Dispose after an explicit Stop does not
            // run OnStop again.
            if (started)
            {
                started = false;
                Call("OnStop", new object[0]);
            }
        }

        /// <summary>
        /// What the service logged since this host was made.
        /// </summary>
        public string Log()
        {
            return AllLogs().Substring(logStart);
        }

        private static string AllLogs()
        {
            string logs = Path.Combine(Path.GetDirectoryName(typeof(ServiceHost).Assembly.Location), "logs");
            if (!Directory.Exists(logs))
            {
                return "";
            }
            // Files are concatenated in name order, which keeps the logStart offset pointing into
            // the same combined text.
            return string.Concat(Directory.GetFiles(logs).OrderBy(f => f).Select(f =>
            {
                // FileShare.ReadWrite lets a log that the service still holds open for writing be
                // read.
                using (StreamReader r = new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return r.ReadToEnd();
                }
            }));
        }

        public T Field<T>(string name)
        {
            return (T)typeof(CymemexImageBatchSplitterService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
        }

        /// <summary>
        /// What a timer tick of the service calls.
        /// </summary>
        public void Tick(string handler)
        {
            typeof(CymemexImageBatchSplitterService).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, null });
        }

        private void Call(string name, object[] args)
        {
            try
            {
                // OnStart and OnStop are looked up on ServiceBase, so Invoke dispatches to the
                // service's overrides.
                typeof(ServiceBase).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
            }
            catch (TargetInvocationException e)
            {
                // Unwrapping lets tests assert on the service's own exception type, such as
                // InvalidOperationException.
                throw e.InnerException;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
