/*
 * Turns Namespace trees into protobuf messages of type T, and CreateSerializer picks the concrete
 * serializer for Variant or Variant2. Dump routes each namespace kind to an abstract hook and
 * turns any exception into an error variant via HandleError. DumpDotNetObject wraps the per-type
 * DumpDotNetObjectUnsafe the same way, so a failure affects only the value being dumped. Strings
 * are stored once in stringCache, which the subclass must create, and referred to by index, while
 * estimatedPendingBytes sums the estimated encoded size of each new entry.
 */
using Com.Solleto;
using ZalviTro.Processor.Namespaces;
using ZalviTro.Services.Instrumentation;
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Exception = System.Exception;

namespace ZalviTro.Processor
{
    internal abstract class NamespaceSerializerBase<T> : INamespaceSerializerBase where T : class, IMessage<T>, new()
    {
        /// <summary>
        /// Holds the full names and namespaces of the types in primitiveTypesClassesList;
        /// isPrimitive looks names up here.
        /// </summary>
        protected static List<String> primitiveClassesList;
        protected static List<Type> primitiveTypesClassesList;
        protected Boolean useStringCache;
        /// <summary>
        /// Running estimate of the bytes added by new cache entries. It grows only when a string or
        /// buffer is seen for the first time.
        /// </summary>
        protected Int32 estimatedPendingBytes;
        protected Dictionary<string, uint> stringCache;

        public static NamespaceSerializerBase<T> CreateSerializer()
        {
            // Any T other than Variant or Variant2 throws InvalidConstraintException.
            if (typeof(T) == typeof(Variant))
            {
                return new NamespaceSerializer(useStringCache: false) as NamespaceSerializerBase<T>;
            }
            else if (typeof(T) == typeof(Variant2))
            {
                return new NamespaceSerializer2() as NamespaceSerializerBase<T>;
            }
            else
            {
                throw new InvalidConstraintException();
            }
        }

        static NamespaceSerializerBase()
        {
            primitiveClassesList = new List<string>();
            primitiveTypesClassesList = new List<Type>() { typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(double), typeof(float),
                                                               typeof(char), typeof(bool), typeof(byte), typeof(sbyte), typeof(short), typeof(decimal),
                                                               typeof(ushort), typeof(string), typeof(IList), typeof(ICollection), typeof(List<object>),
                                                               typeof(IDictionary), typeof(Dictionary<object, object>), typeof(Exception), typeof(Delegate),
                                                               typeof(MulticastDelegate), typeof(ISet<>) };

            foreach (var primitiveType in primitiveTypesClassesList)
            {
                primitiveClassesList.Add(primitiveType.FullName);
                // Namespaces are added alongside full names, so isPrimitive also matches names
                // such as "System" or "System.Collections.Generic".
                primitiveClassesList.Add(primitiveType.Namespace);
               
            }
        }

        public T DumpT(Namespace ns, bool logErrors = true)
        {
            // Dump builds a new T, so this as-cast returns that same message.
            return Dump(ns, logErrors) as T;
        }

        public IMessage Dump(Namespace ns, bool logErrors = true)
        {
            T variant = new T();
            Dump(ns, ref variant, logErrors);
            return variant;
        }

        protected void Dump(Namespace ns, ref T variant, bool logErrors)
        {
            // Any failure, including an unsupported namespace kind, becomes an error variant
            // instead of propagating.
            try
            {
                if (ns is ContainerNamespace)
                {
                    DumpContainerNamespace((ContainerNamespace)ns, ref variant, logErrors);
                }
                else if (ns is DotNetObjectNamespace)
                {
                    DumpDotNetObjectNamespace((DotNetObjectNamespace)ns, ref variant, logErrors);
                }
                else if (ns is ListNamespace)
                {
                    DumpListNamespace((ListNamespace)ns, ref variant, logErrors);
                }
                else if (ns is TracebackNamespace)
                {
                    DumpTracebackNamespace((TracebackNamespace)ns, ref variant, logErrors);
                }
                else
                {
                    throw new SystemException("Namespace not supported! " + ns.GetType().ToString());
                }
            }
            catch(Exception e)
            {
                var msg = "Failed to serialize namespace";
                HandleError(e, msg, ref variant, logErrors);
            }
        }

        protected void DumpDotNetObjectNamespace(DotNetObjectNamespace ns, ref T variant, bool logErrors)
        {
            DumpDotNetObject(ns.obj, ref variant, 0, ns.objectDumpConfig, logErrors);
        }

        protected void DumpDotNetObject(Object obj, ref T variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            try
            {
                DumpDotNetObjectUnsafe(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
            }
            catch (Exception e)
            {
                // The logged message names the runtime type of the object that failed.
                var msg = "Failed to serialize DotNet Object: " + obj.GetType().ToString();
                HandleError(e, msg, ref variant, logErrors);
            }
        }

        protected static bool isPrimitive(String fullQualifiedName)
        {
            return primitiveClassesList.Contains(fullQualifiedName);
        }

        public Dictionary<string, uint> GetStringCache()
        {
            return stringCache;
        }

        protected uint GetStringIndexInCache(string str)
        {
            // Indexes follow first appearance starting at 0, and each new string adds its length
            // plus 5 to the estimate. The first "abc" gets 0 and adds 8; a later "abc" returns 0
            // with no change. Length counts UTF-16 characters, so the estimate is approximate for
            // non-ASCII text. A null string throws from ContainsKey.
            if (stringCache.ContainsKey(str))
            {
                return stringCache[str];
            }
            else
            {
                // Tag(1 byte) + Length(Up to 4 bytes) = 5
                estimatedPendingBytes += str.Length + 5;
                uint currentLen = (uint)stringCache.Count;
                stringCache.Add(str, currentLen);
                return currentLen;
            }
        }

        protected int GetEnumValue(Enum enm)
        {
            try
            {
                // Parsing the enum's own name back yields its boxed value. Unboxing to int fails
                // for enums whose underlying type is not int, and any failure returns -1.
                return (int)Enum.Parse(enm.GetType(), enm.ToString());
            }
            catch { }
            return -1;
        }

        protected string GetEnumName(Type enumType, object value)
        {
            try
            {
                // Enum.GetName returns null for values that match no single member, such as
                // combined flags; those values produce "Name not available".
                var ret = Enum.GetName(enumType, value);
                if (ret != null) return ret;
            }
            catch (Exception) { }
            return "Name not available";
        }

        public int EstimatedPendingBytes
        {
            get { return estimatedPendingBytes; }
        }

        abstract protected void HandleError(Exception e, String msg, ref T variant, bool logErrors);
        abstract protected void DumpListNamespace(ListNamespace ns, ref T variant, bool logErrors);
        abstract protected void DumpTracebackNamespace(TracebackNamespace ns, ref T variant, bool logErrors);
        abstract protected void DumpContainerNamespace(ContainerNamespace ns, ref T variant, bool logErrors);
        //<summary> Avoid adding try catch inside this function try catch operations are expensive. instead, add try/catch inside DumpDotNetObject </summary>
        abstract protected void DumpDotNetObjectUnsafe(Object obj, ref T variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors);
        abstract protected void DumpVariantType(ref T variant, global::Com.Solleto.Variant.Types.Type variantType);
        abstract protected void DumpVariantType(ref T variant, global::Com.Solleto.Variant.Types.Type variantType, uint maxDepth);
    }
}
