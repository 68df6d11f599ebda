/*
 * Gives the processor's namespaces a "dump" method that returns the current span of an in-process
 * tracing agent as a ContainerNamespace of named attributes. The constructor looks up the agent
 * object once by reflection. Each dump then walks the agent's internal objects by field and
 * property name. A missing link in that chain leads to an empty container, and most attributes are
 * added only when their value is found, so a change in the agent's internals drops attributes
 * instead of failing.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ZalviTro.Processor.Namespaces
{
    class TracingNamespace : Namespace
    {
        /// <summary>
        /// Stays null when the agent assembly was not loaded at construction time; assemblies
        /// loaded later are not noticed.
        /// </summary>
        private object agent;
        public TracingNamespace()
        {
            InitializeNewRelicAgentAccess();
        }

        public override Namespace CallMethod(string name, string args)
        {
            // Only "dump" is handled, and its args are not used; any other name gets a
            // NoopNamespace.
            if (name == "dump")
            {
                return GetDump(args);
            }
            return new NoopNamespace();
        }

        private ContainerNamespace GetDump(string args)
        {
            var span = GetNewRelicSpan();
            if (span == null)
            {
                RookLogger.Instance().Debug("New-Relic tracing span not found");
                // An empty container rather than a Noop, so a dump with no active span still
                // yields an object, just with no attributes.
                return new ContainerNamespace();
            }
            return CreateNamespaceFromSpan(span);
        }

        /// <summary>
        /// Does nothing unless the agent core assembly is already loaded; the API assembly is
        /// loaded from the same directory as the core DLL, by its file path (Location).
        /// </summary>
        private void InitializeNewRelicAgentAccess()
        {
            var newrelicAgentCore = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName.StartsWith("NewRelic.Agent.Core,"));
            if (newrelicAgentCore != null)
            {
                var newrelicAgentAPI = Assembly.LoadFile(newrelicAgentCore.Location.Replace("NewRelic.Agent.Core.dll", "NewRelic.Api.Agent.dll"));
                if (newrelicAgentAPI != null)
                {
                    var newRelic = newrelicAgentAPI.GetExportedTypes().First(a => a.FullName == "NewRelic.Api.Agent.NewRelic");
                    if (newRelic != null)
                    {
                        var getAgent = newRelic.GetMethod("GetAgent");
                        if (getAgent != null)
                        {
                            // GetAgent is static, so it is invoked with a null target and no
                            // arguments.
                            var tempAgent = getAgent.Invoke(null, new object[] { });
                            if (tempAgent != null)
                            {
                                agent = tempAgent;
                            }
                        }
                    }
                }
            }
        }

        private object GetNewRelicSpan()
        {
            try
            {
                // Walks agent.CurrentSpan, then its private _wrappedSpan, then that object's
                // private _span. A null at any step, or any exception, gives null.
                if (agent == null)
                {
                    return null;
                }

                object currentSpan = GetPropertyValue(agent, "CurrentSpan");
                if (currentSpan == null)
                {
                    return null;
                }

                object wrappedSpan = GetFieldValue(currentSpan, "_wrappedSpan");
                if (wrappedSpan == null)
                {
                    return null;
                }

                return GetFieldValue(wrappedSpan, "_span");
            }
            catch
            {
                return null;
            }
        }

        private ContainerNamespace CreateNamespaceFromSpan(object span)
        {
            // Public properties of the span are read first, then private fields of its segment
            // data and transaction state, each stored under a snake_case key.
            ContainerNamespace result = new ContainerNamespace();

            //Basic Properties
            object spanId = GetPropertyValue(span, "SpanId");
            if (spanId != null)
            {
                result.WriteAttribute("span_id", new DotNetObjectNamespace(spanId));
            }

            object threadId = GetPropertyValue(span, "ThreadId");
            if (threadId != null)
            {
                result.WriteAttribute("thread_id", new DotNetObjectNamespace(threadId));
            }

            object parentUniqueId = GetPropertyValue(span, "ParentUniqueId");
            if (parentUniqueId != null)
            {
                result.WriteAttribute("parent_id", new DotNetObjectNamespace(parentUniqueId));
            }

            object segmentData = GetPropertyValue(span, "SegmentData");
            if (segmentData != null)
            {
                object methodName = GetFieldValue(segmentData, "_methodName");
                if (methodName != null)
                {
                    result.WriteAttribute("method_name", new DotNetObjectNamespace(methodName));
                }

                object typeName = GetFieldValue(segmentData, "_typeName");
                if (typeName != null)
                {
                    result.WriteAttribute("type_name", new DotNetObjectNamespace(typeName));
                }
            }

            //Transaction Segment State
            object transactionSegmentState = GetFieldValue(span, "_transactionSegmentState");
            if (transactionSegmentState != null)
            {
                object startTime = GetFieldValue(transactionSegmentState, "_startTime");
                if (startTime != null)
                {
                    // Milliseconds since 1970-01-01 by plain subtraction: a start time of
                    // 1970-01-01 00:00:02.5 gives 2500. Convert.ToDateTime throws if the field
                    // cannot be converted.
                    long epochTime = (long)(Convert.ToDateTime(startTime) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                    result.WriteAttribute("start_time", new DotNetObjectNamespace(epochTime));
                }

                object traceId = GetFieldValue(transactionSegmentState, "_traceId");
                if (traceId != null)
                {
                    result.WriteAttribute("trace_id", new DotNetObjectNamespace(traceId));
                }

                object guid = GetFieldValue(transactionSegmentState, "_guid");
                if (guid != null)
                {
                    result.WriteAttribute("guid", new DotNetObjectNamespace(guid));
                }

                object transactionMetaData = GetPropertyValue(transactionSegmentState, "TransactionMetadata");
                if (transactionMetaData != null)
                {
                    object uri = GetPropertyValue(transactionMetaData, "Uri");
                    result.WriteAttribute("uri", new DotNetObjectNamespace(uri));
                }
            }
            return result;
        }

        private object GetFieldValue(object parent, string fieldName)
        {
            // Only instance fields reachable from the runtime type are searched, and GetField does
            // not return private fields declared on base classes; a missing field gives null.
            var field = parent.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);

            if (field != null)
            {
                return field.GetValue(parent);
            }

            return null;
        }

        private object GetPropertyValue(object parent, string propertyName)
        {
            // Default binding finds only public properties; a missing property gives null.
            var property = parent.GetType().GetProperty(propertyName);

            if (property != null)
            {
                return property.GetValue(parent);
            }

            return null;
        }
    }
}
