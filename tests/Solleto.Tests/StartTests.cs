/*
 * End-to-end tests that run the agent in a child process and check its startup, registration,
 * logging, shutdown and failure paths through the lines printed by that process and by a
 * controller child. Controller reserves a free port, starts the controller on it and waits for its
 * listening line; Demo points the example at that port through environment variables and passes an
 * iteration count and an optional mode. Child gathers both output streams of a process into one
 * locked list, and WaitFor blocks on it until a line matches or the shared timeout passes. The
 * nested using blocks dispose the demo before the controller, killing whichever is still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Com.Solleto;
using Google.Protobuf;
using Xunit;

namespace Solleto.Tests
{
    /// <summary>
    /// The agent is one per process, so each test runs the example (examples/Demo) as a child process
    /// against the stand-in controller (stubs/Controller), also a child, and reads what both print.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Bounds every wait for a line and for a child to exit; WaitFor returns null once it
        /// passes, which the tests catch with Assert.NotNull.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// Sixty-four hexadecimal characters, the length and alphabet that the start checks below
        /// require.
        /// </summary>
        const string Token = "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef";

        [Fact]
        public void StartConnectsRegistersAndReturnsAfterTheInitialRules()
        {
            using (var controller = Controller(out int port))
            using (var demo = Demo(port, "3"))
            {
                // Registration comes first, then the initial rules; the demo's first item line
                // shows Start returned after them.
                Assert.NotNull(controller.WaitFor(l => l.StartsWith("NewAgentMessage ")));
                Assert.NotNull(controller.WaitFor(l => l == "# sent InitialAugsCommand with 0 rule(s)"));
                Assert.NotNull(demo.WaitFor(l => l.StartsWith("[Demo] item1")));
                var lines = demo.Lines();
                // The connected line must be the demo's very first output line; on failure the
                // message lists every line.
                Assert.True(lines.IndexOf("[Solleto] Successfully connected to controller.") == 0, string.Join("\n", lines));
            }
        }

        [Fact]
        public void StartLambdaThenDisposeSendsWhatWasQueued()
        {
            // A rule without an id makes the agent log an error while it takes the initial rules,
            // before StartLambda returns; the example disposes the starter at once and exits.
            using (var controller = Controller(out int port, RuleFile("{}")))
            using (var demo = Demo(port, "0", "--lambda"))
            {
                Assert.True(demo.Exited());
                Assert.Contains("[Demo] flushed", demo.Lines());
                Assert.NotNull(controller.WaitFor(l => l == "# closed"));
                // The bad rule's log reached the controller before it closed, showing disposal
                // sent what was queued.
                Assert.Contains(controller.Lines(), l => l.StartsWith("LogMessage ") && l.Contains("Failed to parse initial augs"));
            }
        }

        [Fact]
        public void LogRecordsAtOrAboveTheLevelGoToStderrAndTheController()
        {
            using (var controller = Controller(out int port, RuleFile("{}")))
            using (var demo = Demo(port, "5", env: new Dictionary<string, string> { { "SOLLETO_LOG_TO_STDERR", "true" }, { "SOLLETO_LOG_LEVEL", "WARNING" } }))
            {
                string record = controller.WaitFor(l => l.StartsWith("LogMessage "));
                Assert.NotNull(record);
                // The controller prints each message as its name, a space and its JSON form, so
                // the prefix is cut before parsing.
                var message = JsonParser.Default.Parse<LogMessage>(record.Substring("LogMessage ".Length));
                Assert.Equal(LogMessage.Types.LogLevel.Error, message.Level);
                Assert.Equal("Failed to parse initial augs", message.Text);
                Assert.Equal("ZalviTro.Com.CommandHandler", message.ClassName);
                Assert.NotNull(demo.WaitFor(l => l.Contains(" ERROR [Solleto] Failed to parse initial augs")));
                Assert.DoesNotContain(demo.Lines(), l => l.Contains(" INFO [Solleto] ") || l.Contains(" DEBUG [Solleto] "));
                Assert.DoesNotContain(controller.Lines(), l => l.StartsWith("LogMessage ") && (l.Contains("\"INFO\"") || l.Contains("\"DEBUG\"")));
            }
        }

        [Fact]
        public void AgentInformationCarriesLabelsTagsAndSource()
        {
            var env = new Dictionary<string, string>
            {
                { "SOLLETO_LABELS", "env:test, team:a" },
                { "SOLLETO_ROOK_TAGS", "'one;two'" },
                { "SOLLETO_COMMIT", "c0ffee" },
                { "SOLLETO_REMOTE_ORIGIN", "https://git.example/demo.git" },
            };
            using (var controller = Controller(out int port))
            using (var demo = Demo(port, "3", env: env))
            {
                string line = controller.WaitFor(l => l.StartsWith("NewAgentMessage "));
                Assert.NotNull(line);
                AgentInformation info = JsonParser.Default.Parse<NewAgentMessage>(line.Substring("NewAgentMessage ".Length)).AgentInfo;
                // Labels are split on commas into key:value pairs, with the space after the comma
                // trimmed.
                Assert.Equal("test", info.Labels["env"]);
                Assert.Equal("a", info.Labels["team"]);
                // The surrounding quotes are dropped and the rest split on semicolons.
                Assert.Equal(new[] { "one", "two" }, info.Tags.ToArray());
                Assert.Equal("c0ffee", info.Scm.Commit);
                Assert.Equal("https://git.example/demo.git", info.Scm.Origin);
                Assert.Contains(info.Scm.Sources, s => s.Commit == "c0ffee" && s.RemoteOriginUrl == "https://git.example/demo.git");
                // The reported process id is the demo child's.
                Assert.Equal((uint)demo.Process.Id, info.ProcessId);
                Assert.Equal("dotnet", info.Platform.Platform);
            }
        }

        [Fact]
        public void ShutdownClosesTheConnection()
        {
            using (var controller = Controller(out int port))
            using (var demo = Demo(port, "1", env: new Dictionary<string, string> { { "SOLLETO_LOG_TO_STDERR", "true" } }))
            {
                // The demo runs with no token set, which the controller logs as (none).
                Assert.NotNull(controller.WaitFor(l => l == "# connected, token (none)"));
                Assert.True(demo.Exited());
                Assert.Equal(0, demo.Process.ExitCode);
                Assert.NotNull(controller.WaitFor(l => l == "# closed"));
                var lines = demo.Lines();
                Assert.Contains(lines, l => l.EndsWith("INFO [Solleto] Shutting down"));
                Assert.Contains(lines, l => l.EndsWith("INFO [Solleto] Exit handler finished"));
                // The monitor is off unless enabled, so none of its lines appear.
                Assert.DoesNotContain(lines, l => l.Contains("Process monitor"));
            }
        }

        [Fact]
        public void MonitorLogsTheProcessWhenNotDisabled()
        {
            // Setting the disable flag to false is what turns the monitor on here.
            var env = new Dictionary<string, string> { { "SOLLETO_LOG_TO_STDERR", "true" }, { "SOLLETO_DISABLE_MONITOR", "false" } };
            using (var controller = Controller(out int port))
            using (var demo = Demo(port, "2", env: env))
            {
                Assert.NotNull(demo.WaitFor(l => l.Contains("INFO [Solleto] Process monitor: cpu time ")));
            }
        }

        [Theory]
        [InlineData("SOLLETO_CONTROLLER_HOST", "", "No Solleto token was supplied. Make sure to pass the Solleto Token when starting the rook")]
        [InlineData("SOLLETO_TOKEN", "abc", "Solleto token should be 64 characters")]
        [InlineData("SOLLETO_TOKEN", "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcde!", "Solleto token must consist of only hexadecimal characters")]
        [InlineData("SOLLETO_LABELS", "$env:prod", "Invalid label: must not start with the '$' character")]
        [InlineData("SOLLETO_CONTROLLER_PORT", "80a", "The input string '80a' was not in a correct format.")]
        public void StartFailsBeforeConnecting(string variable, string value, string message)
        {
            // No controller is started, so port 1 only fills the variable; each failure happens
            // before any connection.
            using (var demo = Demo(1, "0", env: new Dictionary<string, string> { { variable, value } }))
            {
                Assert.True(demo.Exited());
                // The first start-failure line must carry exactly the expected message.
                Assert.Equal("[Solleto] Failed to start agent: " + message, demo.Lines().First(l => l.StartsWith("[Solleto] Failed to start agent")));
                Assert.DoesNotContain("[Solleto] Successfully connected to controller.", demo.Lines());
            }
        }

        [Fact]
        public void StartFailsWhenTheControllerRefusesTheToken()
        {
            // Sixty-four f characters pass the format checks, so only the controller's refusal can
            // stop the start.
            string other = new string('f', 64);
            using (var controller = Controller(out int port, "--token", Token))
            using (var demo = Demo(port, "0", env: new Dictionary<string, string> { { "SOLLETO_TOKEN", other } }))
            {
                Assert.NotNull(controller.WaitFor(l => l == "# refused token " + other + " with 403"));
                // The failure message shows only the first six characters of the token.
                Assert.NotNull(demo.WaitFor(l => l == "[Solleto] Failed to start agent: The Solleto token supplied (ffffff...) is not valid; please check the token and try again"));
            }
        }

        /// <summary>
        /// Writes JSON to a new temporary file and returns its path, which the tests pass to the
        /// controller as an extra argument.
        /// </summary>
        static string RuleFile(string json)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, json);
            return path;
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the listener is stopped again so the
        /// controller can bind it, and args follow --port on the command line.
        /// </summary>
        static Child Controller(out int port, params string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var child = new Child("stubs/Controller", "Controller.dll", new[] { "--port", port.ToString() }.Concat(args), new Dictionary<string, string>());
            // Waiting for the listening line keeps the demo from starting before the controller
            // accepts connections.
            Assert.NotNull(child.WaitFor(l => l.StartsWith("# listening on ")));
            return child;
        }

        /// <summary>
        /// iterations is the example's first argument and mode, when given, its second; TryAdd
        /// keeps any host or port the test already set.
        /// </summary>
        static Child Demo(int port, string iterations, string mode = null, Dictionary<string, string> env = null)
        {
            env = env ?? new Dictionary<string, string>();
            env.TryAdd("SOLLETO_CONTROLLER_HOST", "ws://127.0.0.1");
            env.TryAdd("SOLLETO_CONTROLLER_PORT", port.ToString());
            return new Child("examples/Demo", "Demo.dll", mode == null ? new[] { iterations } : new[] { iterations, mode }, env);
        }

        /// <summary>A child `dotnet` process whose stdout and stderr lines are collected.</summary>
        class Child : IDisposable
        {
            public readonly Process Process;
            private readonly List<string> lines = new List<string>();

            public Child(string project, string dll, IEnumerable<string> args, Dictionary<string, string> env)
            {
                // The test runs from tests/Solleto.Tests/bin/<configuration>/<framework>/, the
                // projects build to the same bin/<configuration>/<framework>/ under their folders.
                string bin = AppContext.BaseDirectory.TrimEnd('/');
                string framework = Path.GetFileName(bin), configuration = Path.GetFileName(Path.GetDirectoryName(bin));
                // Five levels up from bin passes framework, configuration, bin, Solleto.Tests and
                // tests, reaching the repository root.
                string root = Path.GetFullPath(Path.Combine(bin, "../../../../.."));
                // Standard input is redirected too, so the child gets its own pipe instead of the
                // runner's input.
                var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false };
                start.ArgumentList.Add(Path.Combine(root, project, "bin", configuration, framework, dll));
                foreach (string a in args)
                {
                    start.ArgumentList.Add(a);
                }
                // SOLLETO_ variables inherited from the test runner are removed so each child sees
                // only what the test sets.
                foreach (string key in start.Environment.Keys.Where(k => k.StartsWith("SOLLETO_")).ToList())
                {
                    start.Environment.Remove(key);
                }
                foreach (var kv in env)
                {
                    start.Environment[kv.Key] = kv.Value;
                }
                Process = new Process { StartInfo = start };
                // Both streams feed one list, so WaitFor and Lines see stdout and stderr lines in
                // arrival order.
                Process.OutputDataReceived += (s, e) => Add(e.Data);
                Process.ErrorDataReceived += (s, e) => Add(e.Data);
                Process.Start();
                // The read events fire on other threads, which is why Add takes the lock.
                Process.BeginOutputReadLine();
                Process.BeginErrorReadLine();
            }

            private void Add(string line)
            {
                // A null line marks the end of a stream and is not stored.
                if (line == null)
                {
                    return;
                }
                lock (lines)
                {
                    lines.Add(line);
                    // Wakes every WaitFor blocked on the list so each rechecks for its line.
                    Monitor.PulseAll(lines);
                }
            }

            public List<string> Lines()
            {
                lock (lines)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while
                    // output keeps arriving.
                    return lines.ToList();
                }
            }

            /// <summary>
            /// Returns the first matching line already seen or arriving before the deadline, or
            /// null once Timeout has passed; Monitor.Wait releases the lock while waiting and Add
            /// wakes it.
            /// </summary>
            public string WaitFor(Func<string, bool> match)
            {
                DateTime end = DateTime.Now + Timeout;
                lock (lines)
                {
                    while (true)
                    {
                        string found = lines.FirstOrDefault(match);
                        TimeSpan left = end - DateTime.Now;
                        if (found != null || left <= TimeSpan.Zero)
                        {
                            return found;
                        }
                        Monitor.Wait(lines, left);
                    }
                }
            }

            // Waits for the process to end and for its output to be read to the end.
            public bool Exited()
            {
                // The timed wait does not wait for redirected output to drain; the untimed
                // WaitForExit after it does, once the process is known to have ended.
                if (!Process.WaitForExit((int)Timeout.TotalMilliseconds))
                {
                    return false;
                }
                Process.WaitForExit();
                return true;
            }

            public void Dispose()
            {
                if (!Process.HasExited)
                {
                    // Kill(true) also ends the child's own descendant processes.
                    Process.Kill(true);
                }
                // Waits for the exit and the end of output before the process object is disposed.
                Process.WaitForExit();
                Process.Dispose();
            }
        }
    }
}
