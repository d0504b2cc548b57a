/*
 * Managed window procedure signature: handle, message id and two parameters in, result out.
 */
using System;

namespace TalteLin.Utilities.Win32
{
	public delegate IntPtr WndProcDelegate(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);
}
