/*
 * Adds Win32-specific members to the abstract Window: screen coordinate mapping, the underlying
 * control and handle, windowed or fullscreen mode, window state and paint suppression.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalteLin.Halfling.Windows
{
	using Control = System.Windows.Forms.Control;
	/// <summary>
	/// Base class for windows in win32 platforms
	/// </summary>
	public abstract class Win32BaseWindow : Window
	{
		public abstract Point ClientToScreen(Point p);
		public abstract Control Control {get;}
		public abstract IntPtr Handle {get;}
		public abstract bool Windowed {get;set;}
		public abstract FormWindowState WindowState {get;set;}
		public abstract bool SuppressPaint {get;set;}
	}
}
