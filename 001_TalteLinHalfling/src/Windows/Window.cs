using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Windows
{
	/// <summary>
	/// Platform-independent window the engine runs in. Each platform derives its own window and
	/// raises these events from its native ones.
	/// </summary>
	public abstract class Window
	{
		/// <summary>Raised when the window is minimized.</summary>
		public event WindowDelegate Minimized;
		/// <summary>Raised when the window comes back from being minimized.</summary>
		public event WindowDelegate Restored;
		/// <summary>Raised after the window has closed.</summary>
		public event WindowDelegate Closed;
		/// <summary>Raised when the window gains the focus.</summary>
		public event WindowDelegate Activated;
		/// <summary>Raised when the window loses the focus.</summary>
		public event WindowDelegate Deactivated;
		/// <summary>Raised when the window has been resized.</summary>
		public event WindowDelegate Resized;
		/// <summary>Raised on every size change while the window is being sized.</summary>
		public event WindowDelegate Sizing;
		/// <summary>Raised when the window is asked to close; a handler returning true keeps it
		/// open.</summary>
		public event WindowRetBoolDelegate Closing;
		/// <summary>Raised when an area of the window needs to be drawn again.</summary>
		public event WindowRectDelegate Painting;

		/// <summary>Processes the pending window messages.</summary>
		public abstract void DoEvents();
		/// <summary>Closes the window.</summary>
		public abstract void Close();
		/// <summary>Shows a message to the user.</summary>
		public abstract void MessageBox(string message);

		/// <summary>The size of the drawable area of the window.</summary>
		public abstract Size Size {get;set;}
		/// <summary>The location of the window on the screen.</summary>
		public abstract Point Location {get;set;}
		/// <summary>The text in the title bar.</summary>
		public abstract string Caption {get;set;}
		/// <summary>Whether the window is maximized.</summary>
		public abstract bool Maximized {get;set;}
		/// <summary>Text describing the window, for debugging.</summary>
		public abstract string DebugText {get;}

		protected void invokeMinimized()
		{
			if (Minimized != null) Minimized(this);
		}
		protected void invokeRestored()
		{
			if (Restored != null) Restored(this);
		}
		protected void invokeResized()
		{
			if (Resized != null) Resized(this);
		}
		/// <summary>
		/// Asks every Closing handler; returns true (cancel) if any of them does.
		/// </summary>
		protected bool invokeClosing()
		{
			bool cancel = false;
			if (Closing != null)
				foreach (WindowRetBoolDelegate d in Closing.GetInvocationList())
					if (d(this)) cancel = true;
			return cancel;
		}
		protected void invokeClosed()
		{
			if (Closed != null) Closed(this);
		}
		protected void invokeActivated()
		{
			if (Activated != null) Activated(this);
		}
		protected void invokeDeactivated()
		{
			if (Deactivated != null) Deactivated(this);
		}
		protected void invokeSizing()
		{
			if (Sizing != null) Sizing(this);
		}
		protected void invokePainting(Rect area)
		{
			if (Painting != null) Painting(this, area);
		}
	}
}
