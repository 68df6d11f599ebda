using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// A value a rule can reach by name. Each kind supports only the access it overrides; the
    /// others fail with the error that names them.
    /// </summary>
    abstract class Namespace
    {
        public virtual Namespace ReadAttribute(string name)
        {
            throw new RookAttributeNotFound(name);
        }

        public virtual void WriteAttribute(string name, Namespace value)
        {
            throw new RookWriteAttributeNotSupported(GetType(), name);
        }

        public virtual Namespace ReadKey(object key)
        {
            throw new RookInvalidObjectForAccess(GetType(), "[" + key + "]");
        }

        public virtual Namespace CallMethod(string name, string args)
        {
            throw new RookMethodNotFound(GetType(), name);
        }
    }
}
