/*
 * Holds one native library handle, loads it at most once, and returns exported functions as
 * delegates until Dispose frees the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Mirorel.Enterprise {
	public class DllInstance :IDisposable{
		private IntPtr dll;

		public DllInstance() {
		}

		public DllInstance(string dllPath) : this() {
			this.LoadFrom(dllPath);
		}

		public void LoadFrom(string dllPath) {
			// A second LoadFrom call is ignored while a library is loaded.
			if (this.dll == IntPtr.Zero) {
				this.dll = NativeAPIWrapper.LoadLibrary(dllPath);
				if(this.dll == IntPtr.Zero) {
					NativeAPIWrapper.GetLastError();
				}
			}
		}
		public void Dispose() {
			if (this.dll != IntPtr.Zero) {
				NativeAPIWrapper.FreeLibrary(this.dll);
				this.dll = IntPtr.Zero;
			}
		}

		public Delegate GetFunction(string method, Type mtype) {
			// Returns null when nothing is loaded or the export is not found. mtype must be a
			// delegate type.
			var mptr = this.dll == IntPtr.Zero ? IntPtr.Zero : NativeAPIWrapper.GetProcAddress(this.dll, method);
			return  mptr == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(mptr, mtype);
		}
	}
}
