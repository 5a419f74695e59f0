using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Runs Windows Forms code on a UI thread of its own and answers dialogs (modal forms and
    /// message boxes) as a user would, once they show.
    /// </summary>
    public static class Ui
    {
        private static readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        public static readonly List<string> Seen = new List<string>();

        private static Control pump;

        /// <summary>
        /// One UI thread for every test, as a program has: what a form posts to its thread runs
        /// there.
        /// </summary>
        private static Control Pump()
        {
            if (pump == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread t = new Thread(() =>
                {
                    pump = new Control();
                    pump.CreateControl();
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) => Respond();
                    timer.Start();
                    ready.Set();
                    Application.Run();
                });
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Start();
                ready.WaitOne();
            }
            return pump;
        }

        public static void Run(Action body)
        {
            Exception error = null;
            answers.Clear();
            Seen.Clear();
            ManualResetEvent done = new ManualResetEvent(false);
            Control p = Pump();
            ThreadExceptionEventHandler fault = (s, e) =>
            {
                error = error ?? e.Exception;
                foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList())
                {
                    f.Close();
                }
            };
            Application.ThreadException += fault;
            p.BeginInvoke(new Action(() =>
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    error = e;
                }
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    f.Dispose();
                }
                done.Set();
            }));
            bool finished = done.WaitOne(180000);
            Application.ThreadException -= fault;
            if (!finished)
            {
                throw new TimeoutException("The forms did not finish: " + string.Join(", ", Seen) + "; open: "
                    + string.Join(", ", Application.OpenForms.Cast<Form>().ToList().Select(f => f.Text + ": " + Message(f))));
            }
            if (error != null)
            {
                throw new Exception(error.Message + " (dialogs seen: " + string.Join(", ", Seen) + ")", error);
            }
        }

        /// <summary>
        /// The next visible form whose title or message contains the text gets the answer.
        /// </summary>
        public static void Answer(string text, Action<Form> answer)
        {
            answers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(
                f => f.Text.Contains(text) || Message(f).Contains(text), answer));
        }

        private static void Respond()
        {
            // The newest form first: a modal dialog is answered before the forms beneath it.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).Reverse().ToList())
            {
                KeyValuePair<Func<Form, bool>, Action<Form>> a = answers.FirstOrDefault(kv => kv.Key(f));
                if (a.Value != null)
                {
                    answers.Remove(a);
                    Seen.Add(f.Text + ": " + Message(f));
                    // Answered from the message queue, not inside the timer tick: a modal box the
                    // answer opens then still gets its own answer.
                    f.BeginInvoke(new Action(() => a.Value(f)));
                    return;
                }
            }
        }

        /// <summary>
        /// The form's labels, or the text that Mono's message box paints itself.
        /// </summary>
        private static string Message(Form f)
        {
            System.Reflection.FieldInfo text = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return text != null ? Convert.ToString(text.GetValue(f)) : string.Join(" ", All<Label>(f).Select(l => l.Text));
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T)
                {
                    yield return (T)c;
                }
                foreach (T inner in All<T>(c))
                {
                    yield return inner;
                }
            }
        }

        public static T Get<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Clicks the button whose caption is the text.
        /// </summary>
        public static void Click(Control root, string caption)
        {
            All<Button>(root).First(b => b.Text.Replace("&", "") == caption).PerformClick();
        }

        /// <summary>
        /// Types into the form's first text box and clicks a button.
        /// </summary>
        public static Action<Form> Type(string text, string button = "OK")
        {
            return f =>
            {
                All<TextBox>(f).First().Text = text;
                Click(f, button);
            };
        }
    }
}
