/*
 * Exercises file-line rules end to end. Each test builds a rule's JSON, sends it through
 * CommandHandler as an AddAugCommand, then calls the marked method in BreakpointTargets or in a
 * later-loaded assembly. A recording Output keeps every rule status and every reported frame
 * namespace, so tests check both the status sequence and the collected values. All tests share the
 * process-wide trigger services, and Dispose clears their rules so one test's breakpoints never
 * fire in another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Com.Solleto;
using Google.Protobuf.WellKnownTypes;
using Xunit;
using ZalviTro;
using ZalviTro.Com;
using ZalviTro.Processor;
using ZalviTro.Processor.Namespaces;

namespace Solleto.Tests
{
    public class BreakpointTests : IDisposable
    {
        private class RecordingOutput : Output
        {
            public List<string> statuses = new List<string>();
            public List<Namespace> reports = new List<Namespace>();

            public RecordingOutput() : base(false)
            {
            }

            public override void SendRuleStatus(string ruleId, string active, RookError error)
            {
                // A status is the state, followed by ": " and the error's message when there is
                // one, as in "Error: File hashes do not match!".
                statuses.Add(active + (error == null ? "" : ": " + error.getMessage()));
            }

            public override void SendUserMessage(string augId, string messageId, Namespace arguments)
            {
                // Reports are kept in arrival order, and Reported reads them by index.
                reports.Add(arguments);
            }
        }

        private readonly RecordingOutput output = new RecordingOutput();
        private readonly AugManager augManager;

        /// <summary>
        /// The instrumentation is one per process: the agent's own trigger services are used, and
        /// each test's rules are cleared after it.
        /// </summary>
        public BreakpointTests()
        {
            Singleton.Instance.StartServices(true);
            // The manager sends rule statuses and user messages to the recording output.
            augManager = new AugManager(Singleton.Instance.GetTriggerServices(), output);
        }

        public void Dispose()
        {
            Singleton.Instance.GetTriggerServices().ClearAugs();
        }

        /// <summary>
        /// Adds a rule on the line whose marker comment is given; its set operation copies each
        /// named frame variable into the store.
        /// </summary>
        private void AddRule(string id, string file, int line, string extra = "", params string[] variables)
        {
            // Each name becomes a store path fed from the frame: for a and label the paths are
            // "store.a":"frame.a","store.label":"frame.label".
            var paths = string.Join(",", variables.Select(v => "\"store." + v + "\":\"frame." + v + "\""));
            var operations = variables.Length == 0 ? "" : "{\"name\":\"set\",\"paths\":{" + paths + "}}";
            // extra is inserted after lineno inside the location object, so it must start with a
            // comma. With no variables the operations array is empty and the rule collects
            // nothing.
            var command = new AddAugCommand { AugJson = "{\"id\":\"" + id + "\",\"location\":{\"name\":\"file_line\",\"filename\":\"" + file +
                "\",\"lineno\":" + line + extra + "},\"action\":{\"operations\":[" + operations + "]}}" };
            new CommandHandler(augManager).DispatchMessage("AddAugCommand", Any.Pack(command));
        }

        private object Reported(string name, int report = 0)
        {
            // Takes the report at that index, looks up the name in its container and unwraps the
            // .NET object; any other namespace type throws InvalidCastException.
            return ((DotNetObjectNamespace)((ContainerNamespace)output.reports[report]).namespaces[name]).obj;
        }

        [Fact]
        public void RuleOnALineReportsTheFrameAndIsRemoved()
        {
            var target = new BreakpointTargets();
            AddRule("sum", "Solleto.Tests/BreakpointTargets.cs", BreakpointTargets.Line("sum"), "", "a", "label", "doubled", "this");
            // Sum(4, "x") gives doubled 8, and "this" is the same target object.
            target.Sum(4, "x");
            Assert.Equal(new[] { "Pending", "Active" }, output.statuses);
            Assert.Equal(4, Reported("a"));
            Assert.Equal("x", Reported("label"));
            Assert.Equal(8, Reported("doubled"));
            Assert.Same(target, Reported("this"));

            new CommandHandler(augManager).DispatchMessage("RemoveAugCommand", Any.Pack(new RemoveAugCommand { AugId = "sum" }));
            // After removal Sum runs plain: doubled 10 plus the length of "abcdefgh10", which is
            // 10, gives 20, and no second report appears.
            Assert.Equal(20, target.Sum(5, "abcdefgh"));
            Assert.Equal("Deleted", output.statuses.Last());
            Assert.Single(output.reports);
        }

        [Fact]
        public void LoadAssemblyActivatesAPendingRuleOnItsFile()
        {
            // The later assembly's source sits beside this test project and is found from this
            // file's compile-time path.
            var source = Path.Combine(Path.GetDirectoryName(BreakpointTargets.File()), "../Solleto.Tests.Later/LaterTarget.cs");
            AddRule("later", "LaterTarget.cs", BreakpointTargets.Line("later", source), "", "k", "squared");
            // The assembly is not loaded yet, so the rule stays Pending.
            Assert.Equal(new[] { "Pending" }, output.statuses);

            var dll = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Solleto.Tests.Later.dll"));
            var pdb = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Solleto.Tests.Later.pdb"));
            var assembly = Assembly.Load(dll, pdb);
            // Handing the raw dll and pdb bytes to the agent lets it match the pending rule to the
            // newly loaded file and activate it.
            Rook.API.LoadAssembly(assembly, pdb, dll);
            Assert.Equal(new[] { "Pending", "Active" }, output.statuses);

            // Run(3): at the marked line k is 3 and squared is 9.
            assembly.GetType("Solleto.Tests.Later.LaterTarget").GetMethod("Run").Invoke(null, new object[] { 3 });
            Assert.Equal(3, Reported("k"));
            Assert.Equal(9, Reported("squared"));
        }

        [Fact]
        public void WrongPdbSha256ReportsItsErrorAndASameNamedFileIsSuggested()
        {
            // A pdbSha256 that differs from the file's hash gives an Error status that quotes the
            // expected value.
            AddRule("hash", "BreakpointTargets.cs", BreakpointTargets.Line("sum"), ",\"pdbSha256\":\"0BAD\"");
            Assert.Equal("Pending", output.statuses[0]);
            Assert.StartsWith("Error: File hashes do not match!", output.statuses[1]);
            Assert.Contains("expected: 0BAD", output.statuses[1]);

            var sha = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(BreakpointTargets.File())));
            // With the file's real SHA-256 but a path under another folder, the rule gets a
            // warning naming the path that was found; Skip(2) drops the first rule's statuses.
            AddRule("elsewhere", "elsewhere/BreakpointTargets.cs", BreakpointTargets.Line("sum"), ",\"pdbSha256\":\"" + sha + "\"");
            Assert.Equal(new[] { "Pending", "Warning: Solleto found alternative file path: " + BreakpointTargets.File() }, output.statuses.Skip(2));
        }

        [Fact]
        public void LineWithNoCodeAndStaticConstructorAreErrors()
        {
            // Line("blank") - 1 is the empty line in Sum, which holds no code.
            AddRule("blank", "BreakpointTargets.cs", BreakpointTargets.Line("blank") - 1);
            AddRule("cctor", "BreakpointTargets.cs", BreakpointTargets.Line("cctor"));
            Assert.Equal(new[] { "Pending", "Error: Unsupported function", "Pending",
                "Error: Solleto currently do not support debugging of static constructors" }, output.statuses);
        }

        [Fact]
        public void OutAndRefParametersAreSkippedWithWarnings()
        {
            AddRule("outref", "BreakpointTargets.cs", BreakpointTargets.Line("outref"), "", "x");
            int z = 2;
            // With x=1 and z=2, y and z both become 3. Only x is collected, and the out and ref
            // parameters each give a warning before Active.
            BreakpointTargets.OutRef(1, out int y, ref z);
            Assert.Equal(new[] { "Pending", "Warning: Skip collection of out parameters",
                "Warning: Skip collection of ref parameters", "Active" }, output.statuses);
            Assert.Equal(1, Reported("x"));
        }

        [Fact]
        public void LambdaAndAsyncVariablesComeFromClosureAndStateMachine()
        {
            var target = new BreakpointTargets();
            // r and v belong to the lambda itself, while offset and start are captured and read
            // from the closure. Lambda(10) gives r = 1 + 3 + 10 = 14.
            AddRule("lambda", "BreakpointTargets.cs", BreakpointTargets.Line("lambda"), "", "r", "v", "offset", "start");
            // n and before live in the async state machine across the await, and Name is the
            // instance field. Async(20) gives before = 21.
            AddRule("async", "BreakpointTargets.cs", BreakpointTargets.Line("async"), "", "n", "before", "Name");
            // Lambda runs first, so its values are report 0 and the async ones are report 1.
            target.Lambda(10);
            target.Async(20).Wait();
            Assert.Equal(new object[] { 14, 1, 3, 10 }, new[] { "r", "v", "offset", "start" }.Select(n => Reported(n, 0)));
            Assert.Equal(new object[] { 20, 21, "target" }, new[] { "n", "before", "Name" }.Select(n => Reported(n, 1)));
        }

        [Fact]
        public void MovedUniqueLineGoesOnWhereItMoved()
        {
            var line = BreakpointTargets.Line("moved");
            // The CRC of the marked line's text, sent below as lowercase hex.
            var crc = ZalviTro.Services.Instrumentation.HashCheckImpl.LineCrc(File.ReadAllLines(BreakpointTargets.File())[line - 1]);
            var sha = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(BreakpointTargets.File())));
            // The rule points one line above the marked line and carries a wrong hash. Because the
            // line is unique and the rule has the marked line's CRC, it is moved to the marked
            // line with a warning and then activated.
            AddRule("moved", "BreakpointTargets.cs", line - 1, ",\"pdbSha256\":\"0BAD\",\"line_unique\":true,\"line_crc32_2\":\"" + crc.ToString("x") + "\"");
            // The lowercased real hash is accepted, so the hash comparison ignores case.
            AddRule("same", "BreakpointTargets.cs", line, ",\"pdbSha256\":\"" + sha.ToLower() + "\"");
            Assert.Equal(new[] { "Pending", "Warning: Line has moved! path: " + BreakpointTargets.File() + ", original line no: " + (line - 1) +
                ", new line no: " + line, "Active", "Pending", "Active" }, output.statuses);
        }

        [Fact]
        public void ALocationGivenByModuleNameComparesWithAFileLocation()
        {
            // Both locations have the same line number, but one names a module and the other a
            // file, so they compare unequal.
            var byModule = new ZalviTro.Augs.Locations.LocationFileLine("{\"module_name\":\"Demo\",\"lineno\":3}");
            Assert.False(new ZalviTro.Augs.Locations.LocationFileLine("{\"filename\":\"Program.cs\",\"lineno\":3}").Equals(byModule));
        }
    }
}
