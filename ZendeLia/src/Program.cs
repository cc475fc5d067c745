/*
 * Runs frmMain only when this process newly creates a mutex named after the assembly's full name,
 * so a second instance exits at once; GC.KeepAlive keeps the mutex held until Application.Run
 * returns.
 */
namespace ZendeLia
{
    using System;
    using System.Reflection;
    using DevExpress.LookAndFeel;
    using System.Windows.Forms;
    using System.Threading;

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            bool createdNew;
            Mutex mutex = new Mutex(true, Assembly.GetExecutingAssembly().FullName, out createdNew);
            if (!createdNew)
            {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
            GC.KeepAlive(mutex);

        }
    }
}
