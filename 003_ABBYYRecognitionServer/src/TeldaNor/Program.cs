using System;
using System.ServiceProcess;

namespace TeldaNor
{
    static class Program
    {
        /// <summary>
        /// Runs the service under the service host, or starts and stops it on the console when run
        /// interactively.
        /// </summary>
        static void Main(string[] args)
        {
            CymemexImageBatchSplitterService service = new CymemexImageBatchSplitterService();
            if (Environment.UserInteractive)
            {
                service.TestStartupAndStop(args);
            }
            else
            {
                ServiceBase.Run(service);
            }
        }
    }
}
