using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;
using ZalviTro.Processor.Namespaces;

namespace Solleto.Tests
{
    public class TracingTests
    {
        // The agent is found only if its core assembly is loaded when the namespace is built, and
        // nothing unloads it: so one test, which dumps before the stand-in agent is first touched.
        [Fact]
        public void DumpIsEmptyWithoutTheAgentAndReportsTheCurrentSpanWithIt()
        {
            Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "NewRelic.Agent.Core");
            Assert.Empty(Dump());

            using (StartSpan("Shop.Cart", "Checkout", "/cart"))
            {
                var outer = Dump();
                var before = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
                using (StartSpan("Shop.Payment", "Charge", "/pay"))
                {
                    var dump = Dump();
                    Assert.Equal(Environment.CurrentManagedThreadId, dump["thread_id"]);
                    Assert.Equal("Charge", dump["method_name"]);
                    Assert.Equal("Shop.Payment", dump["type_name"]);
                    Assert.Equal("/pay", dump["uri"]);
                    Assert.InRange((long)dump["start_time"], before, before + 60000);
                    Assert.Equal(outer["span_id"], dump["parent_id"]);
                    Assert.Equal(outer["trace_id"], dump["trace_id"]);
                    Assert.NotEqual(outer["span_id"], dump["span_id"]);
                    Assert.NotEqual(outer["guid"], dump["guid"]);
                }
            }
            Assert.Empty(Dump());
        }

        private static Dictionary<string, object> Dump()
        {
            var ns = (ContainerNamespace)new TracingNamespace().CallMethod("dump", "");
            return ns.namespaces.ToDictionary(p => p.Key, p => ((DotNetObjectNamespace)p.Value).obj);
        }

        // Kept apart, so that the stand-in's assembly loads only when this first runs.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IDisposable StartSpan(string typeName, string methodName, string uri)
        {
            return NewRelic.Agent.Core.Agent.Instance.StartSpan(typeName, methodName, uri);
        }
    }
}
