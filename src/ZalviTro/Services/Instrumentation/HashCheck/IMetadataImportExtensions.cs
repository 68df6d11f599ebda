/*
 * Reads type names out of unmanaged metadata through IMetadataImport, turning
 * System.Reflection.Metadata handles into tokens and choosing the definition or reference query by
 * handle kind. Both string readers use the same two-call pattern. The first call passes no buffer
 * to learn the name length, then a StringBuilder of that capacity is allocated and the second call
 * fills it.
 */
using System;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Text;


namespace ZalviTro.Services.Instrumentation.HashCheck
{
    internal static class IMetadataImportExtensions
    {
        public static string GetQualifiedTypeName(this IMetadataImport importer, Handle typeDefOrRef)
        {
            string qualifiedName;
            // Only TypeDefinition and TypeReference handles produce a name; every other kind, such
            // as a TypeSpecification, returns null.
            if (typeDefOrRef.Kind == HandleKind.TypeDefinition)
            {
                TypeAttributes attributes;
                Int32 baseType;
                importer.GetTypeDefProps(MetadataTokens.GetToken(typeDefOrRef), out qualifiedName, out attributes, out baseType);
            }
            else if (typeDefOrRef.Kind == HandleKind.TypeReference)
            {
                int resolutionScope;
                // The resolution scope is read but dropped; only the name is returned.
                importer.GetTypeRefProps(MetadataTokens.GetToken(typeDefOrRef), out resolutionScope, out qualifiedName);
            }
            else
            {
                qualifiedName = null;
            }

            return qualifiedName;
        }

        public static void GetTypeDefProps(this IMetadataImport importer, Int32 typeDefinition, out string qualifiedName, out TypeAttributes attributes, out Int32 baseType)
        {
            Int32 nameLength;
            // A null buffer with size 0 only reports the needed name length into nameLength.
            importer.GetTypeDefProps(typeDefinition, null, 0, out nameLength, out attributes, out baseType);
            var nameBuilder = new StringBuilder(nameLength);
            // The builder's capacity equals the length from the first call, and this second call
            // fills it.
            importer.GetTypeDefProps(typeDefinition, nameBuilder, nameBuilder.Capacity, out nameLength, out attributes, out baseType);
            qualifiedName = nameBuilder.ToString();
        }

        public static void GetTypeRefProps(this IMetadataImport importer, Int32 typeReference, out int resolutionScope, out string qualifiedName)
        {
            Int32 nameLength;
            // Same two-pass pattern as for type definitions: length first, then the filled buffer.
            importer.GetTypeRefProps(typeReference, out resolutionScope, null, 0, out nameLength);
            var nameBuilder = new StringBuilder(nameLength);
            importer.GetTypeRefProps(typeReference, out resolutionScope, nameBuilder, nameBuilder.Capacity, out nameLength);
            qualifiedName = nameBuilder.ToString();
        }
    }
}
