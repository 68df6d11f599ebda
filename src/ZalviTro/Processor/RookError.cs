/*
 * Captures an exception as a type, message and parameters, then writes them through a serializer
 * into either of two error message types, together with the exception object and its stack trace.
 * A ToolException supplies its own type, message and parameters. Any other exception is recorded
 * as type "Unknown" with the caller's message and no parameters. Each serialization step in dumps
 * has its own try block, so one failing field leaves the others set.
 */
using System;
using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Processor
{
    using Com = global::Com;
    class RookError
    {
        private Exception throwable;
        private string type;
        private string message;
        private Object parameters;

        /// <summary>
        /// These limits apply only when dumping the exception object; parameters are dumped without
        /// them.
        /// </summary>
        private static int DEFAULT_MAX_DEPTH = 8;
        private static int DEFAULT_MAX_COLLECTION_DEPTH = 4;

        /// <summary>
        /// Passes a null message, which the ToolException branch ignores because it uses the
        /// exception's own Message.
        /// </summary>
        public RookError(Exceptions.ToolException throwable): this(throwable, null)
        {
        }

        public RookError(Exception throwable, string message)
        {
            this.throwable = throwable;
            if(throwable is Exceptions.ToolException)
            {
                var rookExc = (Exceptions.ToolException)throwable;
                this.type = rookExc.getType();
                this.message = rookExc.Message;
                this.parameters = rookExc.getParameters();
            }
            else
            {
                // The exception's own Message is not kept here; only the caller's text is stored,
                // e.g. "Error in operation" from Processor.
                this.type = "Unknown";
                this.message = message;
                this.parameters = null;
            }
        }

        public string getMessage()
        {
            return message;
        }

        public string getType()
        {
            return type;
        }

        public Object getParameters()
        {
            return parameters;
        }

        public void dumps(ref Com.Solleto.Error error, INamespaceSerializerBase serializer)
        {
            // Message and type are assigned first and stay set even if every later step fails.
            error.Message = message;
            error.Type = type;
            try
            {
                // The as cast leaves Parameters null if the serializer returns something other
                // than a Variant. Exceptions here are discarded.
                error.Parameters = serializer.Dump(new DotNetObjectNamespace(parameters)) as Com.Solleto.Variant;
            }
            catch
            {
            }
            try
            {
                var config = DotNetObjectNamespace.ObjectDumpConfig.GetDefaultDumpConfig();
                // Caps object nesting at 8 levels and collection nesting at 4 for the dumped
                // exception graph.
                config.max_depth = DEFAULT_MAX_DEPTH;
                config.max_collection_depth = DEFAULT_MAX_COLLECTION_DEPTH;
                error.Exc = serializer.Dump(new DotNetObjectNamespace(throwable, config)) as Com.Solleto.Variant;
            }
            catch
            {
            }
            try
            {
                // A null throwable throws here, and the catch leaves Traceback unset. The limits
                // come from TailorLimits applied to the trace string.
                string traceback = throwable.StackTrace;
                error.Traceback = serializer.Dump(new DotNetObjectNamespace(traceback, DotNetObjectNamespace.ObjectDumpConfig.TailorLimits(traceback))) as Com.Solleto.Variant;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the same steps as the Error overload but casts to Variant2 for Error2, so a change
        /// to one overload has to be mirrored in the other.
        /// </summary>
        public void dumps(ref Com.Solleto.Error2 error, INamespaceSerializerBase serializer)
        {
            error.Message = message;
            error.Type = type;
            try
            {
                error.Parameters = serializer.Dump(new DotNetObjectNamespace(parameters)) as Com.Solleto.Variant2;
            }
            catch
            {
            }
            try
            {
                var config = DotNetObjectNamespace.ObjectDumpConfig.GetDefaultDumpConfig();
                config.max_depth = DEFAULT_MAX_DEPTH;
                config.max_collection_depth = DEFAULT_MAX_COLLECTION_DEPTH;
                error.Exc = serializer.Dump(new DotNetObjectNamespace(throwable, config)) as Com.Solleto.Variant2;
            }
            catch
            {
            }
            try
            {
                string traceback = throwable.StackTrace;
                error.Traceback = serializer.Dump(new DotNetObjectNamespace(traceback, DotNetObjectNamespace.ObjectDumpConfig.TailorLimits(traceback))) as Com.Solleto.Variant2;
            }
            catch
            {
            }
        }
    }
}
