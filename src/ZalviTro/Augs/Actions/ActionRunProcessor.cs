/*
 * Runs a configured list of operations over an aug's namespace and reports whatever they left
 * under the store attribute as a user message. It then runs the optional post-operations. Both
 * operation lists come from the arguments dictionary, which the string constructor first parses
 * from JSON.
 */
using ZalviTro.Com;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;
using ZalviTro.Processor.Namespaces;
using System;
using System.Collections.Generic;
using TinyJson;

namespace ZalviTro.Augs.Actions
{
    class ActionRunProcessor : Action
    {
        private Processor.Processor processor;
        private Processor.Processor post_processor;

        public ActionRunProcessor(string arguments, ProcessorFactory processorFactory) : 
            this(JSONParser.FromJson<Dictionary<string, object>>(arguments), processorFactory)
        {
        }

        /// <summary>
        /// operations is required and must be a List&lt;object&gt;, or the cast throws.
        /// post_operations is optional and leaves post_processor null when absent.
        /// </summary>
        public ActionRunProcessor(Dictionary<string, object> arguments, ProcessorFactory processorFactory)
        {
            if (!arguments.TryGetValue("operations", out object operations))
            {
                throw new RookInvalidObjectConfiguration("operations", JSONWriter.ToJson(arguments));
            }
            processor = processorFactory.getProcessor((List<object>)operations);

            // optional
            if (arguments.TryGetValue("post_operations", out object post_operations))
            {
                post_processor = processorFactory.getProcessor((List<object>)post_operations);
            }
            else
            {
                post_processor = null;
            }
        }

        /// <summary>
        /// The order matters: post-operations run after the message is sent, so their changes to
        /// the namespace are not part of the report.
        /// </summary>
        public void Execute(String augId, String reportId, ContainerNamespace ns, Output output)
        {
            processor.Process(ns);

            output.SendUserMessage(augId, reportId, ns.ReadAttribute("store"));
            
            if (post_processor != null)
            {
                post_processor.Process(ns);
            }
        }
    }
}
