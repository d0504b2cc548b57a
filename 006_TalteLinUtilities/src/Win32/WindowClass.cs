/*
 * Sequential struct in the Win32 window class layout, passed to native code when a class is
 * registered. Menu and class names are marshaled as platform-width strings.
 */
using System;
using System.Runtime.InteropServices;

namespace TalteLin.Utilities.Win32
{
	[StructLayout(LayoutKind.Sequential)]
	public struct WindowClass
	{
		public int	   Styles;
		/// <summary>
		/// Marshaled as a native function pointer, so the delegate must stay referenced for as long
		/// as native code may call it.
		/// </summary>
		[MarshalAs(UnmanagedType.FunctionPtr)] public WndProcDelegate WindowsProc;
		private int	   ExtraClassData;
		private int	   ExtraWindowData;
		public IntPtr  InstanceHandle;
		public IntPtr  IconHandle;
		public IntPtr  CursorHandle;
		public IntPtr  backgroundBrush;
		[MarshalAs(UnmanagedType.LPTStr)] public string MenuName;
		[MarshalAs(UnmanagedType.LPTStr)] public string ClassName;
	}
}
