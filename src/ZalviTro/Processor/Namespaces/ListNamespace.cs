using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviTro.Processor.Namespaces
{
    /// <summary>
    /// A list of namespaces, as a list literal in a path gives it.
    /// </summary>
    class ListNamespace : Namespace
    {
        public string originalType;
        public string commonType;
        public int originalSize;
        public IEnumerable<Namespace> list;

        public ListNamespace(List<Namespace> list)
        {
            this.list = list;
            originalSize = list.Count;
            originalType = "list";
            Type[] types = list.Select(item => (item as DotNetObjectNamespace)?.obj?.GetType()).Distinct().ToArray();
            commonType = (types.Length == 1 && types[0] != null ? types[0] : typeof(object)).ToString();
        }

        /// <summary>
        /// The element type a collection declares: an array's element type or the T of
        /// IEnumerable&lt;T&gt;, else object.
        /// </summary>
        public static string GetCommonType(object collection)
        {
            Type type = collection.GetType();
            Type element = type.IsArray ? type.GetElementType() : type.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(i => i.GetGenericArguments()[0]).FirstOrDefault() ?? typeof(object);
            return element.ToString();
        }
    }
}
