// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController), compiled into
// DetectOSIPINetworkManager in place of Mono's, whose GetServices() throws on Linux. It lists the
// services of this machine: the systemd unit files (*.service) in the folders of $SYSTEMD_UNIT_PATH
// (colon separated), or else in systemd's usual unit folders.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        static readonly string[] UnitFolders = { "/etc/systemd/system", "/run/systemd/system", "/lib/systemd/system", "/usr/lib/systemd/system" };

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public static ServiceController[] GetServices()
        {
            string path = Environment.GetEnvironmentVariable("SYSTEMD_UNIT_PATH");
            IEnumerable<string> folders = string.IsNullOrEmpty(path) ? UnitFolders : path.Split(':');
            return folders.Where(Directory.Exists)
                .SelectMany(f => Directory.GetFiles(f, "*.service"))
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .Distinct()
                .Select(n => new ServiceController(n))
                .ToArray();
        }
    }
}
