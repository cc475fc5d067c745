using System;
using System.Linq;
using System.ServiceProcess;

namespace DetectOSIPINetworkManager
{
    class Program
    {
        /// <summary>
        /// Main program.
        /// </summary>
        /// <param name="args">program arguments: [0] - *none*</param>
        static int Main(string[] args)
        {
            //check for pinetmgr service
            ServiceController svc = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "pinetmgr");

            // The name comparison is ordinal and case-sensitive, so a service registered under a
            // differently cased name is reported missing. Only presence is checked; a stopped
            // service still counts as found.
            if (svc != null)
            {
                //service exists!
                Console.WriteLine("PI Network Manager found!");
                return 0;
            }
            else
            {
                //service missing
                Console.WriteLine("PI Network Manager ** NOT ** found!");
                // A missing service gives exit code -1, which the calling script reads as failure;
                // 0 means found.
                return -1;
            }
        }
    }
}
