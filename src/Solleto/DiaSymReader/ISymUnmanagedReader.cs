using System;
using System.Collections.Generic;

namespace Solleto.DiaSymReader
{
    /// <summary>
    /// The members of the symbol reader interfaces that the instrumentation calls. Each returns 0
    /// on success and a non-zero HRESULT when nothing is found.
    /// </summary>
    public interface ISymUnmanagedReader
    {
        int GetDocument(string url, Guid language, Guid languageVendor, Guid documentType, out ISymUnmanagedDocument document);
        int GetMethodFromDocumentPosition(ISymUnmanagedDocument document, int line, int column, out ISymUnmanagedMethod method);
        IEnumerable<ISymUnmanagedDocument> GetDocuments();
    }

    public interface ISymUnmanagedDocument
    {
        string GetName();
    }

    public interface ISymUnmanagedMethod
    {
        int GetOffset(ISymUnmanagedDocument document, int line, int column, out int offset);
        int GetToken(out int methodToken);
    }
}
