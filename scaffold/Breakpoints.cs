// SCAFFOLD (compile-only, to be replaced by the owner of issue 5 "Breakpoints never attach").
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using HarmonyLib;
namespace Solleto.DiaSymReader
{
    public interface ISymUnmanagedDocument { string GetName(); }
    public interface ISymUnmanagedMethod { int GetOffset(ISymUnmanagedDocument document, int line, int column, out int offset); int GetToken(out int methodToken); }
    public interface ISymUnmanagedReader
    {
        int GetDocument(string url, Guid language, Guid languageVendor, Guid documentType, out ISymUnmanagedDocument document);
        int GetMethodFromDocumentPosition(ISymUnmanagedDocument document, int line, int column, out ISymUnmanagedMethod method);
        IEnumerable<ISymUnmanagedDocument> GetDocuments();
    }
}
namespace Solleto.DiaSymReader.PortablePdb
{
    public class SymMethod : ISymUnmanagedMethod
    {
        public int GetOffset(ISymUnmanagedDocument document, int line, int column, out int offset) { throw new NotImplementedException(); }
        public int GetToken(out int methodToken) { throw new NotImplementedException(); }
        public Dictionary<long, string> GetVariables(uint ilOffset) { throw new NotImplementedException(); }
    }
}
namespace ZalviTro.Services.Instrumentation
{
    internal class HashCheckImpl
    {
        public struct HashInfo { public string file_hash; public uint? line_crc; public bool line_crc_unique; public uint lineno; }
        public static Solleto.DiaSymReader.ISymUnmanagedReader CreateReader(Stream pdb, Stream dll, bool isPortablePdb) { throw new NotImplementedException(); }
        public static HashInfo GetFileHashes(ZalviTro.Augs.Aug aug, string filePath, byte[] dllBuffer, byte[] pdbBuffer) { throw new NotImplementedException(); }
        public static bool ShouldValidateHash(HashInfo? hashInfo) { throw new NotImplementedException(); }
        public static int GetUpdatedLineNumber(ZalviTro.Augs.Aug aug, AssemblyWrapper.AssemblyToPdb a, string fullFileName, uint lineno, HashInfo hashInfo) { throw new NotImplementedException(); }
    }
}
namespace ZalviTro.Services.Instrumentation.HashCheck
{
    interface IMetadataImport
    {
        int GetTypeDefProps(int typeDef, StringBuilder name, int nameCapacity, out int nameLength, out TypeAttributes attributes, out int baseType);
        int GetTypeRefProps(int typeRef, out int resolutionScope, StringBuilder name, int nameCapacity, out int nameLength);
    }
}
namespace ZalviTro.PdbWrapper
{
    enum SymbolFlags : uint { }
    enum SymbolTag : uint { Function = 5 }
    class AutoMemory : IDisposable
    {
        public IntPtr buffer;
        public AutoMemory(int size, bool fromZero = false) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }
}
namespace ZalviTro.Services.IL
{
    public interface IRookHarmonyData { }
    public class ILInstruction { public int offset; }
    public static class HarmonyExtensions
    {
        public static MethodInfo Patch(this Harmony harmony, IRookHarmonyData data, MethodBase original, HarmonyMethod prefix, HarmonyMethod postfix, HarmonyMethod transpiler) { throw new NotImplementedException(); }
        public static void Unpatch(this Harmony harmony, MethodBase original, HarmonyPatchType type, IRookHarmonyData data, string harmonyID) { throw new NotImplementedException(); }
        extension(AccessTools)
        {
            public static MethodInfo Method(Type type, string name, long functionToken, List<Exception> warnings) { throw new NotImplementedException(); }
        }
    }
}
