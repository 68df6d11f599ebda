using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Processor.Paths
{
    /// <summary>
    /// A place in the rule's namespace, read as a source and written as a destination.
    /// </summary>
    abstract class Path
    {
        public abstract Namespace ReadFrom(Namespace ns);

        public abstract void WriteTo(Namespace ns, Namespace value);
    }
}
