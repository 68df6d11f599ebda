using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;

namespace Solleto.DiaSymReader.PortablePdb
{
    /// <summary>
    /// Reads a portable pdb through System.Reflection.Metadata. The whole stream is read when the
    /// reader is made, so the caller may drop it afterwards.
    /// </summary>
    public class SymReader : ISymUnmanagedReader
    {
        internal const int E_FAIL = unchecked((int)0x80004005);

        internal readonly MetadataReader reader;

        public SymReader(Stream pdb)
        {
            reader = MetadataReaderProvider.FromPortablePdbStream(pdb, MetadataStreamOptions.PrefetchMetadata).GetMetadataReader();
        }

        public IEnumerable<ISymUnmanagedDocument> GetDocuments()
        {
            return reader.Documents.Select(handle => (ISymUnmanagedDocument)new SymDocument(this, handle)).ToList();
        }

        /// <summary>
        /// Matches the way AssemblyWrapper matches file names: the same bare name, ignoring case,
        /// and a full path that ends with the given one, '\' read as '/'.
        /// </summary>
        public int GetDocument(string url, Guid language, Guid languageVendor, Guid documentType, out ISymUnmanagedDocument document)
        {
            var wanted = url.Replace('\\', '/');
            foreach (SymDocument candidate in GetDocuments())
            {
                var name = candidate.GetName().Replace('\\', '/');
                if (Path.GetFileName(name).Equals(Path.GetFileName(wanted), StringComparison.OrdinalIgnoreCase) && name.EndsWith(wanted))
                {
                    document = candidate;
                    return 0;
                }
            }
            document = null;
            return E_FAIL;
        }

        /// <summary>
        /// When several methods have code on the line (a lambda written inside its method), the one
        /// whose sequence points span the fewest lines, the innermost, is taken.
        /// </summary>
        public int GetMethodFromDocumentPosition(ISymUnmanagedDocument document, int line, int column, out ISymUnmanagedMethod method)
        {
            method = null;
            var span = int.MaxValue;
            foreach (var handle in reader.MethodDebugInformation)
            {
                var points = SymMethod.PointsIn(reader, handle, ((SymDocument)document).handle);
                if (!points.Any(p => p.StartLine == line))
                {
                    continue;
                }
                var lines = points.Max(p => p.EndLine) - points.Min(p => p.StartLine);
                if (lines < span)
                {
                    span = lines;
                    method = new SymMethod(this, handle);
                }
            }
            return method == null ? E_FAIL : 0;
        }
    }

    public class SymDocument : ISymUnmanagedDocument
    {
        private readonly SymReader symReader;
        internal readonly DocumentHandle handle;

        internal SymDocument(SymReader symReader, DocumentHandle handle)
        {
            this.symReader = symReader;
            this.handle = handle;
        }

        public string GetName()
        {
            var r = symReader.reader;
            return r.GetString(r.GetDocument(handle).Name);
        }

        /// <summary>
        /// The checksum the compiler recorded for the source file, and the algorithm's guid.
        /// </summary>
        public byte[] GetChecksum(out Guid algorithm)
        {
            var r = symReader.reader;
            var doc = r.GetDocument(handle);
            algorithm = r.GetGuid(doc.HashAlgorithm);
            return r.GetBlobBytes(doc.Hash);
        }
    }

    public class SymMethod : ISymUnmanagedMethod
    {
        private readonly SymReader symReader;
        private readonly MethodDebugInformationHandle handle;

        internal SymMethod(SymReader symReader, MethodDebugInformationHandle handle)
        {
            this.symReader = symReader;
            this.handle = handle;
        }

        internal static List<SequencePoint> PointsIn(MetadataReader reader, MethodDebugInformationHandle handle, DocumentHandle document)
        {
            return reader.GetMethodDebugInformation(handle).GetSequencePoints()
                .Where(p => !p.IsHidden && p.Document == document).ToList();
        }

        public int GetOffset(ISymUnmanagedDocument document, int line, int column, out int offset)
        {
            foreach (var point in PointsIn(symReader.reader, handle, ((SymDocument)document).handle))
            {
                if (point.StartLine == line)
                {
                    offset = point.Offset;
                    return 0;
                }
            }
            offset = 0;
            return SymReader.E_FAIL;
        }

        public int GetToken(out int methodToken)
        {
            methodToken = MetadataTokens.GetToken(handle.ToDefinitionHandle());
            return 0;
        }

        /// <summary>
        /// Slot index to name of every local whose scope holds the IL offset.
        /// </summary>
        public Dictionary<long, string> GetVariables(uint ilOffset)
        {
            var r = symReader.reader;
            var variables = new Dictionary<long, string>();
            foreach (var scopeHandle in r.GetLocalScopes(handle.ToDefinitionHandle()))
            {
                var scope = r.GetLocalScope(scopeHandle);
                if (ilOffset < scope.StartOffset || ilOffset >= scope.EndOffset)
                {
                    continue;
                }
                foreach (var variableHandle in scope.GetLocalVariables())
                {
                    var variable = r.GetLocalVariable(variableHandle);
                    variables[variable.Index] = r.GetString(variable.Name);
                }
            }
            return variables;
        }
    }
}
