/*
 * Mirrors two dbghelp enumerations so that raw SYMBOL_INFO fields can be read as named, typed
 * values.
 */
using System;

namespace ZalviTro.PdbWrapper
{
	/// <summary>
	/// dbghelp SYMFLAG_* values of SYMBOL_INFO.Flags.
	/// </summary>
	[Flags]
	enum SymbolFlags : uint
	{
		ValuePresent = 0x1,
		Register = 0x8,
		RegRel = 0x10,
		FrameRel = 0x20,
		Parameter = 0x40,
		Local = 0x80,
		Constant = 0x100,
		Export = 0x200,
		Forwarder = 0x400,
		Function = 0x800,
		Virtual = 0x1000,
		Thunk = 0x2000,
		TlsRel = 0x4000,
		Slot = 0x8000,
		ILRel = 0x10000,
		Metadata = 0x20000,
		ClrToken = 0x40000
	}

	/// <summary>
	/// dbghelp SymTagEnum values of SYMBOL_INFO.Tag.
	/// </summary>
	enum SymbolTag : uint
	{
		/// <summary>
		/// Members take the values 0, 1, 2 and so on in declaration order, so this order must match
		/// dbghelp's numbering. Inserting or moving a member shifts every later value.
		/// </summary>
		Null, Exe, Compiland, CompilandDetails, CompilandEnv, Function, Block, Data, Annotation, Label,
		PublicSymbol, UDT, Enum, FunctionType, PointerType, ArrayType, BaseType, Typedef, BaseClass,
		Friend, FunctionArgType, FuncDebugStart, FuncDebugEnd, UsingNamespace, VTableShape, VTable,
		Custom, Thunk, CustomType, ManagedType, Dimension
	}
}
