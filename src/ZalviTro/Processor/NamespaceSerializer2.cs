/*
 * Serializes namespace trees and arbitrary .NET objects into Variant2 protobuf messages, storing
 * each distinct string and byte buffer once in a cache and referring to it by index. Dump in the
 * base class routes each namespace kind to the overrides here. DotNet objects go through
 * DumpDotNetObjectUnsafe, which picks a representation by runtime type and recurses through
 * fields, collections and exceptions within the depth, width and string limits of
 * ObjectDumpConfig. The variant type and a max-depth flag share one packed field. Buffers gather
 * in bufferCache during dumping, and FinalizeBufferCache must run after the last dump to move them
 * into the Buffers and BufferIndexes lists.
 */
using Com.Solleto;
using ZalviTro.Processor;
using ZalviTro.Processor.Namespaces;
using ZalviTro.Services;
using ZalviTro.Services.Instrumentation;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using Type = System.Type;
using Enum = System.Enum;
using Exception = System.Exception;

namespace ZalviTro.Processor
{
    using Com = global::Com;
    internal class NamespaceSerializer2 : NamespaceSerializerBase<Variant2>
    {
        /// <summary>
        /// Maps each distinct buffer content to its index, assigned in order of first appearance
        /// starting at 0. ByteString compares by content, so equal arrays share one index.
        /// FinalizeBufferCache sets this to null.
        /// </summary>
        private Dictionary<ByteString, uint> bufferCache;
        /// <summary>
        /// Parallel lists filled only by FinalizeBufferCache: position i of buffers holds the
        /// buffer whose index sits at position i of bufferIndexes. Both stay empty until then.
        /// </summary>
        private List<uint> bufferIndexes = new List<uint>();
        private List<ByteString> buffers = new List<ByteString>();
        public NamespaceSerializer2()
        {
            // Creates the base class's string cache, which GetStringIndexInCache needs before any
            // string can be indexed.
            stringCache = new Dictionary<string, uint>();
            bufferCache = new Dictionary<ByteString, uint>();
        }

        /// <summary>
        /// Marks the variant as an error but keeps whatever fields were set before the failure.
        /// Logging and the user warning happen only when logErrors is set.
        /// </summary>
        override protected void HandleError(Exception e, String msg, ref Variant2 variant, bool logErrors)
        {
            DumpVariantType(ref variant, Variant.Types.Type.VariantError);
            if (logErrors) {
                RookLogger.Instance().Error(msg + " :: " + e);
                UserWarnings.SendWarning(new RookError(e, msg));
            }
        }

        override protected void DumpListNamespace(ListNamespace ns, ref Variant2 variant, bool logErrors)
        {
            DumpVariantType(ref variant, Variant.Types.Type.VariantList);
            variant.OriginalTypeIndexInCache = GetStringIndexInCache(ns.originalType);
            variant.OriginalSize = (uint)ns.originalSize;
            foreach (var namespaceValue in ns.list)
            {
                // Each element becomes its own fresh Variant2 through the public DumpT path, so a
                // failing element turns into an error variant without stopping the rest.
                variant.CollectionValues.Add(DumpT(namespaceValue, logErrors));
            }
        }

        override protected void DumpTracebackNamespace(TracebackNamespace ns, ref Variant2 variant, bool logErrors)
        {
            DumpVariantType(ref variant, Variant.Types.Type.VariantTraceback);
            // Copies at most Depth frames, further bounded by the frames actually present; Depth
            // 10 with 4 frames yields 4 CodeObjects. File, method and module names go into the
            // string cache, while the line number is stored directly.
            for (int i = 0; i < ns.Depth && i < ns.StackTrace.Count; ++i)
            {
                var frame = ns.StackTrace[i];
                var codeInfo = new Com.Solleto.Variant.Types.CodeObject();
                codeInfo.Lineno = frame.lineno;
                codeInfo.FilenameIndexInCache = GetStringIndexInCache(frame.fileName);
                codeInfo.NameIndexInCache = GetStringIndexInCache(frame.methodName);
                codeInfo.ModuleIndexInCache = GetStringIndexInCache(frame.module);
                variant.CodeValues.Add(codeInfo);
            }
        }

