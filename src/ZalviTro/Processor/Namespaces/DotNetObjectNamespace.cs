/*
 * Wraps any .NET object so that expression paths can walk it. Attribute reads go through
 * reflection over fields and properties, and key reads go through IDictionary or IList. The
 * methods report type and size, or return the same object with one dump limit changed. Every child
 * namespace carries its parent's ObjectDumpConfig, so a limit set once on a path applies to
 * everything read beneath it. A null object is allowed, but any attribute or key read on it throws
 * RookObjectIsNull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// A .NET value: its fields and properties are its attributes, a dictionary's keys and a
    /// list's indexes its keys. The dump limits travel with it to the serializer.
    /// </summary>
    class DotNetObjectNamespace : Namespace
    {
        /// <summary>
        /// One instance is shared by a namespace and every child it creates, so CallMethod builds a
        /// new config rather than changing these fields.
        /// </summary>
        public class ObjectDumpConfig
        {
            public int max_depth;
            public int max_width;
            public int max_collection_depth;
            public int max_string;

            public ObjectDumpConfig(int max_depth, int max_width, int max_collection_depth, int max_string)
            {
                this.max_depth = max_depth;
                this.max_width = max_width;
                this.max_collection_depth = max_collection_depth;
                this.max_string = max_string;
            }

            public static ObjectDumpConfig GetDefaultDumpConfig()
            {
                return new ObjectDumpConfig(5, 20, 4, 512);
            }

            /// <summary>
            /// The default limits, with room for the whole of the given string.
            /// </summary>
            public static ObjectDumpConfig TailorLimits(string s)
            {
                ObjectDumpConfig config = GetDefaultDumpConfig();
                // For a 2000-character string max_string becomes 2000. For null, or for anything
                // up to 512 characters, it stays 512, so the limit is never lowered.
                config.max_string = Math.Max(config.max_string, s == null ? 0 : s.Length);
                return config;
            }
        }

        /// <summary>
        /// DeclaredOnly makes each lookup see only one type's own members, which is why
        /// ReadAttribute walks the base types itself. With NonPublic and Static included, private
        /// and static members of every ancestor can be reached.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                                 BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public object obj;
        public ObjectDumpConfig objectDumpConfig;

        public DotNetObjectNamespace(object obj) : this(obj, ObjectDumpConfig.GetDefaultDumpConfig())
        {
        }

        public DotNetObjectNamespace(object obj, ObjectDumpConfig config)
        {
            this.obj = obj;
            this.objectDumpConfig = config;
        }

        public override Namespace ReadAttribute(string name)
        {
            if (obj == null)
            {
                throw new RookObjectIsNull(name);
            }
            // Walks from the runtime type up to object. At each level a field wins over a property
            // of the same name, and a nearer type wins over its ancestors.
            for (Type type = obj.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, MemberFlags);
                if (field != null)
                {
                    return new DotNetObjectNamespace(field.GetValue(obj), objectDumpConfig);
                }
                // Indexers are skipped. A write-only property is passed over, so the search goes
                // on to the base type.
                PropertyInfo property = type.GetProperties(MemberFlags).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null && property.CanRead)
                {
                    return new DotNetObjectNamespace(property.GetValue(obj), objectDumpConfig);
                }
            }
            throw new RookAttributeNotFound(name);
        }

        public override Namespace ReadKey(object key)
        {
            if (obj == null)
            {
                throw new RookObjectIsNull(key);
            }
            if (obj is IDictionary)
            {
                // The key type comes from the first IDictionary<K,V> the type implements. A
                // non-generic dictionary such as Hashtable falls back to object, so the key is
                // then used unchanged.
                Type keyType = obj.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                    .Select(i => i.GetGenericArguments()[0]).FirstOrDefault() ?? typeof(object);
                object typedKey;
                try
                {
                    // Path keys are literal values: an int 5 becomes a long 5 for a
                    // Dictionary<long, T>. Any conversion failure is reported as
                    // RookInvalidKeyType.
                    typedKey = keyType.IsInstanceOfType(key) ? key : Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    throw new RookInvalidKeyType(key, keyType.ToString());
                }
                if (!((IDictionary)obj).Contains(typedKey))
                {
                    throw new RookKeyNotFound(key);
                }
                return new DotNetObjectNamespace(((IDictionary)obj)[typedKey], objectDumpConfig);
            }
            if (obj is IList)
            {
                // Only int and long keys index a list; a string "1" is rejected rather than
                // parsed.
                if (!(key is int || key is long))
                {
                    throw new RookInvalidKeyType(key, "int");
                }
                IList list = (IList)obj;
                long index = Convert.ToInt64(key);
                // A negative index counts from the end.
                if (index < 0)
                {
                    index += list.Count;
                }
                // With Count 3, an index of -1 becomes 2. An index of -4 stays negative and fails
                // here, just as 3 does.
                if (index < 0 || index >= list.Count)
                {
                    throw new RookKeyNotFound(key);
                }
                return new DotNetObjectNamespace(list[(int)index], objectDumpConfig);
            }
            throw new RookInvalidObjectForAccess(obj.GetType(), "[" + key + "]");
        }

        /// <summary>
        /// type() and size() describe the value; depth(n), width(n), collection_depth(n) and
        /// string(n) give it with that dump limit changed.
        /// </summary>
        public override Namespace CallMethod(string name, string args)
        {
            switch (name)
            {
                case "type":
                    return new DotNetObjectNamespace(obj == null ? "null" : obj.GetType().ToString());
                case "size":
                    if (obj is string)
                    {
                        return new DotNetObjectNamespace(((string)obj).Length);
                    }
                    if (obj is ICollection)
                    {
                        return new DotNetObjectNamespace(((ICollection)obj).Count);
                    }
                    throw new RookInvalidObjectForAccess(obj?.GetType(), "size()");
                case "depth":
                case "width":
                case "collection_depth":
                case "string":
                    int limit;
                    // The argument arrives as text from MethodNode, so depth(3) gets "3". Anything
                    // that is not an invariant-culture integer is rejected.
                    if (!int.TryParse(args, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit))
                    {
                        throw new RookInvalidMethodArguments(name, args);
                    }
                    ObjectDumpConfig c = objectDumpConfig;
                    // Only the named limit changes. The result is a new namespace over the same
                    // object, and this one keeps its own limits.
                    return new DotNetObjectNamespace(obj, new ObjectDumpConfig(
                        name == "depth" ? limit : c.max_depth, name == "width" ? limit : c.max_width,
                        name == "collection_depth" ? limit : c.max_collection_depth, name == "string" ? limit : c.max_string));
                default:
                    return base.CallMethod(name, args);
            }
        }
    }
}
