// A stand-in of the New Relic agent: just the members TracingNamespace reads by reflection, filled
// from the spans this agent starts.
using System;
using System.Threading;

namespace NewRelic.Agent.Core
{
    public class Agent
    {
        public static readonly Agent Instance = new Agent();

        private readonly AsyncLocal<Span> current = new AsyncLocal<Span>();

        public Span CurrentSpan
        {
            get { return current.Value; }
        }

        /// <summary>
        /// Makes a new span current for this thread or async flow, as a child of the span that was
        /// current (same trace id, its span id as parent); disposing it makes the parent current again.
        /// </summary>
        public Span StartSpan(string typeName, string methodName, string uri)
        {
            var parent = current.Value;
            var segment = new Segment
            {
                SpanId = NewId(),
                ThreadId = Environment.CurrentManagedThreadId,
                ParentUniqueId = parent?._wrappedSpan._span.SpanId,
                SegmentData = new SegmentData { _typeName = typeName, _methodName = methodName },
                _transactionSegmentState = new TransactionSegmentState
                {
                    _startTime = DateTime.UtcNow,
                    _traceId = parent?._wrappedSpan._span._transactionSegmentState._traceId ?? Guid.NewGuid().ToString("N"),
                    _guid = NewId(),
                    TransactionMetadata = new TransactionMetadata { Uri = uri },
                },
            };
            var span = new Span(this, parent, new WrappedSpan { _span = segment });
            current.Value = span;
            return span;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        public class Span : IDisposable
        {
            private readonly Agent agent;
            private readonly Span parent;
            internal readonly WrappedSpan _wrappedSpan;

            internal Span(Agent agent, Span parent, WrappedSpan wrappedSpan)
            {
                this.agent = agent;
                this.parent = parent;
                _wrappedSpan = wrappedSpan;
            }

            public void Dispose()
            {
                agent.current.Value = parent;
            }
        }

        internal class WrappedSpan
        {
            internal Segment _span;
        }

        internal class Segment
        {
            public string SpanId { get; set; }
            public int ThreadId { get; set; }
            public string ParentUniqueId { get; set; }
            public SegmentData SegmentData { get; set; }
            internal TransactionSegmentState _transactionSegmentState;
        }

        internal class SegmentData
        {
            internal string _methodName;
            internal string _typeName;
        }

        internal class TransactionSegmentState
        {
            internal DateTime _startTime;
            internal string _traceId;
            internal string _guid;
            public TransactionMetadata TransactionMetadata { get; set; }
        }

        internal class TransactionMetadata
        {
            public string Uri { get; set; }
        }
    }
}
