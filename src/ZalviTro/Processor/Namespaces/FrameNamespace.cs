/*
 * Exposes a hit's frame to expression paths. Locals are read by name from the collected values,
 * and the methods report where the hit happened. Every value comes back as a DotNetObjectNamespace
 * with default dump limits.
 */
using ZalviTro.Services;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// The frame of the hit: each collected local, argument and "this" by name; dump() gives them
    /// all, and filename(), line(), function() and module() the hit's position.
    /// </summary>
    class FrameNamespace : Namespace
    {
        private readonly Frame frame;

        public FrameNamespace(Frame frame)
        {
            this.frame = frame;
        }

        public override Namespace ReadAttribute(string name)
        {
            object value;
            // Only names present in frame.locals are visible; any other name throws
            // RookAttributeNotFound.
            if (!frame.locals.TryGetValue(name, out value))
            {
                throw new RookAttributeNotFound(name);
            }
            return new DotNetObjectNamespace(value);
        }

        public override Namespace CallMethod(string name, string args)
        {
            switch (name)
            {
                case "dump":
                    // dump copies every local into a fresh ContainerNamespace, so writes to the
                    // result leave frame.locals unchanged.
                    ContainerNamespace locals = new ContainerNamespace();
                    foreach (var local in frame.locals)
                    {
                        locals.WriteAttribute(local.Key, new DotNetObjectNamespace(local.Value));
                    }
                    return locals;
                case "filename":
                    return new DotNetObjectNamespace(frame.frame.fileName);
                case "line":
                    return new DotNetObjectNamespace(frame.frame.lineno);
                case "function":
                    return new DotNetObjectNamespace(frame.frame.methodName);
                case "module":
                    return new DotNetObjectNamespace(frame.frame.module);
                default:
                    return base.CallMethod(name, args);
            }
        }
    }
}
