/*
 * Exposes ole32's OleInitialize; pass IntPtr.Zero and check the returned HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.WinAPI {
  public class Ole {
    [DllImport("ole32.dll")]
    public static extern Int32 OleInitialize(IntPtr pvReserved);
  }
}
