/*
 * Copies values between paths in a rule's namespace. Source and destination expressions are parsed
 * once, when the operation is built. Each Execute then reads and writes them against the namespace
 * passed in.
 */
using System.Collections.Generic;
using TinyJson;
using ZalviTro.Processor.Namespaces;
using ZalviTro.Processor.Paths;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Operations
{
    /// <summary>
    /// Configured as {"name": "set", "paths": {"destination": "source", ...}}: each source path's
    /// value is written to its destination path, in the order given.
    /// </summary>
    class Set : Operation
    {
        private readonly List<KeyValuePair<Path, Path>> paths = new List<KeyValuePair<Path, Path>>();

        public Set(Dictionary<string, object> configuration, ProcessorFactory factory)
        {
            // A missing paths entry, or one that is not an object, fails the whole configuration,
            // which is reported as JSON.
            if (!configuration.TryGetValue("paths", out object pathsObj) || !(pathsObj is Dictionary<string, object>))
            {
                throw new RookInvalidObjectConfiguration("paths", JSONWriter.ToJson(configuration));
            }
            foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)pathsObj)
            {
                paths.Add(new KeyValuePair<Path, Path>(factory.getPath(entry.Key), factory.getPath(entry.Value)));
            }
        }

        public object Execute(Namespace ns)
        {
            foreach (KeyValuePair<Path, Path> pair in paths)
            {
                // Each pair reads before it writes, and the pairs run one after another, so a
                // later source can read what an earlier pair wrote.
                pair.Key.WriteTo(ns, pair.Value.ReadFrom(ns));
            }
            return null;
        }
    }
}
