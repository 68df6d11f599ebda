/*
 * Declares the kernel32 and dbghelp functions, enums and structures used to read symbol and type
 * data from PDB files, plus two IDisposable wrappers that pair dbghelp setup with teardown. A
 * caller first creates a SymInitializeWrapper for a process handle, then an AutoSymbol to load a
 * module's symbols, queries through Win32, and disposes them in reverse order. Both wrappers throw
 * through Utils.ThrowWindowsError when the native call reports failure. SetSymbolsDebugOptions
 * changes the dbghelp options for the whole process.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using ZalviTro.Services.Instrumentation;

namespace ZalviTro.PdbWrapper
{
	class WinAPI
	{
		#region ProcessAccessMask enum

		internal enum ProcessAccessMask : uint
		{
			/// <summary>
			/// PROCESS_QUERY_INFORMATION access right for OpenProcess.
			/// </summary>
			Query = 0x0400
		}


		#endregion

		#region WIN API imports

		/// <summary>
		/// Skips the runtime's security stack walk on each call into these imports.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		internal static class Win32
		{
			[DllImport("kernel32", SetLastError = true)]
			public static extern Boolean CloseHandle(IntPtr handle);

			[DllImport("kernel32", SetLastError = true)]
			public static extern IntPtr OpenProcess(ProcessAccessMask access, Boolean inheritHandle, Int32 pid);

			/// <summary>
			/// Callback shape for SymEnumSymbols, SymEnumTypes and SymEnumTypesByName; SymbolInfo
			/// is passed by reference, so its layout must match the native SYMBOL_INFO, and
			/// returning false stops the enumeration.
			/// </summary>
			public delegate bool EnumSymbolCallback(ref SymbolInfo symbol, UInt32 symbolSize, IntPtr context);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern SymbolOptions SymSetOptions(SymbolOptions options);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern SymbolOptions SymGetOptions();

			/// <summary>
			/// Bound to the wide entry point so searchPath is passed as UTF-16; a null path uses
			/// the default search path, and invadeProcess false means no modules are loaded
			/// automatically.
			/// </summary>
			[DllImport("dbghelp", EntryPoint = "SymInitializeW", SetLastError = true, ExactSpelling = true, CharSet = CharSet.Unicode)]
			public static extern Boolean SymInitialize(IntPtr hProcess, String searchPath, [MarshalAs(UnmanagedType.Bool)] Boolean invadeProcess);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymCleanup(IntPtr hProcess);

			/// <summary>
			/// Returns the base address the module was loaded at, or 0 on failure. String
			/// parameters here, and on the other imports that set no CharSet, are marshalled as
			/// ANSI.
			/// </summary>
			[DllImport("dbghelp", SetLastError = true)]
			public static extern UInt64 SymLoadModule64(IntPtr hProcess, IntPtr hFile, string imageName, string moduleName, UInt64 baseOfDll, UInt32 dllSize);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern UInt64 SymUnloadModule64(IntPtr hProcess, UInt64 baseOfDll);

			/// <summary>
			/// The SymbolInfo passed in should come from SymbolInfo.Create so that SizeOfStruct and
			/// MaxNameLen are set before the call; displacement receives the offset of address from
			/// the start of the symbol.
			/// </summary>
			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymFromAddr(IntPtr hProcess, UInt64 address, out UInt64 displacement, ref SymbolInfo symbol);


			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymSetContext(
				IntPtr hProcess,
				ref IMAGEHLP_STACK_FRAME stackFrame,
				IntPtr option);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymEnumerateModules64(
					   IntPtr hProcess,
					   SymEnumerateModuleProc proc,
					   IntPtr context);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymRefreshModuleList(IntPtr hProcess);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymFromName(IntPtr hProcess, string name, ref SymbolInfo symbol);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymEnumSymbols(IntPtr hProcess, UInt64 baseOfDll, string mask, EnumSymbolCallback callback, IntPtr context);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymEnumTypes(IntPtr hProcess, UInt64 baseOfDll, EnumSymbolCallback callback, IntPtr context);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymEnumSourceFiles(IntPtr hProcess, UInt64 baseOfDll, int mask, EnumSourceFilesCallback callback, IntPtr context);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern bool SymEnumTypesByName(IntPtr hProcess, UInt64 baseOfDll, string mask, EnumSymbolCallback callback, IntPtr context);

			/// <summary>
			/// These overloads differ only in the out type, and the caller must pick the one that
			/// matches the requested SymbolTypeInfo: SymbolTag for Tag, a char pointer for Name,
			/// UInt64 for Length.
			/// </summary>
			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymGetTypeInfo(IntPtr hProcess, UInt64 baseOfDll, Int32 typeId, SymbolTypeInfo typeinfo, out Int32 value);
			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymGetTypeInfo(IntPtr hProcess, UInt64 baseOfDll, Int32 typeId, SymbolTypeInfo typeinfo, out SymbolTag tag);
			/// <summary>
			/// Name comes back as a pointer to a native UTF-16 string, so this overload needs
			/// unsafe code to read it.
			/// </summary>
			[DllImport("dbghelp", SetLastError = true)]
			public static extern unsafe Boolean SymGetTypeInfo(IntPtr hProcess, UInt64 baseOfDll, Int32 typeId, SymbolTypeInfo typeinfo, out char* value);
			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymGetTypeInfo(IntPtr hProcess, UInt64 baseOfDll, Int32 typeId, SymbolTypeInfo typeinfo, out UInt64 value);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymFromIndex(IntPtr hProcess, UInt64 dllBase, int index, ref SymbolInfo symbol);

			[DllImport("dbghelp", SetLastError = true)]
			public static extern Boolean SymGetTypeFromName(IntPtr hProcess, UInt64 dllBase, string name, ref SymbolInfo symbol);

			/// <summary>
			/// Fills buffer with up to bufferLines 64-bit offsets and returns how many were
			/// written.
			/// </summary>
			[DllImport("dbghelp", SetLastError = true)]
			public static extern int SymGetFileLineOffsets64(IntPtr hProcess, string moduleName, string fileName,
				IntPtr buffer, int bufferLines);


			[DllImport("kernel32.dll", SetLastError = true)]
			public static extern IntPtr GetCurrentProcess();
			[DllImport("kernel32.dll")]
			public static extern UInt32 GetLastError();


		}
		#endregion

		/// <summary>
		/// Keeps every option already set and adds Debug and LoadLines.
		/// </summary>
		public static void SetSymbolsDebugOptions()
		{
			Win32.SymSetOptions(WinAPI.Win32.SymGetOptions()
								| SymbolOptions.Debug
								| SymbolOptions.LoadLines);
		}

		/// <summary>
		/// Bit flags with the numeric values of dbghelp's SYMOPT constants, combined with OR.
		/// </summary>
		internal enum SymbolOptions : uint
		{
			None = 0x00000000,
			AllowAbsoluteSymbols = 0x00000800,
			AllowZeroAddress = 0x01000000,
			AutoPublics = 0x00010000,
			CaseInsensitive = 0x00000001,
			Debug = 0x80000000,
			DeferredLoads = 0x00000004,
			DisableSymSrvAutoDetect = 0x02000000,
			ExactSymbols = 0x00000400,
			FailCriticalErrors = 0x00000200,
			FavorCompressed = 0x00800000,
			FlatDirectory = 0x00400000,
			IgnoreCodeViewRecord = 0x00000080,
			IgnoreImageDir = 0x00200000,
			IgnoreNTSymbolPath = 0x00001000,
			Include32BitModules = 0x00002000,
			LoadAnything = 0x00000040,
			LoadLines = 0x00000010,
			NoCPP = 0x00000008,
			NoImageSearch = 0x00020000,
			NoPrompts = 0x00080000,
			NoPublics = 0x00008000,
			NoUnqualifiedLoads = 0x00000100,
			Overwrite = 0x00100000,
			PublicsOnly = 0x00004000,
			Secure = 0x00040000,
			UndecorateNames = 0x00000002,
		}

		public delegate bool EnumSourceFilesCallback(
			ref SOURCEFILE sourceFile,
			IntPtr context);

		public delegate bool SymEnumerateModuleProc(
					  string module,
					  UInt64 dllBase,
					  IntPtr context);

		/// <summary>
		/// Values are implicit and sequential from Tag = 0, so Name is 1 and Length is 2. Inserting
		/// or reordering members changes the numbers sent to SymGetTypeInfo.
		/// </summary>
		internal enum SymbolTypeInfo : int
		{
			Tag = 0,
			Name,
			Length,
			Type,
			TypeId,
			BaseType,
			ArrayIndexTypeId,
			FindChildren,
			DataKind,
			AddressOffset,
			Offset,
			Value,
			Count,
			ChildrenCount,
			BitPosition,
			VirtualBaseClass,
			VIRTUALTABLESHAPEID,
			VIRTUALBASEPOINTEROFFSET,
			ClassParentId,
			Nested,
			SymIndex,
			LexicalParent,
			Address,
			ThisAdjust,
			UdtKind,
			IsEquivalentTo,
			CallingConvention,
			IsCloseEquivalentTo,
			GTIEX_REQS_VALID,
			VirtualBaseOffset,
			VirtualBaseDispIndex,
			IsReference,
			IndirectVirtualBaseClass
		}

		#region structs

		/// <summary>
		/// Field order and sizes mirror the native frame structure passed to SymSetContext; the
		/// bool field is marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		public struct IMAGEHLP_STACK_FRAME
		{
			public UInt64 InstructionOffset;
			public UInt64 ReturnOffset;
			public UInt64 FrameOffset;
			public UInt64 StackOffset;
			public UInt64 BackingStoreOffset;
			public UInt64 FuncTableEntry;
			public UInt64 Params1;
			public UInt64 Params2;
			public UInt64 Params3;
			public UInt64 Params4;
			private readonly UInt64 Reserved1;
			private readonly UInt64 Reserved2;
			private readonly UInt64 Reserved3;
			private readonly UInt64 Reserved4;
			private readonly UInt64 Reserved5;
			public bool Virtual;
			public int Reserved6;
		}

		#region AutoSymbol class

		/// <summary>
		/// Holds a module's symbols for the object's lifetime: the constructor throws when
		/// SymLoadModule64 returns 0, and Dispose unloads only a module that was loaded. No file
		/// handle or module name is passed, so dbghelp works from the image name, base address and
		/// size.
		/// </summary>
		internal class AutoSymbol : IDisposable
		{
			IntPtr currentProcess;
			public UInt64 ModBase;

			public AutoSymbol(IntPtr currentProcess, string pdbFileName, UInt32 BaseAddr, UInt32 FileSize)
			{
				this.currentProcess = currentProcess;
				ModBase = Win32.SymLoadModule64(currentProcess, IntPtr.Zero, pdbFileName, null, BaseAddr, FileSize);
				if (ModBase == 0)
				{
					Services.Instrumentation.Utils.ThrowWindowsError();
				}
			}

			public void Dispose()
			{
				if (ModBase != 0)
				{
					Win32.SymUnloadModule64(currentProcess, ModBase);
				}
			}
		}
		#endregion

		#region SymInitializeWrapper class

		/// <summary>
		/// Create before any AutoSymbol and dispose after them, since SymCleanup releases the whole
		/// symbol session for the process; Dispose calls it unconditionally.
		/// </summary>
		internal class SymInitializeWrapper : IDisposable
		{
			IntPtr process;

			public SymInitializeWrapper(IntPtr process)
			{
				this.process = process;
				if (!Win32.SymInitialize(process, null, false))
				{
					Services.Instrumentation.Utils.ThrowWindowsError();
				}
			}

			public void Dispose()
			{
				Win32.SymCleanup(process);
			}
		}
		#endregion

		/// <summary>
		/// FileName is a native pointer, not a managed string, so an EnumSourceFilesCallback has to
		/// marshal it itself.
		/// </summary>
		public struct SOURCEFILE
		{
			public UInt64 ModuleBase;
			public IntPtr FileName;
		}

		#endregion
	}
}
