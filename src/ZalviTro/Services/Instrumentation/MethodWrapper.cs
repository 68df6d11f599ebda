/*
 * Resolves a source file and line into a reflected method, its IL offset, its local variable names
 * and its argument list, packed into a MethodContext. GetMethodInfo takes one of two routes. For a
 * portable PDB it asks a symbol reader for the document, method, offset, locals and metadata
 * token. Otherwise it loads the PDB through the native symbol handler, maps the line to an offset
 * and enumerates locals in getLocals. Either route then finds the MethodBase by metadata token
 * among the assembly's types, rejects static constructors, and lists the implicit first argument
 * followed by the declared parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZalviTro.Augs;
using static ZalviTro.Exceptions;
using ZalviTro.PdbWrapper;
using static ZalviTro.PdbWrapper.WinAPI;
using ZalviTro.Processor;
using static ZalviTro.Utils;
using HarmonyLib;
using ZalviTro.Services.IL;

namespace ZalviTro.Services.Instrumentation
{
    class MethodWrapper 
    {
        /// <summary>
        /// Carries the resolved method and the IL info for one aug; because it is a struct, copies
        /// still share its dictionary and lists, which are reference types.
        /// </summary>
        public struct MethodContext
        {
            
            public string methodName;
            public MethodBase methodInfo;
            /// <summary>
            /// The constructor makes this the only entry of IlOffsetToAugRelatedIlInfo, keyed by
            /// its ilOffset.
            /// </summary>
            public InstrumentationService.AugRelatedIlInfo currentAugRelatedIlInfo;
            public Dictionary<int, InstrumentationService.AugRelatedIlInfo> IlOffsetToAugRelatedIlInfo;


            /// <summary>
            /// Left null by the constructor; GetMethodInfo fills only functionArguments.
            /// </summary>
            public IList<LocalVariableInfo> rawLocalVariables;
            public LocalBuilder[] localTypes;
            public List<ILInstruction> ilInstructions;
            public List<ArgumentInformation> functionArguments;

            /// <summary>
            /// Index is the argument slot; for instance methods slot 0 holds the implicit first
            /// argument and declared parameters start at 1.
            /// </summary>
            public struct ArgumentInformation
            {
                public string Name;
                public Type Type;
                public int Index;

                public ArgumentInformation(string Name, Type Type, int Index)
                {
                    this.Name = Name;
                    this.Type = Type;
                    this.Index = Index;
                }
            }

            public MethodContext(MethodBase methodInfo,
                Dictionary<Int64, String> localVariables, int ilOffset,
                string filename, uint lineno,
                string methodName, string augId)
            {
                IlOffsetToAugRelatedIlInfo = new Dictionary<int, InstrumentationService.AugRelatedIlInfo>();
                // module comes from DeclaringType.ToString(), so a method with a null
                // DeclaringType throws here; augsIdInIlOffset starts with just this aug's id.
                currentAugRelatedIlInfo = new InstrumentationService.AugRelatedIlInfo
                {
                    filename = filename,
                    lineno = lineno,
                    module = methodInfo.DeclaringType.ToString(),
                    localVariables = localVariables,
                    ilOffset = ilOffset,
                    augsIdInIlOffset = new List<string>() { augId }
                };
                IlOffsetToAugRelatedIlInfo.Add(currentAugRelatedIlInfo.ilOffset, currentAugRelatedIlInfo);
                this.methodInfo = methodInfo;
                // A struct constructor must assign every field, hence the explicit nulls.
                this.rawLocalVariables = null;
                this.localTypes = null;
                this.ilInstructions = null;
                this.functionArguments = null;
                this.methodName = methodName;
            }
        };

        /// <summary>
        /// Depth-first search of t and its nested types for the method whose MetadataToken equals
        /// functionToken, with the name only narrowing each lookup. Lookup exceptions go into
        /// warningList instead of propagating, and null means no match.
        /// </summary>
        private static MethodBase FindMethodRecursionByName(Type t, string functionName, long functionToken, List<Exception> warningList)
        {
            MethodBase method;

            // find constructor
            if (functionName.Equals(".ctor") || functionName.Equals(".cctor"))
            {
                // Constructors are matched by token alone, since they all share the name .ctor or
                // .cctor; both flag pairs are needed to include static and non-public ones. If
                // none matches, the search below still runs.
                ConstructorInfo[] constructorInfos =
                    t.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic |
                                     BindingFlags.Public);

                foreach (ConstructorInfo constructorInfo in constructorInfos)
                {
                    if (functionToken == constructorInfo.MetadataToken)
                    {
                        return constructorInfo;
                    }
                }
            }

            method = null;
            try
            {
                method = AccessTools.Method(t, functionName, functionToken: functionToken, warnings: warningList);
            }
            catch (Exception e)
            {
                warningList.Add(e);
            }
            
            // Only a token match counts as a hit; a method with the right name but another token
            // falls through to the nested search.
            if (method != null && functionToken == method.MetadataToken)
            {
                return method;
            }

            // try to find the method in nested types - need to be recursively because csc.exe is creating lambda's inside of lambda's sometimes (maybe a bug?) 
            foreach (Type nested in t.GetNestedTypes())
            {
                // Each nested type that GetNestedTypes returns with default binding flags is tried
                // directly and then recursed into, so a hit at any depth returns at once.
                try
                {
                    method = AccessTools.Method(nested, functionName, functionToken: functionToken, warnings: warningList);

                    if (method != null && functionToken == method.MetadataToken)
                    {
                        return method;
                    }

                    // it seems that we have a problem to access methods that specify explicit interface implementation 
                    method = FindMethodRecursionByName(nested, functionName, functionToken, warningList);
                    // A failure inside one nested type is recorded and the loop moves on to its
                    // siblings.
                    if (method != null)
                        return method;
                }
                catch (Exception e)
                {
                    warningList.Add(e);
                }
            }
            return null;
        }
        /// <summary>
        /// Same token search when only the token is known: constructors first, then every method
        /// name the type reports, then nested types recursively. The matching name comes back
        /// through functionName; on no match functionName is empty and the result null.
        /// </summary>
        private static MethodBase FindMethodRecursionWithoutName(Type t,long functionToken, out string functionName, List<Exception> warningList)
        {

            // find constructor
            
            ConstructorInfo[] constructorInfos =
                t.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

            foreach (ConstructorInfo constructorInfo in constructorInfos)
            {
                if (functionToken == constructorInfo.MetadataToken)
                {
                    functionName = constructorInfo.Name;
                    return constructorInfo;
                }
            }

            // find the method name.
            foreach (string methodName in AccessTools.GetMethodNames(t))
            {
                MethodBase method = null;
                try
                {
                     method = AccessTools.Method(t, methodName, functionToken: functionToken, warnings: warningList);
                }
                catch(Exception e)
                {
                    warningList.Add(e);
                }

                // Each name is looked up with the target token and only an equal MetadataToken
                // ends the search, so methods sharing a name are told apart by token.
                if (method != null && (functionToken == method.MetadataToken))
                {
                    functionName = methodName;
                    return method;
                }
            }
                
            // try to find the method in nested types - need to be recursively because csc.exe is creating lambda's inside of lambda's sometimes (maybe a bug?) 
            foreach (Type nested in t.GetNestedTypes())
            {
                foreach (String methodName in AccessTools.GetMethodNames(nested))
                {
                    MethodBase method = null;
                    try
                    {
                        method = AccessTools.Method(t, methodName, functionToken: functionToken, warnings: warningList);
                    }
                    catch (Exception e)
                    {
                        warningList.Add(e);
                    }


                    if (method != null && (functionToken == method.MetadataToken))
                    {
                        functionName = methodName;
                        return method;
                    }
                }


                try
                {   
                    // it seems that we have a problem to access methods that specify explicit interface implementation 
                    MethodBase method = FindMethodRecursionWithoutName(nested, functionToken , out functionName, warningList);

                    if (method != null)
                        return method;
                }
                catch(Exception e)
                {
                    warningList.Add(e);
                }
                
            }
                
            
            // Reached only when no constructor, method or nested type matched.
            functionName = "";

            return null;
        }
        /// <summary>
        /// Walks the assembly's types and stops at the first whose search by name and token
        /// succeeds. When nothing matches, every collected exception is logged as an error before
        /// RookBadFunctionException is thrown, so the caller gets a method or an exception, never
        /// null.
        /// </summary>
        static MethodBase pdb_getMethodBase(Assembly a, string functionName, long functionToken)
        {

            MethodBase method = null;
            List<Exception> warningList = new List<Exception>();

            foreach (Type t in a.GetTypes())
            {
                try
                {
                    
                    MethodBase found_method = FindMethodRecursionByName(t, functionName, functionToken, warningList);

                    if (found_method != null)
                    {
                         method = found_method;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A throwing type counts as a miss and the search continues with the next
                    // type.
                    method = null;
                    warningList.Add(e);
                }
            }


            if (method == null )
            {
                if (warningList.Count > 0)
                {
                    foreach (Exception e in warningList)
                    {
                        RookLogger.Instance().Error("Failed to find method - " + e.ToString()+ "\n"+ e.StackTrace);
                    }
                }
                throw new RookBadFunctionException("Failed to find method");
            }

            return method;
        }
     
        /// <summary>
        /// Token-only counterpart of pdb_getMethodBase for the portable PDB route, also handing
        /// back the method's name; it keeps the same first-match, log-then-throw behaviour.
        /// </summary>
        static MethodBase ppdb_getMethodBase(Assembly a, long functionToken, out string functionName)
        {
            functionName = "";
            MethodBase method = null;
            List<Exception> warningList = new List<Exception>();

            foreach (Type t in a.GetTypes())
            {
                try
                {
                    MethodBase found_method = FindMethodRecursionWithoutName(t, functionToken, out functionName, warningList);
                    if (found_method != null)
                    {
                        method = found_method;
                        break;
                    }
                }
                catch (Exception e)
                {
                    method = null;
                    warningList.Add(e);
                }
                
            }
                
            if (method == null)
            {
                if (warningList.Count > 0)
                {
                    foreach (Exception e in warningList)
                    {
                        RookLogger.Instance().Error("Failed to find method - " + e.ToString() + "\n" + e.StackTrace);
                    }
                }
                throw new RookBadFunctionException("Failed to find method");
            }

            return method;
        }
    
        /// <summary>
        /// Builds the PDB path beside the assembly file by swapping the extension, e.g. bin/Foo.dll
        /// gives bin/Foo.pdb; an assembly with no file location, as when loaded from bytes, yields
        /// an empty result.
        /// </summary>
        public static string GetPdbPathFromAssembly(Assembly a)
        {
            if (a.Location.Equals(""))
            { 
                return "";
            }
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(a.Location);
            
            return Path.Combine(Path.GetDirectoryName(a.Location), fileNameWithoutExtension) + ".pdb";
        }
        

        /// <summary>
        /// Native route for one resolved line: finds the function symbol covering the address,
        /// returns its name, token and adjusted offset, and fills localVariables with the symbols
        /// in that function's scope, keyed by symbol value. Called only from GetMethodInfo inside
        /// its SymInitializeWrapper block, after the AutoSymbol for the module is created.
        /// </summary>
        static void getLocals(in IntPtr currentProcess, in UInt32 BaseAddr, in int ilOffset, in UInt32 lineno,
                                Dictionary<Int64, String> localVariables, out String functionName, out Int64 functionToken, out int finalIlOffset)
        {
            // The offset is OR-ed into the base rather than added; with a base of 0x400000 and
            // offset 0x1C the address is 0x40001C.
            UInt32 address = BaseAddr | (uint)ilOffset;

            SymbolInfo symbol = new SymbolInfo();
            symbol.Init();
            ulong displacement = 0;

            if (!Win32.SymFromAddr(currentProcess, address, out displacement, ref symbol))
            {
                Utils.ThrowWindowsError();
            }
            

            UInt32 actualFuncOffset = (UInt32)symbol.Address;
            
            // The offset handed back is the input offset minus the symbol's Address truncated to
            // 32 bits.
            finalIlOffset = ilOffset - (int)actualFuncOffset;

            functionName = symbol.Name;
            // The symbol's Value is taken as the method's metadata token, which later drives
            // pdb_getMethodBase.
            functionToken = symbol.Value;

            if (symbol.Tag != SymbolTag.Function)
            {
                // Ignore symbols that are not a function for now, in the future we might want to provide a way to retrieve global/static variables as well
                throw new RookBadFunctionException("Symbol is not a function");
            }
             

            IMAGEHLP_STACK_FRAME imageHlpStackFrame = new IMAGEHLP_STACK_FRAME();
            imageHlpStackFrame.InstructionOffset = address;
            // Setting the context to this instruction address scopes the enumeration below to that
            // function's locals.
            if (!Win32.SymSetContext(currentProcess, ref imageHlpStackFrame, IntPtr.Zero))
                Utils.ThrowWindowsError();
           
            Win32.EnumSymbolCallback callback =
                delegate(ref SymbolInfo sym, UInt32 symbolSize, IntPtr context)
                {
                    // Dictionary.Add throws if two symbols share a Value.
                    localVariables.Add(sym.Value, sym.Name);
                    return true;
                };
            
            using (AutoMemory autoMemory = new AutoMemory(sizeof(UInt32)))
            {     
                // A base of 0 and a null mask enumerate the symbols of the scope set by
                // SymSetContext; the four-byte AutoMemory is passed as the callback's user
                // context.
                if(!Win32.SymEnumSymbols(currentProcess, 0, null, callback, autoMemory.buffer))
                {
                    Utils.ThrowWindowsError();
                }
            }
        }

        /// <summary>
        /// Maps filename and lineno in assembly a to a MethodContext for augId. Failed symbol
        /// lookups throw RookWinapiError or RookBadFunctionException, with the aug id, file, line
        /// and assembly in the message on the portable route. A static constructor throws
        /// RookInvalidPositionException, while parameters that cannot be collected only produce
        /// warnings on aug.
        /// </summary>
        public static MethodContext GetMethodInfo(String filename, UInt32 lineno,
                                                    AssemblyWrapper.AssemblyToPdb a,String augId,
                                                    Aug aug)
        {
            
            Dictionary<Int64, String> localVariables = new Dictionary<Int64, String>();
            string functionName = "";
            Int64 functionToken = 0;
            int ilOffset = 0;

            bool found = false;
            // This check picks the route; the portable route ends inside its block by returning or
            // throwing, so the native code below runs only for other PDBs.
            bool isPortablePdb = Utils.IsPortablePdb(a.GetPdbBuffer());

            if (isPortablePdb)
            { 
                // The reader works over in-memory streams of the PDB and DLL bytes held by the
                // AssemblyToPdb wrapper.
                var symReader = ZalviTro.Services.Instrumentation.HashCheckImpl.CreateReader(new MemoryStream(a.GetPdbBuffer()),new MemoryStream(a.GetDllBuffer()), isPortablePdb);

                Solleto.DiaSymReader.ISymUnmanagedDocument symdoc;
                // Language, vendor and document type are passed as default, so only the file name
                // selects the document.
                int result = symReader.GetDocument(filename, default, default, default, out symdoc);
                if (result != 0)
                {
                    string message = "Failed on id : " + augId + " fileName: [" + filename + "] line [" + lineno.ToString() +
                                     "] assembly: " + a.assembly.FullName + " CodeBase: " + a.assembly.CodeBase;
                    throw new RookWinapiError(result, message);
                }

                Solleto.DiaSymReader.ISymUnmanagedMethod symMethod;
                // Column is passed as 0; only the line selects the method.
                result = symReader.GetMethodFromDocumentPosition(symdoc, (int)lineno, 0, out symMethod);
                if (result != 0)
                {
                    string message = "Failed on id : " + augId + " fileName: [" + filename + "] line [" + lineno.ToString() +
                                     "] assembly: " + a.assembly.FullName + " CodeBase: " + a.assembly.CodeBase;
                    throw new RookWinapiError(result, message);
                }


                RookLogger.Instance().Debug("Method type for augId: " + augId + "  is: " + symMethod.GetType()?.ToString());


                int actualOffset = 0;
                // actualOffset becomes the IL offset for the line within the method and is used
                // for both the locals and the MethodContext.
                result = symMethod.GetOffset(symdoc, (int)lineno, 0, out actualOffset);
                if (result != 0)
                {
                    string message = "Failed on id : " + augId + " fileName: [" + filename + "] line [" + lineno.ToString() +
                                     "] assembly: " + a.assembly.FullName + " CodeBase: " + a.assembly.CodeBase;
                    throw new RookWinapiError(result, message);
                }

                // The concrete portable SymMethod is needed for GetVariables; any other
                // implementation from the reader makes this cast throw InvalidCastException.
                Solleto.DiaSymReader.PortablePdb.SymMethod method = (Solleto.DiaSymReader.PortablePdb.SymMethod)symMethod;
                // Replaces the empty dictionary created above with the variables in scope at
                // actualOffset.
                localVariables = method.GetVariables((uint)actualOffset);
                
                int token = 0; 
                result = symMethod.GetToken(out token);
                if (result != 0)
                {
                    string message = "Failed on id : " + augId + " fileName: [" + filename + "] line [" + lineno.ToString() +
                                     "] assembly: " + a.assembly.FullName + " CodeBase: " + a.assembly.CodeBase;
                    throw new RookWinapiError(result, message);
                }
                functionToken = token;

                // The method is resolved by token alone, and functionName comes from the match
                // rather than from the PDB.
                MethodBase methodBase = ppdb_getMethodBase(a.assembly, functionToken , out functionName);
                if (functionName == ".cctor")
                {
                    // https://github.com/dotnet/coreclr/blob/c996e8f47b1c2aef05d375ecad0e34910e5b56ac/src/ToolBox/SOS/NetRuntimeHelper/NetRuntime.cs#L849
                    // We are not ready yet to debug static constructors
                    throw new RookInvalidPositionException("Solleto currently do not support debugging of static constructors");
                }
                MethodContext returnValue = new MethodContext(methodBase, localVariables, actualOffset, filename, lineno, functionName, augId);
                int index = 0;
                returnValue.functionArguments = new List<MethodContext.ArgumentInformation>();

                // Instance methods get an implicit argument in slot 0 before the declared
                // parameters. An instance M(int a, string b) lists it at 0, a at 1 and b at 2,
                // while a static M lists a at 0 and b at 1.
                if (!returnValue.methodInfo.IsStatic)
                {
                    bool isIAsyncStateMachine = false;
                    bool classDisplay = false;
                    if (returnValue.methodInfo.DeclaringType != null)
                    {
                        // For a declaring type that implements IAsyncStateMachine or whose name
                        // contains c__DisplayClass, the receiver is recorded with that declaring
                        // type under a distinct name instead of as "this" typed object.
                        isIAsyncStateMachine = returnValue.methodInfo.DeclaringType.GetInterfaces()
                            .Any(i => i == typeof(IAsyncStateMachine));
                        classDisplay = returnValue.methodInfo.DeclaringType.Name.Contains("c__DisplayClass");
                    }

                    // A type that is both a state machine and a display class takes the closure
                    // branch, because classDisplay is tested first.
                    if (!isIAsyncStateMachine && !classDisplay)
                    {
                        returnValue.functionArguments.Add(new MethodContext.ArgumentInformation("this", typeof(object), index++));
                    }
                    else if (classDisplay)
                    {
                        returnValue.functionArguments.Add(
                            new MethodContext.ArgumentInformation("solleto_reflected_variables_closure",
                                                                    returnValue.methodInfo.DeclaringType, index++));
                    }
                    else
                    {
                        returnValue.functionArguments.Add(
                            new MethodContext.ArgumentInformation("solleto_reflected_variables",
                                                                    returnValue.methodInfo.DeclaringType, index++));
                    }
                }

                // functionArguments is a List, so parameters added by HandleFunctionParameters
                // show up in returnValue even though the struct is passed by value.
                HandleFunctionParameters(returnValue, aug, index);

                
                return returnValue;
            }

            String pdbFilePath = a.GetPdbPath();
            // BaseDllSize is the length of the file at pdbFilePath.
            uint BaseDllSize = (uint) new FileInfo(pdbFilePath).Length;


            WinAPI.SetSymbolsDebugOptions();




            IntPtr currentProcess = Win32.GetCurrentProcess();
            // The using disposes the wrapper when the block exits, including when the line is not
            // found and an exception is thrown.
            using (new SymInitializeWrapper(currentProcess))
            {
                uint BaseDllAddress = Utils.GetModuleBaseAddress(a.assembly);
                new PdbWrapper.WinAPI.AutoSymbol(currentProcess, pdbFilePath, BaseDllAddress, BaseDllSize);
                // size is the number of line slots fetched; lines above 20000 never match and end
                // in RookBadFunctionException.
                const Int32 size = 20000;
                
                // Each slot takes 8 bytes, and zero-filling makes slots the call leaves untouched
                // read as 0, which the loop treats as no code.
                using (AutoMemory buffer = new AutoMemory(size*8, fromZero: true))
                {
                    if (Win32.SymGetFileLineOffsets64(currentProcess, null, filename, buffer.buffer, size) == 0)
                    {
                        Utils.ThrowWindowsError();
                    }
                    int num = 0;
                    for (int j = 0; j < size; j++)
                    {    
                       ilOffset = Marshal.ReadInt32(buffer.buffer, num);
                        // Only the slot for lineno can match; if it reads 0 the loop runs out and
                        // the line counts as not found.
                        if (ilOffset != 0 && lineno == j + 1)
                        {
                            // ilOffset goes in and also receives getLocals' adjusted offset, so
                            // afterwards it holds the value used for the MethodContext.
                            getLocals(in currentProcess,in BaseDllAddress,in ilOffset,in lineno, localVariables, out functionName, out functionToken, out ilOffset);
                            found = true;
                            break;
                        }

                        num += 8;
                    }
                }
                if (!found)
                {
                    throw new RookBadFunctionException("Failed to find method");
                }
            }

            if(functionName.Equals(".cctor"))
            {
                // https://github.com/dotnet/coreclr/blob/c996e8f47b1c2aef05d375ecad0e34910e5b56ac/src/ToolBox/SOS/NetRuntimeHelper/NetRuntime.cs#L849
                // We are not ready yet to debug static constructors
                throw new RookInvalidPositionException("Solleto currently do not support debugging of static constructors");
            }

            // Unlike the portable route, this lookup uses both the symbol name and the token.
            MethodBase pdbmethodBase = pdb_getMethodBase(a.assembly, functionName, functionToken);
            MethodContext pdbreturnValue = new MethodContext(pdbmethodBase, localVariables, ilOffset, filename, lineno, functionName, augId);
            int pdbindex = 0;
            pdbreturnValue.functionArguments = new List<MethodContext.ArgumentInformation>();

            // Same implicit-argument rules as on the portable route above.
            if (!pdbreturnValue.methodInfo.IsStatic)
            {
                bool isIAsyncStateMachine = false;
                bool classDisplay = false;
                if (pdbreturnValue.methodInfo.DeclaringType != null)
                {
                    isIAsyncStateMachine = pdbreturnValue.methodInfo.DeclaringType.GetInterfaces()
                        .Any(i => i == typeof(IAsyncStateMachine));
                    classDisplay = pdbreturnValue.methodInfo.DeclaringType.Name.Contains("c__DisplayClass");
                }

                if (!isIAsyncStateMachine && !classDisplay)
                {
                    pdbreturnValue.functionArguments.Add
                        (new MethodContext.ArgumentInformation("this", typeof(object), pdbindex++));
                }
                else if (classDisplay)
                {
                    pdbreturnValue.functionArguments.Add
                        (new MethodContext.ArgumentInformation("solleto_reflected_variables_closure"
                                                                , pdbreturnValue.methodInfo.DeclaringType, pdbindex++));
                }
                else
                {
                    pdbreturnValue.functionArguments.Add
                        (new MethodContext.ArgumentInformation("solleto_reflected_variables",
                                                                pdbreturnValue.methodInfo.DeclaringType, pdbindex++));
                }
            }

            HandleFunctionParameters(pdbreturnValue, aug, pdbindex);

            return pdbreturnValue;
        }

        /// <summary>
        /// Appends the declared parameters after any implicit argument, giving parameter k the slot
        /// initialIndex + k. Skipped parameters keep their slot numbers, so gaps appear: an
        /// instance M(int a, ref int b, int c) lists the implicit one at 0, a at 1 and c at 3.
        /// </summary>
        private static void HandleFunctionParameters(MethodContext mc, Aug aug, int initialIndex)
        {
            
            ParameterInfo[] parameters = mc.methodInfo.GetParameters();
            for (int i = initialIndex; i < parameters.Length + initialIndex; i++)
            {
                ParameterInfo t = parameters[i - initialIndex];
                // A null name stops the loop, so this parameter and all after it are left out.
                if (t.Name == null)
                {
                    // local function detected
                    aug.SendWarning(new RookError(new RookLocalFunctionDetected()));
                    break;
                }

                // The equality matches only attributes that are exactly Out; an out parameter with
                // further flags is still skipped by the IsByRef check below, since out parameters
                // have by-reference types.
                if(t.Attributes == ParameterAttributes.Out)
                {
                    // Currently we do not support getting out parameters
                    aug.SendWarning(new RookError(new RookCouldNotCollectOutParameter()));
                    continue;
                }

                if (t.ParameterType.IsByRef)
                {
                    // Currently we do not support getting ref parameters
                    aug.SendWarning(new RookError(new RookCouldNotCollectRefParameter()));
                    continue;
                }
                // i is the slot, not the position in parameters, so with initialIndex 1 the first
                // parameter gets 1.
                mc.functionArguments.Add(new MethodContext.ArgumentInformation(t.Name, t.ParameterType, i));
            }
         }
    }
}
