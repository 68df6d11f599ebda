using System.Collections.Generic;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// Named namespaces, in the order they were written; "store" and "temp" are containers.
    /// </summary>
    class ContainerNamespace : Namespace
    {
        public Dictionary<string, Namespace> namespaces = new Dictionary<string, Namespace>();

        public override Namespace ReadAttribute(string name)
        {
            Namespace value;
            if (!namespaces.TryGetValue(name, out value))
            {
                throw new RookAttributeNotFound(name);
            }
            return value;
        }

        public override void WriteAttribute(string name, Namespace value)
        {
            namespaces[name] = value;
        }
    }
}
