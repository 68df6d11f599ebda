/*
 * Runs a list of operations against a namespace and returns the first non-null result. The list is
 * built once by the constructor, which asks the factory for one operation per configuration entry.
 * If an operation throws, Process logs the exception, sends a user warning and returns null.
 */
using System;
using System.Collections.Generic;
using ZalviTro.Processor.Namespaces;
using ZalviTro.Processor.Operations;

namespace ZalviTro.Processor
{
    class Processor
    {
        private List<Operation> operationList;
        public Processor(List<Object> configuration, ProcessorFactory factory)
        {
            operationList = new List<Operation>();
            foreach(var config in configuration)
            {
                // Each entry must be a Dictionary<string, Object>; any other element makes the
                // cast throw, and construction fails.
                operationList.Add(factory.getOperation((Dictionary<string, Object>)config));
            }
        }

        public Object Process(Namespace ns)
        {
            foreach(Operation op in operationList)
            {
                Object ret = null;
                try
                {
                    ret = op.Execute(ns);
                }
                catch(Exception e)
                {
                    var msg = "Error in operation";
                    RookLogger.Instance().Error(msg, e);
                    UserWarnings.SendWarning(new RookError(e, msg));
                    // A failure ends the whole run; the remaining operations are not tried.
                    return null;
                }
                if (ret != null)
                {
                    return ret;
                }
            }

            // Null is returned when the list is empty or every operation returned null.
            return null;
        }

        
    }
}
