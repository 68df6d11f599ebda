/*
 * Reports the process and the thread the evaluation runs on, either one attribute at a time or all
 * together through dump.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// The state of the process at the hit: pid, process_name, thread_id and thread_name as
    /// attributes, and all of them from dump().
    /// </summary>
    class ProcessStateNamespace : Namespace
    {
        /// <summary>
        /// Rebuilt on every call, so the thread fields describe whichever thread is reading at that
        /// moment. thread_name is null for an unnamed thread.
        /// </summary>
        private static Dictionary<string, object> Values()
        {
            Process process = Process.GetCurrentProcess();
            return new Dictionary<string, object>
            {
                { "pid", process.Id },
                { "process_name", process.ProcessName },
                { "thread_id", Thread.CurrentThread.ManagedThreadId },
                { "thread_name", Thread.CurrentThread.Name }
            };
        }

        public override Namespace ReadAttribute(string name)
        {
            object value;
            if (!Values().TryGetValue(name, out value))
            {
                throw new RookAttributeNotFound(name);
            }
            return new DotNetObjectNamespace(value);
        }

        public override Namespace CallMethod(string name, string args)
        {
            if (name != "dump")
            {
                return base.CallMethod(name, args);
            }
            ContainerNamespace state = new ContainerNamespace();
            // Each value is wrapped separately, giving a container with the same four names that
            // ReadAttribute accepts.
            foreach (KeyValuePair<string, object> entry in Values())
            {
                state.WriteAttribute(entry.Key, new DotNetObjectNamespace(entry.Value));
            }
            return state;
        }
    }
}
