/*
 * Runs the landing server from stubs/LandingServer and the StartAuto autopilot as two Mono
 * processes, then checks under two LANG cultures that the autopilot's first landing ends with the
 * server's success line and that the autopilot exits on its own. The server's output is read
 * asynchronously, and one handler sets two events: one when the server is listening and one when
 * landing 1 reports its result. The test waits on these in order, starting the autopilot only
 * after the first one, and kills both processes in the finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class AutopilotTest
    {
        // tests/bin/<Configuration>/net10.0/: the other projects are built with the same configuration.
        static readonly DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
        /// <summary>
        /// For example, …/tests/bin/Debug/net10.0 climbs through Debug, bin and tests, so four
        /// parents up is the repository root.
        /// </summary>
        static readonly string root = output.Parent.Parent.Parent.Parent.FullName;

        static Process Mono(string project, string exe, string lang = "cs_CZ.UTF-8")
        {
            // The working directory becomes, for example, root/StartAuto/bin/Debug/net48, and the
            // exe name is resolved against it. Standard output must be redirected for
            // BeginOutputReadLine.
            var info = new ProcessStartInfo("mono", exe)
            {
                WorkingDirectory = Path.Combine(root, project, "bin", output.Parent.Name, "net48"),
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            // LANG selects the culture Mono gives the program. cs_CZ uses a comma decimal
            // separator, while the server always writes numbers with a dot.
            info.Environment["LANG"] = lang;
            return Process.Start(info);
        }

        // Under a comma-decimal culture and under a dot-decimal one: the autopilot lands and then stops.
        [Theory]
        [InlineData("cs_CZ.UTF-8")]
        [InlineData("en_US.UTF-8")]
        public void AutopilotLandsTheFirstLanding(string lang)
        {
            string result = null;
            var listening = new ManualResetEventSlim();
            var ended = new ManualResetEventSlim();
            using (var server = Mono("stubs/LandingServer", "LandingServer.exe"))
            {
                Process autopilot = null;
                try
                {
                    server.OutputDataReceived += (sender, e) =>
                    {
                        // Null data marks the end of the server's output stream.
                        if (e.Data == null) return;
                        if (e.Data.StartsWith("Listening")) listening.Set();
                        // The server prints "id result" only when a landing ends. Ids start at 1
                        // for the first /start, and "10 …" does not match.
                        if (e.Data.StartsWith("1 ")) { result = e.Data; ended.Set(); }
                    };
                    server.BeginOutputReadLine();
                    // The autopilot starts only after the server listens, so its first request is
                    // not refused.
                    Assert.True(listening.Wait(TimeSpan.FromSeconds(30)), "the stand-in did not start");
                    autopilot = Mono("StartAuto", "StartAuto.exe", lang);
                    // Reading the redirected output keeps the pipe drained, so the autopilot
                    // cannot block on a full buffer.
                    autopilot.BeginOutputReadLine();
                    Assert.True(ended.Wait(TimeSpan.FromMinutes(2)), "landing 1 did not end");
                    Assert.Equal("1 Zdar!", result);
                    // Waits up to 10000 ms for the autopilot to end by itself after the landing.
                    Assert.True(autopilot.WaitForExit(10000), "the autopilot went on after the landing");
                }
                finally
                {
                    if (autopilot != null) { autopilot.Kill(); autopilot.Dispose(); }
                    server.Kill();
                }
            }
        }
    }
}
