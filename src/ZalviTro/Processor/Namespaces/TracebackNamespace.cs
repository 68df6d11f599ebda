using System;
using System.Collections.Generic;
using Com.Solleto;
using ZalviTro.Services;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// The hit's stack, innermost frame first, of which the first Depth frames are sent.
    /// </summary>
    class TracebackNamespace : Namespace
    {
        public int Depth;
        public List<InternalFrame> StackTrace;

        public TracebackNamespace(List<InternalFrame> stackTrace, int depth)
        {
            StackTrace = stackTrace;
            Depth = depth;
        }

        /// <summary>
        /// Writes the Variant form; with indexOf given, strings go in as indexes of its cache.
        /// </summary>
        public void Dump(ref Variant variant, Func<string, uint> indexOf)
        {
            variant.VariantType = Variant.Types.Type.VariantTraceback;
            Variant.Types.Traceback traceback = new Variant.Types.Traceback();
            for (int i = 0; i < Depth && i < StackTrace.Count; ++i)
            {
                InternalFrame frame = StackTrace[i];
                Variant.Types.CodeObject code = new Variant.Types.CodeObject { Lineno = frame.lineno };
                if (indexOf == null)
                {
                    code.Filename = frame.fileName;
                    code.Name = frame.methodName;
                    code.Module = frame.module;
                }
                else
                {
                    code.FilenameIndexInCache = indexOf(frame.fileName);
                    code.NameIndexInCache = indexOf(frame.methodName);
                    code.ModuleIndexInCache = indexOf(frame.module);
                }
                traceback.Locations.Add(code);
            }
            variant.Traceback = traceback;
        }
    }
}
