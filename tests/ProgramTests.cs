using System;
using System.Diagnostics;
using System.Reflection;
using Xunit;

namespace ZendeLia.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void SecondCopyExitsAtOnce()
        {
            // This process holds the mutex named after the assembly, as Program.Main takes it; a
            // copy started now must leave at once instead of opening its window.
            Assembly program = typeof(frmMain).Assembly;
            var args = new object[] { true, program.FullName, null };
            object firstCopy = Activator.CreateInstance(program.GetType("System.Threading.Mutex", true), args);
            Assert.True((bool)args[2]);

            using (Process second = Process.Start(new ProcessStartInfo("mono", "\"" + program.Location + "\"") { UseShellExecute = false }))
            {
                bool exited = second.WaitForExit(20000);
                if (!exited)
                    second.Kill();
                Assert.True(exited);
                Assert.Equal(0, second.ExitCode);
            }
            GC.KeepAlive(firstCopy);
        }
    }
}
