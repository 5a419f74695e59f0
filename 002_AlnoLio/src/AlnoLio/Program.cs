/*
 * Starts the desktop program: when CymemexSysControl.IsServerVersion returns true it shows a
 * message and stops; otherwise it routes unhandled exceptions to ErrorDialog, calls WarmUpLicences
 * and runs mainfrm until that form closes.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using Vintasoft.Imaging;
using System.Media;
using ValmeRo;
using NLog;

namespace AlnoLio
{
	static class Program
	{

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			if (CymemexSysControl.IsServerVersion())
			{
				MessageBox.Show("This program can be run on Windows desktop operating systems.", "Cymemex DDC ScanStation", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ErrorDialog.On_UIThreadException);
			// CatchException sends UI-thread exceptions to the ThreadException handler, and it
			// must be set before any window is created.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ErrorDialog.OnCurrentDomain_UnhandledException);
			CymemexSysControl.WarmUpLicences();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new mainfrm());
		}

	}

}
