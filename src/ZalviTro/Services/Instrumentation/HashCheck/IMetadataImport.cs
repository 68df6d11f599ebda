using System;
using System.Reflection;
using System.Text;

namespace ZalviTro.Services.Instrumentation.HashCheck
{
    /// <summary>
    /// The two type-name lookups of the metadata import API that IMetadataImportExtensions wraps.
    /// Passing a null name asks only for its length.
    /// </summary>
    interface IMetadataImport
    {
        int GetTypeDefProps(int typeDef, StringBuilder name, int nameCapacity, out int nameLength, out TypeAttributes attributes, out int baseType);
        int GetTypeRefProps(int typeRef, out int resolutionScope, StringBuilder name, int nameCapacity, out int nameLength);
    }
}
