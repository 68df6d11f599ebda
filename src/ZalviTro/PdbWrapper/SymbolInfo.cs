using System;
using System.Runtime.InteropServices;


namespace ZalviTro.PdbWrapper
{
	/// <summary>
	/// Managed layout of the dbghelp SYMBOL_INFO record; field order and sizes must match it,
	/// because the struct is passed by ref to native code.
	/// </summary>
	struct SymbolInfo
	{
		private const int MaxSymbolLen = 500;
		//Length not include name
		public int SizeOfStruct;
		public int TypeIndex;        // Type Index of symbol
		private readonly UInt64 Reserved1;
		private readonly UInt64 Reserved2;
		public int Index;
		public int Size;
		public UInt64 ModuleBase;         // Base Address of module containing this symbol
		public SymbolFlags Flags;
		public Int64 Value;             // Value of symbol, ValuePresent should be 1
		public UInt64 Address;           // Address of symbol including base address of module
		public uint Register;         // register holding value or pointer to value
		public uint Scope;            // scope of the symbol
		public SymbolTag Tag;               // pdb classification
		public UInt32 NameLen;        // Actual length of name
		public Int32 MaxNameLen;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxSymbolLen)]
		public String Name;

		public static SymbolInfo Create()
		{
			var symbol = new SymbolInfo();
			symbol.Init();
			return symbol;
		}

		/// <summary>
		/// Must run before any native call; a default-constructed struct has SizeOfStruct 0 and
		/// MaxNameLen 0.
		/// </summary>
		public void Init()
		{
			MaxNameLen = MaxSymbolLen;
			// 88 is the fixed header size without the name buffer, as the comment above
			// SizeOfStruct notes; it is not the marshalled size.
			SizeOfStruct = 88;
		}
	}
}
