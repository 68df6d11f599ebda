using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using ZalviTro.Services;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// The stack of the hit: traceback(depth) gives the hit's frame and its callers.
    /// </summary>
    class StackNamespace : Namespace
    {
        private const int DefaultDepth = 100;

        private readonly Frame frame;

        public StackNamespace(Frame frame)
        {
            this.frame = frame;
        }

        public override Namespace CallMethod(string name, string args)
        {
            if (name != "traceback")
            {
                return base.CallMethod(name, args);
            }
            int depth = DefaultDepth;
            if (args != "" && !int.TryParse(args, out depth))
            {
                throw new RookInvalidMethodArguments(name, args);
            }
            return new TracebackNamespace(GetStackTrace(), depth);
        }

        /// <summary>
        /// Rules run on the thread of the hit, so its callers are the frames below the agent's own;
        /// the patched copy of the hit's method is dynamic code and gives way to the hit's frame.
        /// </summary>
        private List<InternalFrame> GetStackTrace()
        {
            List<InternalFrame> frames = new List<InternalFrame> { frame.frame };
            StackFrame[] stack = new StackTrace(true).GetFrames();
            int first = Array.FindLastIndex(stack, f => f.GetMethod()?.DeclaringType?.Assembly == typeof(StackNamespace).Assembly) + 1;
            for (int i = first; i < stack.Length; i++)
            {
                MethodBase method = stack[i].GetMethod();
                if (method == null || method.DeclaringType == null || method.Module.Assembly.IsDynamic)
                {
                    continue;
                }
                frames.Add(new InternalFrame(method.Name, stack[i].GetFileName() ?? "", (uint)stack[i].GetFileLineNumber(), method.Module.Name));
            }
            return frames;
        }
    }
}
