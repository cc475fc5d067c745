// Stand-in for the Windows named mutex (System.Threading.Mutex) that Program.Main takes so that only
// one copy of the program runs, compiled into HistorianInterface in place of Mono's, whose named
// mutexes are local to one process. The name is held as an exclusive lock (flock) on a file of that
// name in the temporary folder; the system releases it when the process ends.
using System.IO;
using System.Runtime.InteropServices;

namespace System.Threading
{
    internal sealed class Mutex
    {
        const int O_RDWR = 2, O_CREAT = 0x40, LOCK_EX = 2, LOCK_NB = 4;

        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags, int mode);

        [DllImport("libc", SetLastError = true)]
        static extern int flock(int fd, int operation);

        public Mutex(bool initiallyOwned, string name, out bool createdNew)
        {
            int fd = open(Path.Combine(Path.GetTempPath(), name + ".lock"), O_RDWR | O_CREAT, Convert.ToInt32("666", 8));
            createdNew = fd >= 0 && flock(fd, LOCK_EX | LOCK_NB) == 0;
        }
    }
}
