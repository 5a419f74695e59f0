using System;
using System.Threading;
using System.Windows.Forms;

namespace AlnoLio
{
    /// <summary>
    /// Shows the message of an exception nothing else caught, on the UI thread and for the domain.
    /// </summary>
    public static class ErrorDialog
    {
        public static void On_UIThreadException(object sender, ThreadExceptionEventArgs t)
        {
            MessageBox.Show(t.Exception.Message, "Cymemex DDC ScanStation - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void OnCurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            MessageBox.Show(ex != null ? ex.Message : Convert.ToString(e.ExceptionObject), "Cymemex DDC ScanStation - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
