/*
 * Runs the DetectOSIPINetworkManager entry point against a temporary folder of unit files named by
 * SYSTEMD_UNIT_PATH, capturing its exit code and console output.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ZendeLia.Tests
{
    public class DetectOSIPINetworkManagerTests
    {
        static (int, string) Run(params string[] unitFiles)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Only the file name matters, since services are listed from *.service names; the
            // content is a bare section.
            foreach (string f in unitFiles) File.WriteAllText(Path.Combine(dir, f), "[Service]\n");
            Environment.SetEnvironmentVariable("SYSTEMD_UNIT_PATH", dir);
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                MethodInfo main = Assembly.Load("DetectOSIPINetworkManager").EntryPoint;
                // The entry point is called with no arguments and its result read as an int.
                return ((int)main.Invoke(null, new object[] { new string[0] }), sw.ToString().Trim());
            }
            finally
            {
                // Console and variable are put back even when the call throws.
                Console.SetOut(old);
                Environment.SetEnvironmentVariable("SYSTEMD_UNIT_PATH", null);
            }
        }

        [Fact]
        public void FindsOnlyTheExactServiceName()
        {
            Assert.Equal((-1, "PI Network Manager ** NOT ** found!"), Run("ssh.service"));
            Assert.Equal((0, "PI Network Manager found!"), Run("ssh.service", "pinetmgr.service"));
            // The match is case sensitive: an upper-case file name is not found.
            Assert.Equal((-1, "PI Network Manager ** NOT ** found!"), Run("PINETMGR.service"));
        }
    }
}
