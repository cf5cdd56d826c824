/*
 * xUnit tests that check ActivedStat's network, settings and request methods against values read
 * straight from /sys/class/net and the app's settings. The request test starts the channelstat
 * server on the port named by http_proxy. It then reads both the Actived.xml that ActivedStat
 * writes and the record file where the server logs each content string it accepted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace AdbTools.Tests
{
    /// <summary>
    /// ActivedStat's jobs on this machine, through the stand-ins in stubs/ (WMI, ipconfig and the
    /// channel statistics server, reached through the http_proxy that the test command sets).
    /// </summary>
    public class ActivedStatTests
    {
        /// <summary>
        /// The adapters of /sys/class/net but lo, by name.
        /// </summary>
        private static string[] Adapters()
        {
            // Loopback is dropped and the rest are sorted ordinally, the same order in which
            // ManagementClass lists adapters.
            return Directory.GetDirectories("/sys/class/net").Where(d => Path.GetFileName(d) != "lo").OrderBy(d => d, StringComparer.Ordinal).ToArray();
        }

        private static string Read(string adapter, string name)
        {
            // Upper-casing turns operstate up into UP and matches the upper-cased MAC that
            // ManagementClass reports.
            return File.ReadAllText(Path.Combine(adapter, name)).Trim().ToUpperInvariant();
        }

        [Fact]
        public void ActivedRequestKeepsTheServersReplyInActivedXml()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            Assert.False(string.IsNullOrEmpty(proxy), "the test command sets http_proxy");
            string record = Path.Combine(Path.GetTempPath(), "channelstat-" + Guid.NewGuid().ToString("N"));
            // Removing Actived.xml first means the load below succeeds only if this run wrote it.
            string actived = Path.Combine(Application.StartupPath, "Actived.xml");
            File.Delete(actived);

            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "channelstat.exe");
            // The server listens on the proxy's port, so proxied requests reach it, and it gets
            // the record path so the test can read what it accepted.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + server + "\" " + new Uri(proxy).Port + " \"" + record + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process channelstat = Process.Start(start))
            {
                try
                {
                    // The server prints its line only after listener.Start, so reading it keeps
                    // the request from reaching a closed port.
                    channelstat.StandardOutput.ReadLine();
                    ActivedStat.ActivedRequest();
                }
                finally
                {
                    // Serve runs in an endless loop, so the process has to be killed, here in
                    // finally even if the request throws.
                    channelstat.Kill();
                    channelstat.WaitForExit();
                }
            }
            XmlDocument reply = new XmlDocument();
            reply.Load(actived);
            Assert.Equal("actived", reply.DocumentElement.Name);
            string head = Regex.Escape(Application.ProductVersion + "_c01_s02_");
            string mac = Regex.Escape(ActivedStat.GetNetCardMacAddress());
            // The record line must be version, c01, s02, hex digits, anything, the MAC, and a
            // 14-digit number, joined by underscores.
            Assert.Matches("^" + head + "[0-9A-F]+_.*_" + mac + "_[0-9]{14}$", File.ReadAllText(record).Trim());

            File.Delete(actived);
            // The server is dead by now, so the request fails, and no Actived.xml must appear for
            // that failure.
            ActivedStat.ActivedRequest();
            Assert.False(File.Exists(actived));
        }

        [Fact]
        public void MacAddressesComeFromWmiAndIpconfig()
        {
            string[] adapters = Adapters();
            // The expected value is the last adapter whose state is up, or empty when none is.
            string up = adapters.Where(a => Read(a, "operstate") == "UP").Select(a => Read(a, "address")).LastOrDefault() ?? "";
            Assert.Equal(up, ActivedStat.GetNetCardMacAddress());
            // For ipconfig the expected value is a leading space plus the last adapter's address
            // with dashes, or empty when there are no adapters.
            string last = adapters.Length == 0 ? "" : " " + Read(adapters.Last(), "address").Replace(':', '-');
            Assert.Equal(last, ActivedStat.GetMacByIPConfig());
        }

        [Fact]
        public void GetSettingStringReadsAppSettings()
        {
            Assert.Equal("c01", ActivedStat.GetSettingString("Cid"));
            // A key missing from the settings yields N, not null or an exception.
            Assert.Equal("N", ActivedStat.GetSettingString("Missing"));
        }
    }
}
