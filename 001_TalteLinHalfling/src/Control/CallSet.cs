using System;
using TalteLin.Utilities;

namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// Holds a set of callbacks to be used in control.
	/// </summary>
	public class CallSet : ICloneable, ICopyable
	{
		/// <summary>
		/// Called before the graphics system is reset.
		/// </summary>
		public ControllerDelegate BeforeReset;
		/// <summary>
		/// Called after the graphics system is reset.
		/// </summary>
		public ControllerDelegate AfterReset;
		/// <summary>
		/// Called at the begining of a frame, before any buffering.
		/// </summary>
		public ControllerDelegate BeginFrame;
		/// <summary>
		/// Called after the begin frame event, but before draw and update.
		/// </summary>
		public ControllerDelegate Input;
		/// <summary>
		/// Called after the input event, but before update.
		/// </summary>
		public ControllerDelegate Draw;
		/// <summary>
		/// Called after the draw event, but before end frame.
		/// </summary>
		public ControllerDelegate Update;
		/// <summary>
		/// Called after the update event, when a frame is finished.
		/// </summary>
		public ControllerDelegate EndFrame;
		/// <summary>
		/// If the exit requested function indicates that the application
		/// really should exit, then this function is called that will
		/// call Close on the graphics system which will indicate that
		/// application has terminated.
		/// </summary>
		public ControllerRetBoolDelegate ExitRequested;

		
		public void InvokeBeforeReset( Controller con )
		{
			if (BeforeReset != null)
				BeforeReset( con );
		}
		
		public void InvokeAfterReset( Controller con )
		{
			if (AfterReset != null)
				AfterReset( con );
		}
		
		public void InvokeBeginFrame( Controller con )
		{
			if (BeginFrame != null)
				BeginFrame( con );
		}
		
		public void InvokeInput( Controller con )
		{
			if (Input != null)
				Input( con );
		}

		public void InvokeDraw( Controller con )
		{
			if (Draw != null)
				Draw( con );
		}

		public void InvokeUpdate( Controller con )
		{
			if (Update != null)
				Update( con );
		}

		public void InvokeEndFrame( Controller con )
		{
			if (EndFrame != null)
				EndFrame( con );
		}

		/// <summary>
		/// With no handler attached, an exit request is always granted.
		/// </summary>
		public bool InvokeExitRequested( Controller con )
		{
			if (ExitRequested == null)
				return true;
			else
				return ExitRequested( con );
		}



		/// <summary>
		/// Clones this CallSet.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Clones this CallSet.
		/// </summary>
		public CallSet Clone()
		{
			CallSet c = new CallSet();
			TalteLin.Utilities.Copier.CopyObject(this, c, null, null, null);
			return c;
		}
	}
}
