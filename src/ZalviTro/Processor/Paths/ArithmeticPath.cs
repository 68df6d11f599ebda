using System;
using System.Collections.Generic;
using Canopy.Internal.ArithmeticPathInternal;
using TinyJson;
using ZalviTro.Processor.Namespaces;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Paths
{
    /// <summary>
    /// A path written in the rule language, given as a string or as {"path": "..."}. It is parsed
    /// once, when the rule is built, and evaluated over the rule's namespace on each hit.
    /// </summary>
    class ArithmeticPath : Path
    {
        private readonly PathNode root;

        public ArithmeticPath(Dictionary<string, object> configuration) : this(GetPath(configuration))
        {
        }

        public ArithmeticPath(string path)
        {
            try
            {
                root = (PathNode)new ArithmeticPathParser(path, new PathInterpreter()).Parse();
            }
            catch (Exception e)
            {
                throw new RookInvalidArithmeticPath(path, e);
            }
        }

        private static string GetPath(Dictionary<string, object> configuration)
        {
            if (!configuration.TryGetValue("path", out object path) || !(path is string))
            {
                throw new RookInvalidObjectConfiguration("path", JSONWriter.ToJson(configuration));
            }
            return (string)path;
        }

        public override Namespace ReadFrom(Namespace ns)
        {
            return root.Read(ns);
        }

        /// <summary>
        /// Only a dotted name can be written; missing containers on the way are created.
        /// </summary>
        public override void WriteTo(Namespace ns, Namespace value)
        {
            root.Write(ns, value);
        }
    }
}
