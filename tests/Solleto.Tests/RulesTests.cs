/*
 * Tests that rules built from JSON run their operations against a fixed frame of local variables,
 * and that the reports, rule statuses and log messages they produce reach the connection in the
 * expected shape. Each test gets a fresh Output wired to a CapturingAgentCom, which unpacks every
 * envelope it is handed so assertions can read the protobuf messages directly. Rule builds a rule
 * with one set operation from path pairs, Hit supplies the frame, and Eval runs a single
 * arithmetic path against a namespace holding only that frame. Further tests cover conditions,
 * rate limits, max run time, queue limits, operator precedence, comparisons and parse errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Canopy.Internal.ArithmeticPathInternal;
using Com.Solleto;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Xunit;
using ZalviTro;
using ZalviTro.Augs;
using ZalviTro.Com;
using ZalviTro.Processor.Namespaces;
using ZalviTro.Processor.Paths;
using ZalviTro.Services;
using ZalviTro.Services.Instrumentation;
using static ZalviTro.Exceptions;

namespace Solleto.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Takes what Output hands to the connection, as the envelope bytes that would be sent.
        /// </summary>
        class CapturingAgentCom : AgentCom
        {
            /// <summary>
            /// Every captured message in arrival order; only report, rule status and log messages
            /// are kept, and envelopes of any other type are not added.
            /// </summary>
            public readonly List<IMessage> sent = new List<IMessage>();
            /// <summary>
            /// When true, envelopes also go through the base queue, so its limits and isQueueFull
            /// apply; when false nothing is queued and the envelope is only captured.
            /// </summary>
            public bool queueing;

            public CapturingAgentCom(Output output) : base(output, "127.0.0.1", 1, "", "", new Dictionary<string, string>(),
                new List<string>(), false, false, null)
            {
            }

            /// <summary>
            /// Wraps a bare message so it takes the same path as an envelope, where it is parsed
            /// and captured.
            /// </summary>
            public override void Add(IMessage message)
            {
                Add(new EnvelopeWrapper(message));
            }

            public override void Add(EnvelopeWrapperBase envelope)
            {
                if (queueing)
                    base.Add(envelope);
                // Parses the serialized bytes back instead of reading the wrapped message, so what
                // is captured is what the envelope buffer holds.
                Any any = Envelope.Parser.ParseFrom(envelope.GetEnvelopeBuffer()).Msg;
                // Any.Is checks the packed type against each descriptor in turn; the first match
                // is unpacked into its concrete message type.
                if (any.Is(AugReportMessage.Descriptor))
                    sent.Add(any.Unpack<AugReportMessage>());
                else if (any.Is(RuleStatusMessage.Descriptor))
                    sent.Add(any.Unpack<RuleStatusMessage>());
                else if (any.Is(LogMessage.Descriptor))
                    sent.Add(any.Unpack<LogMessage>());
            }

            /// <summary>
            /// Both views are rebuilt on each call, so they include messages added after an earlier
            /// read.
            /// </summary>
            public List<AugReportMessage> Reports => sent.OfType<AugReportMessage>().ToList();
            public List<RuleStatusMessage> Statuses => sent.OfType<RuleStatusMessage>().ToList();
        }

        /// <summary>
        /// Mixes a public field and a property so a dumped object shows both kinds of member.
        /// </summary>
        class User
        {
            public string Name = "Ada";
            public int Age { get; set; } = 36;
        }

        /// <summary>
        /// Derives from User so a dump of it must list the inherited field only once, as the Level,
        /// Name, Age check expects.
        /// </summary>
        class Admin : User
        {
            public int Level = 3;
        }

        /// <summary>
        /// Each read of Value sleeps 30 ms, longer than the maxAugTime of 5 that the max-time test
        /// sets.
        /// </summary>
        class Slow
        {
            public int Value { get { Thread.Sleep(30); return 1; } }
        }

        /// <summary>
        /// Compared by its name inside a path, where frame.color == 'Green' holds.
        /// </summary>
        enum Color { Red, Green }

        private readonly Output output;
        private readonly CapturingAgentCom com;

        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with an empty capture and
        /// protobuf version 2 off; the one test that turns it on resets it in finally.
        /// </summary>
        public RulesTests()
        {
            Configuration.Protobuf_Version2 = false;
            output = new Output(true);
            com = new CapturingAgentCom(output);
            // Links the Output back to the capture so everything rules send through output lands
            // in com.
            output.setAgentCom(com);
        }

        private const string Location = "\"location\": {\"name\": \"file_line\", \"filename\": \"Program.cs\", \"lineno\": 12}";

        /// <summary>
        /// Builds a rule whose action runs one set operation; paths is the inside of the JSON
        /// object mapping store targets to expressions, and extra is placed just before the closing
        /// brace, so it must start with a comma. Passing to sends through another Output instead of
        /// the shared one.
        /// </summary>
        private Aug Rule(string paths, string extra = "", Output to = null)
        {
            return new AugFactory(to ?? output).GetAug("{\"id\": \"rule1\", " + Location + ", \"action\": {\"name\": \"run_processor\", " +
                "\"operations\": [{\"name\": \"set\", \"paths\": {" + paths + "}}]}" + extra + "}");
        }

        /// <summary>
        /// Returns a frame with fixed locals covering int, long, char, double, enum, null, objects,
        /// collections, bytes and a slow getter; a replaces the local named a, which is 1 when a is
        /// null. Example: Hit(7) makes frame.a 7.
        /// </summary>
        private static Frame Hit(object a = null)
        {
            LocalVariableHolder locals = new LocalVariableHolder
            {
                { "a", a ?? 1 }, { "b", 2L }, { "c", 'x' }, { "d", 2.5 }, { "color", Color.Green }, { "nothing", null },
                { "user", new User() }, { "items", new List<int> { 1, 2, 3 } },
                { "dict", new Dictionary<string, int> { { "k", 7 } } }, { "blob", new byte[] { 1, 2, 3 } },
                { "slow", new Slow() }, { "this", new User() }, { "admin", new Admin() }, { "queue", new System.Collections.Queue(new[] { 1, 2, 3 }) }
            };
            return new Frame(new InternalFrame("Run", "/src/Demo/Program.cs", 12, "Demo.dll"), locals);
        }

        /// <summary>
        /// Finds a named attribute of a namespace Variant; Single throws if the name is absent or
        /// repeated.
        /// </summary>
        private static Variant Get(Variant v, string name) => v.NamespaceValue.Attributes.Single(a => a.Name == name).Value;

        /// <summary>
        /// Evaluates path with only frame bound and returns the underlying .NET value; the cast
        /// expects the result to be a plain object namespace.
        /// </summary>
        private static object Eval(string path)
        {
            ContainerNamespace ns = new ContainerNamespace();
            ns.WriteAttribute("frame", new FrameNamespace(Hit()));
            return ((DotNetObjectNamespace)new ArithmeticPath(path).ReadFrom(ns)).obj;
        }

        [Fact]
        public void OperationsFillTheStoreWhichIsSentAsAVariantReport()
        {
            Aug aug = Rule("\"store.values.total\": \"frame.a + frame.b * 2\", \"store.values.name\": \"frame.user.Name\", " +
                "\"store.values.size\": \"frame.items.size()\", \"store.stack\": \"stack.traceback(3)\", " +
                "\"store.admin\": \"frame.admin\", \"store.queue\": \"frame.queue.width(2)\"");

            aug.Execute(Hit(), null);

            AugReportMessage report = Assert.Single(com.Reports);
            Assert.Equal("rule1", report.AugId);
            Variant values = Get(report.Arguments, "values");
            // total is 1 + 2 * 2 = 5, multiplication binding first with a = 1 and b = 2.
            Assert.Equal(5, Get(values, "total").LongValue);
            Assert.Equal("Ada", Get(values, "name").StringValue.Value);
            // size() on the three-item list gives 3.
            Assert.Equal(3, Get(values, "size").IntValue);
            Variant.Types.CodeObject top = Get(report.Arguments, "stack").Traceback.Locations[0];
            // The first traceback location is the hit frame itself, matching Hit's file, line and
            // method.
            Assert.Equal(("/src/Demo/Program.cs", 12u, "Run"), (top.Filename, top.Lineno, top.Name));
            // traceback(3) asks for exactly three locations.
            Assert.Equal(3, Get(report.Arguments, "stack").Traceback.Locations.Count);
            // Each field once, though the base type's public field is seen from the derived type
            // too; a queue as wide as asked.
            Assert.Equal(new[] { "Level", "Name", "Age" }, Get(report.Arguments, "admin").Attributes.Select(a => a.Name));
            // width(2) caps the dumped queue at two of its three items.
            Assert.Equal(2, Get(report.Arguments, "queue").ListValue.Values.Count);
        }

        [Fact]
        public void InitialAugsCommandAppliesItsConfigurationAndReportsARuleThatDoesNotParse()
        {
            // Protobuf_Version2 is static, so finally restores it for the tests that follow
            // whether or not an assertion fails.
            try
            {
                InitialAugsCommand command = new InitialAugsCommand();
                // This configuration switches later reports to the Variant2 form read further
                // down.
                command.SdkConfiguration.Add("DOTNET_PROTOBUF_VERSION_2", "true");
                // The condition frame.a > has no right operand, so it fails to parse and the rule
                // is reported instead of run.
                command.Augs.Add("{\"id\": \"bad\", " + Location + ", \"conditional\": \"frame.a >\", " +
                                 "\"action\": {\"name\": \"run_processor\", \"operations\": []}}");
                // The command is dispatched by message name and packed as Any, as a received
                // command is.
                new CommandHandler(new AugManager(null, output)).DispatchMessage("InitialAugsCommand", Any.Pack(command));

                RuleStatusMessage status = Assert.Single(com.Statuses);
                Assert.Equal(("bad", "Error", "RookInvalidArithmeticPath"), (status.RuleId, status.Active, status.Error.Type));
                Assert.Contains("expected one of", status.Error.Message);

                // With the configuration on, the report is a Variant2 whose strings and buffers
                // are sent once, in the message's caches.
                Rule("\"store.name\": \"frame.user.Name\", \"store.blob\": \"frame.blob\", \"store.a\": \"frame.a\", " +
                     "\"store.admin\": \"frame.admin\", \"store.queue\": \"frame.queue.width(2)\"").Execute(Hit(), null);
                AugReportMessage report = Assert.Single(com.Reports);
                // With version 2 on, Arguments stays unset and the store is carried in Arguments2.
                Assert.Null(report.Arguments);
                Variant2 store = report.Arguments2;
                // Attribute names are cache indices: look the name up in StringsCache, find that
                // index in AttributeNamesInCache, and take the value at the same position.
                Variant2 Attribute(string name) => store.AttributeValues[store.AttributeNamesInCache.IndexOf(report.StringsCache[name])];
                // A string value is stored as its index in the strings cache, not as its text.
                Assert.Equal(report.StringsCache["Ada"], Attribute("name").BytesIndexInCache);
                Assert.Equal(1, Attribute("a").LongValue);
                // A byte array value holds a cache index; its position in BufferCacheIndexes picks
                // the matching entry of BufferCacheBuffers.
                int buffer = report.BufferCacheIndexes.IndexOf(Attribute("blob").BytesIndexInCache);
                Assert.Equal(new byte[] { 1, 2, 3 }, report.BufferCacheBuffers[buffer].ToByteArray());
                // Three names, Level, Name and Age, with the inherited field again counted once.
                Assert.Equal(3, Attribute("admin").AttributeNamesInCache.Count);
                Assert.Equal(2, Attribute("queue").CollectionValues.Count);
            }
            finally
            {
                Configuration.Protobuf_Version2 = false;
            }
        }

        [Fact]
        public void TheActionRunsOnlyWhenTheConditionHolds()
        {
            Aug aug = Rule("\"store.a\": \"frame.a\"", ", \"conditional\": \"frame.a > 5 and frame.user.Name == 'Ada'\"");

            // a = 1 fails a > 5, so the action does not run and nothing is sent.
            aug.Execute(Hit(1), null);
            Assert.Empty(com.sent);

            // a = 7 passes and the name check also holds, so one report carries a.
            aug.Execute(Hit(7), null);
            Assert.Equal(7, Get(Assert.Single(com.Reports).Arguments, "a").IntValue);
        }

        [Fact]
        public void AnExceededRateLimitSendsItsWarning()
        {
            Aug aug = Rule("\"store.a\": \"frame.a\"", ", \"rateLimit\": \"1/60000\"");

            // Hits stop at the first status or after 500, so the test does not rely on how fast
            // the limit is reached.
            for (int i = 0; i < 500 && com.Statuses.Count == 0; i++)
            {
                aug.Execute(Hit(), null);
            }

            RuleStatusMessage status = Assert.Single(com.Statuses);
            Assert.Equal(("Warning", "RookRuleAugRateLimited"), (status.Active, status.Error.Type));
        }

        [Fact]
        public void ALimiterCountsEachRunOnce()
        {
            // A run refused but admitted anyway, as a rule's first hit without a condition is, is
            // not taken off the count a second time.
            AugRateLimiter limiter = new AugRateLimiter(10, 60_000_000, 0);
            LimitManager limits = new LimitManager(new List<AugRateLimiter> { limiter });
            limits.TryWithLimits(DateTime.Now, false, () => { });
            bool ran = false;
            // Passing true admits this run even if the limiter refuses it, so the action still
            // runs.
            limits.TryWithLimits(DateTime.Now, true, () => ran = true);
            Assert.True(ran);
            // activeCount back at 0 shows each run was added and removed once.
            Assert.Equal(0, limiter.activeCount);

            // Runs on several threads, most refused by the two-window check, leave it balanced.
            AugRateLimiter shared = new AugRateLimiter(10, 1000, 0);
            LimitManager sharedLimits = new LimitManager(new List<AugRateLimiter> { shared });
            // Four threads making 80,000 calls in all contend on one limiter; a count changed
            // twice or not at all would leave activeCount off zero.
            Parallel.For(0, 4, _ =>
            {
                for (int i = 0; i < 20_000; i++)
                    sharedLimits.TryWithLimits(DateTime.Now, false, () => { });
            });
            Assert.Equal(0, shared.activeCount);
        }

        [Fact]
        public void AHitPastMaxAugTimeDisablesTheRule()
        {
            Aug aug = Rule("\"store.v\": \"frame.slow.Value\"", ", \"maxAugTime\": 5");

            // The first hit reads Slow.Value, taking over the max time, so it is still reported
            // and the rule is then disabled; the second hit sends nothing.
            aug.Execute(Hit(), null);
            aug.Execute(Hit(), null);

            Assert.Single(com.Reports);
            // The only status is the Error that disabled the rule.
            RuleStatusMessage status = Assert.Single(com.Statuses);
            Assert.Equal(("Error", "RookRuleMaxExecutionTimeReached"), (status.Active, status.Error.Type));
        }

        /// <summary>
        /// Records the type of each warning so the queue's size warning can be checked; errors are
        /// ignored.
        /// </summary>
        class Reporter : ZalviTro.Processor.WarningReporter
        {
            public readonly List<string> warnings = new List<string>();
            public void SendWarning(ZalviTro.Processor.RookError error) { warnings.Add(error.getType()); }
            public void SendError(ZalviTro.Processor.RookError error) { }
        }

        [Fact]
        public void TheOutputQueueDropsWhatIsOverItsLimits()
        {
            // The queue's warning is logged through an Output whose connection adds to the same queue.
            Output logged = new Output(true);
            AgentCom queue = new AgentCom(logged, "127.0.0.1", 1, "", "", new Dictionary<string, string>(), new List<string>(), false, false, null);
            Reporter reporter = new Reporter();
            // Warnings raised while the scope is open go to reporter; leaving the using ends the
            // scope.
            using (new UserWarnings(reporter))
            {
                // A 2 MiB log text is over the size limit, so it is not queued and a size warning
                // is raised instead.
                queue.Add(new EnvelopeWrapper(new LogMessage { Text = new string('x', 2 * 1024 * 1024) }));
            }
            Assert.Equal(new[] { "RookMessageSizeExceeded" }, reporter.warnings);

            logged.setAgentCom(queue);
            // These 1001 adds all succeed, and the one after them throws.
            for (int i = 0; i <= 1000; i++)
            {
                queue.Add(new EnvelopeWrapper(new PingMessage()));
            }
            Assert.Throws<SolleToputQueueFull>(() => queue.Add(new EnvelopeWrapper(new PingMessage())));
            logged.Close();
            Assert.Single(com.sent.OfType<LogMessage>(), m => m.Text.StartsWith("Max queue limits were reached"));

            // Once the queue is full, a rule's hit is skipped, and its queue-full Warning still goes into the queue.
            Output full = new Output(true);
            // queueing makes this capture also fill the base queue, so it can become full while
            // still recording what it is handed.
            CapturingAgentCom fullQueue = new CapturingAgentCom(full) { queueing = true };
            full.setAgentCom(fullQueue);
            // These pings go to the base queue until isQueueFull reports true.
            for (int i = 0; i < 1000; i++)
            {
                fullQueue.Add(new EnvelopeWrapper(new PingMessage()));
            }
            Assert.True(fullQueue.isQueueFull());
            // The rule sends through full, so its output reaches fullQueue rather than com.
            Rule("\"store.a\": \"frame.a\"", "", full).Execute(Hit(), null);
            // The warning is captured though the queue is full, while no report is sent for the
            // hit.
            RuleStatusMessage warning = Assert.Single(fullQueue.Statuses);
            Assert.Equal(("rule1", "Warning", "SolleToputQueueFull"), (warning.RuleId, warning.Active, warning.Error.Type));
            Assert.Empty(fullQueue.Reports);
        }

        [Fact]
        public void OperatorsBindByTheirLevels()
        {
            Assert.Equal(7L, Eval("1 + 2 * 3"));
            Assert.Equal(9L, Eval("(1 + 2) * 3"));
            // Subtraction groups left: (10 - 4) - 3 = 3, not 10 - (4 - 3) = 9.
            Assert.Equal(3L, Eval("10 - 4 - 3"));
            // Dividing two integers gives the double 2.5, not 2.
            Assert.Equal(2.5, Eval("5 / 2"));
            // AND and GT are word forms of and and >; 1 + 1 == 2 and 2 * 3 = 6 > 5.
            Assert.Equal(true, Eval("frame.a + 1 == 2 AND frame.b * 3 GT 5"));
            // Multiplication binds tighter than in, so this is 6 in [5, 6].
            Assert.Equal(true, Eval("2 * 3 in [5, 6]"));
            // and/or share the loosest level, so they group left to right.
            Assert.Equal(false, Eval("true or false and false"));
        }

        [Fact]
        public void ValuesOfMixedTypesCompare()
        {
            // The integer 1 equals the double 1.0 across numeric types.
            Assert.Equal(true, Eval("frame.a == 1.0"));
            Assert.Equal(true, Eval("frame.b < frame.d"));
            Assert.Equal(true, Eval("frame.c == 'x'"));
            Assert.Equal(true, Eval("frame.color == 'Green'"));
            // A string and a number are simply unequal, while ordering them throws, as checked
            // below.
            Assert.Equal(false, Eval("'1' == 1"));
            Assert.Equal(true, Eval("frame.nothing == null"));
            Assert.Equal(true, Eval("undefined eq None"));
            // NaN is unequal to itself, as IEEE 754 floating point defines.
            Assert.Equal(false, Eval("NaN == NaN"));
            Assert.Equal(true, Eval("-Infinity < frame.a and frame.a < Infinity"));
            Assert.Equal(true, Eval("'b' > 'a'"));
            Assert.Throws<RookExceptionEvaluationNotSupported>(() => Eval("'a' < 1"));
            // frame.dump() yields a non-primitive value, which cannot be compared with a number.
            Assert.Throws<RookNonPrimitiveObjectType>(() => Eval("frame.dump() == 1"));
        }

        [Fact]
        public void InLooksThroughListsStringsAndCollections()
        {
            Assert.Equal(true, Eval("frame.a in [3, 2, 1]"));
            // The list holds 'x' and the user's name, neither of which is 'z'.
            Assert.Equal(false, Eval("'z' IN ['x', frame.user.Name]"));
            // On strings, in tests for a substring.
            Assert.Equal(true, Eval("'da' in frame.user.Name"));
            Assert.Equal(true, Eval("3 in frame.items"));
            // On a dictionary, in tests the keys.
            Assert.Equal(true, Eval("'k' in frame.dict"));
        }

        [Fact]
        public void MissingKeysAndAttributesFail()
        {
            Assert.Equal(7, Eval("frame.dict['k']"));
            // -1 counts from the end, giving the last item, 3.
            Assert.Equal(3, Eval("frame.items[-1]"));
            Assert.Throws<RookKeyNotFound>(() => Eval("frame.dict['missing']"));
            // Index 3 is past the end of a three-item list and is reported as a missing key.
            Assert.Throws<RookKeyNotFound>(() => Eval("frame.items[3]"));
            Assert.Throws<RookAttributeNotFound>(() => Eval("frame.missing"));

            // In a rule, the failure comes back as a warning and the store is still sent.
            Rule("\"store.age\": \"frame.this.Age\", \"store.x\": \"frame.user.Missing\"").Execute(Hit(), null);
            Assert.Equal(36, Get(Assert.Single(com.Reports).Arguments, "age").IntValue);
            RuleStatusMessage status = Assert.Single(com.Statuses);
            Assert.Equal(("Warning", "RookAttributeNotFound"), (status.Active, status.Error.Type));
        }

        [Fact]
        public void APathThatDoesNotParseNamesWhatWasExpected()
        {
            // Each of these, the empty path included, fails in the constructor with a ParseError
            // as the inner exception.
            foreach (string path in new[] { "frame.a +", "f(1, 2)", "[1,]", "" })
            {
                RookInvalidArithmeticPath e = Assert.Throws<RookInvalidArithmeticPath>(() => new ArithmeticPath(path));
                Assert.IsType<ParseError>(e.InnerException);
            }
            ParseError error = (ParseError)Assert.Throws<RookInvalidArithmeticPath>(() => new ArithmeticPath("frame.a ! 2")).InnerException;
            Assert.StartsWith("Line 1: expected one of:", error.Message);
            // The message ends with the path and a caret under where parsing stopped, here the '!'
            // at offset 8.
            Assert.EndsWith("frame.a ! 2\n        ^", error.Message);
        }
    }
}
