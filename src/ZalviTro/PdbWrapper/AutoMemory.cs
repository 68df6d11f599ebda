using System;
using System.Runtime.InteropServices;

namespace ZalviTro.PdbWrapper
{
	/// <summary>
	/// Unmanaged buffer for the dbghelp calls, freed on Dispose; zero-filled when fromZero is set.
	/// </summary>
	class AutoMemory : IDisposable
	{
		public IntPtr buffer;

		public AutoMemory(int size, bool fromZero = false)
		{
			buffer = Marshal.AllocHGlobal(size);
			if (fromZero)
			{
				Marshal.Copy(new byte[size], 0, buffer, size);
			}
		}

		public void Dispose()
		{
			if (buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(buffer);
				buffer = IntPtr.Zero;
			}
		}
	}
}