        override protected void DumpContainerNamespace(ContainerNamespace ns, ref Variant2 variant, bool logErrors)
        {
            DumpVariantType(ref variant, Variant.Types.Type.VariantNamespace);
            foreach (KeyValuePair<string, Namespace> entry in ns.namespaces)
            {
                variant.AttributeNamesInCache.Add(GetStringIndexInCache(entry.Key));
                // The child is appended before Dump fills it. Because Variant2 is a reference
                // type, the list entry receives the filled fields. Names and values stay aligned
                // by position.
                Variant2 attributeValue = new Variant2();
                variant.AttributeValues.Add(attributeValue);
                Dump(entry.Value, ref attributeValue, logErrors);
            }
        }

        //<summary> Avoid adding try catch inside this function try catch operations are expensive. instead, add try/catch inside DumpDotNetObject </summary>
        override protected void DumpDotNetObjectUnsafe(Object obj, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            if (null == obj)
            {
                // Null is recorded as the type name "null" with the None variant type.
                variant.OriginalTypeIndexInCache = GetStringIndexInCache("null");
                DumpVariantType(ref variant, Variant.Types.Type.VariantNone);
                return;
            }
            Type type = obj.GetType();
            // Full type name, for example "System.Int32"; some branches below overwrite it.
            variant.OriginalTypeIndexInCache = GetStringIndexInCache(type.ToString());
            // All integral types and bool become one signed 64-bit value, with bool mapped to 1 or
            // 0. In the default unchecked context, ulong values above long.MaxValue wrap to
            // negative numbers, so ulong.MaxValue is stored as -1.
            if (obj is int || obj is uint || obj is short || obj is ushort
                || obj is byte || obj is sbyte || obj is bool 
                || obj is long || obj is ulong)
            {
                DumpVariantType(ref variant, Variant.Types.Type.VariantLong);
                if (obj is short) {
                    obj = (long)(short)obj;
                } else if (obj is ushort) {
                    obj = (long)(ushort)obj;
                } else if (obj is byte) {
                    obj = (long)(byte)obj;
                } else if (obj is sbyte) {
                    obj = (long)(sbyte)obj;
                } else if (obj is bool) {
                    obj = (bool)obj ? 1L : 0L;
                } else if (obj is int) {
                    obj = (long)(int)obj;
                } else if (obj is uint) {
                    obj = (long)(uint)obj;
                } else if (obj is long) {
                    obj = (long)obj;
                } else if (obj is ulong) {
                    obj = (long)(ulong)obj;
                }

                // By this point obj always holds a boxed long, so this unboxing succeeds.
                variant.LongValue = (long)obj;
            }
            else if (obj is double || obj is float || obj is decimal)
            {
                DumpVariantType(ref variant, Variant.Types.Type.VariantDouble);
                if (obj is double) {
                    variant.DoubleValue = (double)obj ;
                } else if (obj is float) {
                    // Going through decimal keeps the float's short printed form: 0.1f becomes 0.1
                    // instead of 0.100000001490116. NaN and infinities make Convert.ToDecimal
                    // throw, and DumpDotNetObject turns that into an error variant.
                    variant.DoubleValue = Convert.ToDouble(Convert.ToDecimal((float)obj));
                } else {
                    variant.DoubleValue = Convert.ToDouble((decimal)obj);
                }
            }
            else if (obj is Enum)
            {
                // Enums must be tested before the IFormattable branch below, which they would also
                // match.
                DumpVariantType(ref variant, Variant.Types.Type.VariantEnum);
                Enum enm = (Enum)obj;
                // Replaces the full type name with the short one, such as "DayOfWeek" instead of
                // "System.DayOfWeek". LongValue holds the numeric value and BytesIndexInCache
                // holds the member name.
                variant.OriginalTypeIndexInCache = GetStringIndexInCache(obj.GetType().Name);
                variant.LongValue = GetEnumValue(enm);
                variant.BytesIndexInCache = GetStringIndexInCache(GetEnumName(obj.GetType(), enm));

            }
            else if (obj is DateTime)
            {
                DumpVariantType(ref variant, Variant.Types.Type.VariantTime);
                // Timestamp.FromDateTime accepts only UTC values, so local and unspecified
                // DateTimes are converted to UTC first.
                variant.TimeValue = Timestamp.FromDateTime(((DateTime)obj).ToUniversalTime());
            }
            else if(obj is DateTimeOffset)
            {
                DumpVariantType(ref variant, Variant.Types.Type.VariantTime);
                variant.TimeValue = Timestamp.FromDateTime(((DateTimeOffset)obj).UtcDateTime);
            }
            else if(obj is IntPtr)
            {
                // An IntPtr becomes an object with a single "Value" attribute. That attribute
                // holds the pointer's decimal string and is dumped one level deeper.
                DumpVariantType(ref variant, Variant.Types.Type.VariantObject);
                Variant2 attributeValue = new Variant2();
                DumpDotNetObject(((IntPtr)obj).ToString(), ref attributeValue, currentDepth+1, objectDumpConfig, logErrors);
                variant.AttributeNamesInCache.Add(GetStringIndexInCache("Value"));
                variant.AttributeValues.Add(attributeValue);
            }
            else if ( obj is string || obj is char || obj is IFormattable // string, uri, encoding
                 || obj is Type || obj is TimeSpan || obj is Version || obj is Guid) //parsed .net type
            {
                // Numbers, enums and DateTime also implement IFormattable, so they must be caught
                // earlier. Anything reaching this branch is stored as its ToString text.
                // OriginalSize keeps the full length while the cached text is cut to max_string
                // characters: a 300-character string with max_string 256 stores 256 characters and
                // OriginalSize 300.
                DumpVariantType(ref variant, Variant.Types.Type.VariantString);
                string str = obj.ToString();
                variant.OriginalSize = (uint)str.Length;
                if (str.Length > objectDumpConfig.max_string)
                {
                    str = str.Substring(0, objectDumpConfig.max_string);
                }
                variant.BytesIndexInCache = GetStringIndexInCache(str);
            }
            else if (obj is Byte[])
            {
                // Arrays also implement ICollection, so this is checked before the collection
                // branch. At most max_string bytes are copied, and OriginalSize is set only when
                // bytes were cut off.
                DumpVariantType(ref variant, Variant.Types.Type.VariantBinary);
                Byte[] byteArray = (Byte[])obj;
                Int32 numOfBytesToClone = Math.Min(byteArray.Length, objectDumpConfig.max_string);
                if (numOfBytesToClone != byteArray.Length)
                {
                    variant.OriginalSize = (uint)byteArray.Length;
                }
                ByteString buffer = ByteString.CopyFrom(byteArray, 0, numOfBytesToClone);
                variant.BytesIndexInCache = GetBufferIndexInCache(buffer);
            }
            else if ( obj is ICollection)
            {
                // IDictionary and NameValueCollection are ICollections too, so they are picked out
                // before the generic list handling.
                if ( obj is IDictionary)
                {
                    DumpMap(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
                } 
                else if ( obj is NameValueCollection )
                {
                    DumpNameObjectCollection(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
                }
                else
                {
                    // A collection whose IsDefault property reads true is dumped as the string
                    // "Uninitialized" instead of being enumerated. An IsDefault that is not a bool
                    // makes the cast throw, which yields an error variant.
                    PropertyInfo isDefaultProperty = obj.GetType().GetProperty("IsDefault", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (null != isDefaultProperty && (bool)isDefaultProperty.GetValue(obj))
                    {
                        DumpDotNetObjectUnsafe("Uninitialized", ref variant, currentDepth, objectDumpConfig, logErrors);
                    }
                    else
                    {
                        DumpArray(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
                    }
                }
            }
            else if(Utils.IsInstanceOfGenericType(obj, typeof(HashSet<>)))
            {
                // HashSet<> does not implement the non-generic ICollection, so it is handled in
                // its own branch after the collection checks.
                DumpHashSet(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
            }
            else if (obj is Exception)
            {
                DumpThrowable((Exception)obj, ref variant, currentDepth, objectDumpConfig, logErrors);
            }
            else if (obj.GetType().Name.Contains("ThreadLocal"))
            {
                // Matched by type name only, so any type whose name contains ThreadLocal takes
                // this path.
                DumpThreadLocal(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
            }
            else if (obj is Delegate)
            {
                DumpVariantType(ref variant, Variant.Types.Type.VariantCodeObject);
                Delegate delegateObj = null;
                // Any cast failure is rethrown as RookInvalidCasting, carrying the object and the
                // assembly-qualified type names involved.
                try
                {
                    delegateObj = (Delegate)obj;
                }
                catch (System.NullReferenceException e)
                {
                    bool isNull = (null == obj);
                    throw new Exceptions.RookInvalidCasting(String.Format("NRE: Failed in casting when serializing. objIsNull = {0}, obj = {1}", isNull, obj), e);
                }
                catch (System.InvalidCastException e)
                {
                    var objType = obj.GetType();
                    var delegateType = typeof(Delegate);
                    throw new Exceptions.RookInvalidCasting(String.Format("ICE: Failed in casting when serializing. obj = {0}, obj.GetType() = ", obj) +
                        objType.AssemblyQualifiedName + ", typeof(Delegate) = " + delegateType.AssemblyQualifiedName, e);
                }
                // Methods with no declaring type get the placeholder "<global method>". Unlike
                // traceback frames, these CodeObjects carry the names directly rather than cache
                // indexes.
                string moduleName = delegateObj.Method.DeclaringType != null ? delegateObj.Method.DeclaringType.FullName : "<global method>";
                var val = new Com.Solleto.Variant.Types.CodeObject() { Name = delegateObj.Method.Name, Module = moduleName };
                variant.OriginalTypeIndexInCache = GetStringIndexInCache(delegateObj.GetType().ToString());
                variant.CodeValues.Add(val);
            }
            else
            {
                // Any object matching none of the branches above is dumped field by field.
                DumpBaseObject(obj, ref variant, currentDepth, objectDumpConfig, logErrors);
            }
        }

        private void DumpBaseObject(Object obj, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            Type type = obj.GetType();
            DumpVariantType(ref variant, Variant.Types.Type.VariantObject);
            // Walks from the runtime type up through each base type. DeclaredOnly makes each class
            // contribute only its own fields, so inherited fields are not read twice.
            do
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance |
                                           BindingFlags.Public |
                                           BindingFlags.NonPublic |
                                           BindingFlags.DeclaredOnly);

                // newDepth is the same at every level of the hierarchy. With currentDepth 2 and
                // max_depth 2 it is 3, so no fields are dumped. The max-depth flag is set only if
                // the level being examined has fields, and the walk then stops.
                Int32 newDepth = currentDepth + 1;
                if (newDepth > objectDumpConfig.max_depth)
                {
                    if (fields.Length > 0)
                        SetMaxDepth(ref variant);
                    break;
                }

                foreach (var fieldInfo in fields)
                {
                    // Skips fields declared by the listed built-in types, such as
                    // System.Exception; isPrimitive also matches their namespace names.
                    if (fieldInfo.DeclaringType == null || isPrimitive(fieldInfo.DeclaringType.FullName))
                    {
                        continue;
                    }
                    Variant2 attributeValue = new Variant2();

                    // Each field value goes through the guarded path, so one failing value only
                    // turns that attribute into an error variant. Names and values are appended in
                    // matching order.
                    DumpDotNetObject(fieldInfo.GetValue(obj), ref attributeValue, newDepth, objectDumpConfig, logErrors);
                    variant.AttributeNamesInCache.Add(GetStringIndexInCache(ZalviTro.Services.Instrumentation.Utils.NormalizeName(fieldInfo.Name)));
                    variant.AttributeValues.Add(attributeValue);
                }
                type = type.BaseType;
            } while (null != type);
        }

        private void DumpArray(Object collection, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            // Records the type name and the full Count. Elements are dumped only while
            // currentDepth is below max_collection_depth, and at most max_width of them: Count
            // 1000 with max_width 50 gives 50 elements and OriginalSize 1000. At or past the
            // collection depth only the type and size remain.
            DumpVariantType(ref variant, Variant.Types.Type.VariantList);
            variant.OriginalTypeIndexInCache = GetStringIndexInCache(collection.GetType().ToString());
            variant.OriginalSize = (uint)((ICollection)collection).Count;

            try
            {
                if (currentDepth < objectDumpConfig.max_collection_depth)
                {
                    int size = Math.Min((int)variant.OriginalSize, objectDumpConfig.max_width);
                    // Queue has no indexer, so it is enumerated and stopped once size elements are
                    // in.
                    if (collection is Queue) // Queue API
                    {
                        foreach (var val in (Queue)collection)
                        {
                            if (variant.CollectionValues.Count >= size) break;
                            Variant2 colValue = new Variant2();
                            DumpDotNetObject(val, ref colValue, currentDepth + 1, objectDumpConfig, logErrors);
                            variant.CollectionValues.Add(colValue);
                        }
                    }
                    else if (collection is IList) // IList API
                    {
                        for (var i = 0; i < size; ++i)
                        {
                            Variant2 colValue = new Variant2();
                            DumpDotNetObject(((IList)collection)[i], ref colValue, currentDepth + 1, objectDumpConfig, logErrors);
                            variant.CollectionValues.Add(colValue);
                        }
                    }
                    else // ICollection API
                    {
                        // Other collections are stepped by hand. MoveNext positions on the first
                        // element before the loop and advances after each dump, so exactly size
                        // elements are read.
                        var enumer = (collection as ICollection).GetEnumerator();
                        enumer.MoveNext();
                        for (var i = 0; i < size; ++i)
                        {
                            Variant2 colValue = new Variant2();
                            DumpDotNetObject(enumer.Current, ref colValue, currentDepth + 1, objectDumpConfig, logErrors);
                            variant.CollectionValues.Add(colValue);
                            enumer.MoveNext();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged, including a collection changed while being read.
                // Elements already added stay in the variant.
                RookLogger.Instance().Error("Failed to dump array : " + e);
            }
        }

        private void DumpHashSet(Object hashSet, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
          DumpVariantType(ref variant, Variant.Types.Type.VariantList);
            // Count is read by reflection because the element type is not known here. A set
            // without it raises RookInvalidObjectForAccess, which DumpDotNetObject turns into an
            // error variant.
            PropertyInfo propertyInfo = hashSet.GetType().GetProperty("Count", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (null == propertyInfo)
            {
                throw new Exceptions.RookInvalidObjectForAccess(hashSet.GetType(), "size()");
            }
            variant.OriginalSize = Convert.ToUInt32(propertyInfo.GetValue(hashSet));

            if (currentDepth < objectDumpConfig.max_collection_depth)
            {
                int size = Math.Min((int)variant.OriginalSize, objectDumpConfig.max_width);

                try
                {
                    // Uses the same manual stepping as DumpArray. Only InvalidOperationException,
                    // raised when the set changes during enumeration, is caught here; other
                    // failures reach DumpDotNetObject.
                    var enumerator = (hashSet as IEnumerable).GetEnumerator();
                    enumerator.MoveNext();
                    for (var i = 0; i < size; ++i)
                    {
                        Variant2 colValue = new Variant2();
                        DumpDotNetObject(enumerator.Current, ref colValue, currentDepth + 1, objectDumpConfig, logErrors);
                        variant.CollectionValues.Add(colValue);
                        enumerator.MoveNext();
                    }
                }
                catch (InvalidOperationException e)
                {
                    RookLogger.Instance().Error("Failed to dump map : " + e);
                }
            }
        }

        private void DumpNameObjectCollection(Object collection, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            // Enumerating a NameValueCollection yields only keys. Each value comes from
            // Get(index), which returns that entry's values joined by commas, so key and value are
            // paired by position.
            DumpVariantType(ref variant, Variant.Types.Type.VariantMap);
            NameValueCollection nvCollection = collection as NameValueCollection ;
            variant.OriginalSize = (uint)nvCollection.Count;

            try
            {
                if (currentDepth < objectDumpConfig.max_collection_depth)
                {
                    var index = 0;
                    var enumerator = nvCollection.GetEnumerator();
                    // Stops at max_width entries or at the end of the collection, whichever comes
                    // first.
                    for (; index < objectDumpConfig.max_width && enumerator.MoveNext(); index++)
                    {
                        Variant2 keyVariant = new Variant2();
                        DumpDotNetObject(enumerator.Current, ref keyVariant, currentDepth + 1, objectDumpConfig, logErrors);
                        Variant2 valueVariant = new Variant2();
                        DumpDotNetObject(nvCollection.Get(index), ref valueVariant, currentDepth + 1, objectDumpConfig, logErrors);
                        variant.CollectionKeys.Add(keyVariant);
                        variant.CollectionValues.Add(valueVariant);
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                RookLogger.Instance().Error("Failed to dump map : " + e);
            }
        }

        private void DumpMap(Object collection, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            // Keys and values go to CollectionKeys and CollectionValues at matching positions, up
            // to max_width pairs. For example, 3 entries with max_width 2 give 2 pairs and
            // OriginalSize 3.
            DumpVariantType(ref variant, Variant.Types.Type.VariantMap);
            variant.OriginalSize = (uint)((IDictionary)collection).Count;

            try
            {
                if (currentDepth < objectDumpConfig.max_collection_depth)
                {
                    var index = 0;
                    var enumerator = ((IDictionary)collection).GetEnumerator();
                    for (; index < objectDumpConfig.max_width && enumerator.MoveNext(); index++)
                    {
                        Variant2 keyVariant = new Variant2();
                        DumpDotNetObject(enumerator.Key, ref keyVariant, currentDepth + 1, objectDumpConfig, logErrors);
                        Variant2 valueVariant = new Variant2();
                        DumpDotNetObject(enumerator.Value, ref valueVariant, currentDepth + 1, objectDumpConfig, logErrors);
                        variant.CollectionKeys.Add(keyVariant);
                        variant.CollectionValues.Add(valueVariant);
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                RookLogger.Instance().Error("Failed to dump map : " + e);
            }
        }

        private void DumpThrowable(Exception exception, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            // Exceptions are shaped as an object with three attributes: detailMessage, cause and
            // stackTrace, each dumped one level deeper.
            DumpVariantType(ref variant, Variant.Types.Type.VariantObject);

            Variant2 attributeValue = new Variant2();
            DumpDotNetObject(exception.Message, ref attributeValue, currentDepth + 1, objectDumpConfig, logErrors);
            variant.AttributeNamesInCache.Add(GetStringIndexInCache("detailMessage"));
            variant.AttributeValues.Add(attributeValue);

            attributeValue = new Variant2();
            Exception cause = exception.InnerException;
            // An inner exception equal to the exception itself is written as null, so the cause
            // never points back to the same exception. A missing InnerException is null and dumps
            // as a None variant.
            if (!exception.Equals(cause))
            {
                DumpDotNetObject(cause, ref attributeValue, currentDepth + 1, objectDumpConfig, logErrors);
            }
            else
            {
                DumpDotNetObject(null, ref attributeValue, currentDepth + 1, objectDumpConfig, logErrors);
            }
            variant.AttributeNamesInCache.Add(GetStringIndexInCache("cause"));
            variant.AttributeValues.Add(attributeValue);

            attributeValue = new Variant2();
            // StackTrace is null for an exception that was never thrown, which gives a None
            // variant.
            DumpDotNetObject(exception.StackTrace, ref attributeValue, currentDepth + 1, objectDumpConfig, logErrors);
            variant.AttributeNamesInCache.Add(GetStringIndexInCache("stackTrace"));
            variant.AttributeValues.Add(attributeValue);
        }

        private void DumpThreadLocal(Object threadLocal, ref Variant2 variant, int currentDepth, DotNetObjectNamespace.ObjectDumpConfig objectDumpConfig, bool logErrors)
        {
            // The wrapped value is read through the Value property and dumped in place at the same
            // depth, so the wrapper itself leaves no trace. Without such a property the result is
            // None.
            PropertyInfo propertyInfo = threadLocal.GetType().GetProperty("Value", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (null == propertyInfo)
            {
                DumpVariantType(ref variant, Variant.Types.Type.VariantNone);
                return;
            }
            DumpDotNetObjectUnsafe(propertyInfo.GetValue(threadLocal), ref variant, currentDepth, objectDumpConfig, logErrors);
        }

        protected override void DumpVariantType(ref Variant2 variant, Variant.Types.Type variantType)
        {
            // Packs the type into the upper bits and leaves bit 0 clear, dropping any earlier
            // max-depth flag. For example, type value 3 gives 6.
            variant.VariantTypeMaxDepth = ((uint)variantType) << 1;
        }

        protected override void DumpVariantType(ref Variant2 variant, Variant.Types.Type variantType, uint maxDepth)
        {
            // Same packing, with maxDepth OR'ed into bit 0; values above 1 would overlap the type
            // bits. For example, type 3 with flag 1 gives 7.
            variant.VariantTypeMaxDepth = ((uint)variantType) << 1 | maxDepth;
        }

        private void SetMaxDepth(ref Variant2 variant)
        {
            // Sets bit 0 without touching the type bits. It must run after DumpVariantType, which
            // would clear the flag.
            variant.VariantTypeMaxDepth |= 1u;
        }

        public void FinalizeBufferCache()
        {
            // Copies each cached buffer and its index into Buffers and BufferIndexes, then drops
            // the cache. Call it only after all dumping is done, since GetBufferIndexInCache would
            // then throw on the null cache. A second call does nothing.
            if (bufferCache != null)
            {
                foreach (var entry in bufferCache)
                {
                    bufferIndexes.Add(entry.Value);
                    buffers.Add(entry.Key);
                }
            }
            bufferCache = null;
        }

        private uint GetBufferIndexInCache(ByteString buffer)
        {
            // Repeated content returns its existing index. New content gets the next index and
            // adds its length plus 5 framing bytes to estimatedPendingBytes. The first two
            // distinct buffers get 0 and 1; a third equal to the first returns 0 without changing
            // the estimate.
            if (bufferCache.ContainsKey(buffer))
            {
                return bufferCache[buffer];
            }
            else
            {
                // Tag(1 byte) + Length(Up to 4 bytes) = 5
                estimatedPendingBytes += buffer.Length + 5;
                uint currentLen = (uint)bufferCache.Count;
                bufferCache.Add(buffer, currentLen);
                return currentLen;
            }
        }

        public List<ByteString> Buffers
        {
            get
            {
                return buffers;
            }
        }

        public List<uint> BufferIndexes
        {
            get
            {
                return bufferIndexes;
            }
        }
    }
}
