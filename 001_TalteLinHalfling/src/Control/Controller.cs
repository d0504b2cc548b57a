using System;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Cursors;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Utilities;
using TalteLin.Halfling.Windows;
using TalteLin.Halfling.Time;
using SDrawing = System.Drawing;

namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// Generic controller of a game.
	/// </summary>
	public class Controller : ITickProvider
	{
		#region Fields

		// The state to invoke.
		private CallSet curCallSet;

		// Flags and counters.
		private bool paused = false;
		private int updateInterval;
		private bool exit = false;
		private double curFps;
		private int frame;
		private int updates;

		// The variables used to calculate FPS.
		private int numFrames;
		private int beginTime;
		private int endTime;
		private int lastTime;

		// Game objects common to all games.
		private Window window = null;
		private Display display = null;
		private Squawker squawker = null;
		private IRenderer renderer = null;
		private DepthCounter[] depthCounters = null;

		private Refresher refresher = null;
		private Mouse mouse = null;
		private Keyboard keyboard = null;
		private Timer timer = null;
		private Interpolator terp = null;
		private CursorManager cursorManager = null;
		private Cursor defaultCursor = null;
		private FontRenderer debugFont = null;
		private DebugMode debugMode = DebugMode.None;

		// The stack of states.
		private System.Collections.Stack callSetStack =
			new System.Collections.Stack();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes the new object.
		/// </summary>
		public Controller(Window window, Display display, Squawker squawker,
			IRenderer renderer, DepthCounter[] depthCounters,
			Refresher refresher, Mouse mouse, Keyboard keyboard,
			Timer timer, Interpolator terp, CursorManager cursorManager,
			Cursor defaultCursor, FontRenderer debugFont, DebugMode debugMode,
			int updateInterval)
		{
			// Set the windows events;
			this.window = window;
			if (window != null)
			{
				window.Minimized += onWindowLostFocus;
				window.Restored += onWindowGainedFocus;
				window.Closing += onRequestExit;
				window.Closed += onExit;
				window.Activated += onWindowGainedFocus;
				window.Deactivated += onWindowLostFocus;
				window.Painting += onPaint;
				window.Resized += onWindowResized;
			}

			// Set the display events.
			this.display = display;
			if (display != null)
			{
				display.BeforeReset += onBeforeReset;
				display.AfterReset += onAfterReset;
			}

			// Set everything else.
			this.squawker = squawker;
			this.renderer = renderer;
			this.depthCounters = depthCounters;
			this.refresher = refresher;
			this.mouse = mouse;
			this.keyboard = keyboard;
			this.timer = timer;
			this.terp = terp;
			this.updateInterval = updateInterval;
			if (terp != null)
			{
				terp.FrameInterval = updateInterval;
			}
			this.cursorManager = cursorManager;
			this.defaultCursor = defaultCursor;
			this.debugFont = debugFont;
			this.debugMode = debugMode;
		}

		#endregion

		#region Main loop

		/// <summary>
		/// Runs the generic interface this instance is set to.
		/// </summary>
		public void Run()
		{
			// Initialize the variables.
			numFrames = 0;
			// Run resets every counter, so calling it again after an exit starts the frame count,
			// the update count and the FPS sampling over.
			beginTime = 0;
			endTime = 0;
			lastTime = 0;
			paused = false;
			exit = false;
			frame = 1;
			updates = 0;

			// Interpolate:
			if (terp != null)
			{
				// A first frame runs before the interpolator is reset, so the time that frame
				// takes is not paid back as a burst of catch-up updates in the loop.
				doFrame();
				terp.Reset();
			}

			// The main loop.
			while (!exit && callSetStack.Count > 0)
			{
				// Do the frame.
				doFrame();
			}
		}

		/// <summary>
		/// Runs the given generic interface.
		/// </summary>
		public void Run(CallSet callSet)
		{
			// The pushed call set stays on the stack after Run returns, so a later Run() with no
			// argument resumes it.
			PushCallSet(callSet);
			Run();
		}

		#endregion

		#region State machine

		/// <summary>
		/// Gets and sets the default cursor.
		/// </summary>
		public Cursor DefaultCursor
		{
			get
			{
				return defaultCursor;
			}
			set
			{
				// Set default cursor.
				defaultCursor = value;
			}
		}

		/// <summary>
		/// Gets and sets the debug mode.
		/// </summary>
		public DebugMode DebugMode
		{
			get
			{
				return debugMode;
			}
			set
			{
				debugMode = value;
			}
		}

		/// <summary>
		/// Pushes a new call set onto the stack.
		/// </summary>
		/// <param name="callSet">The call set to be pushed on top.</param>
		public void PushCallSet(CallSet callSet)
		{
			callSetStack.Push(callSet);
		}

		/// <summary>
		/// Pops the current call set.
		/// </summary>
		/// <returns>The popped call set.</returns>
		public CallSet PopCallSet()
		{
			// Throws if the stack is empty. Popping the last call set ends the main loop after the
			// current frame.
			return (CallSet) callSetStack.Pop();
		}

		/// <summary>
		/// Peeks the current call set.
		/// </summary>
		public CallSet PeekCallSet()
		{
			// Throws if the stack is empty. doFrame calls this every frame, so the stack must hold
			// at least one call set before Run starts.
			return (CallSet) callSetStack.Peek();
		}

		#endregion

		#region Frame stats

		/// <summary>
		/// Gets the FPS.
		/// </summary>
		public double Fps
		{
			get
			{
				if (timer == null)
				{
					throw new HalflingException(this,
						"Unable to get the FPS since the controller has no "
						+ "ITimer object.");
				}
				return curFps;
			}
		}
		/// <summary>
		/// The tick count is the drawn frame count, not the logical update count.
		/// </summary>
		int ITickProvider.TickCount { get { return Frame; } }

		/// <summary>
		/// The current frame.
		/// </summary>
		public int Frame
		{
			get
			{
				return frame;
			}
		}

		/// <summary>
		/// The current logical consistent frame.
		/// </summary>
		public int LogicalFrames
		{
			get
			{
				return updates;
			}
		}

		/// <summary>
		/// Gets and sets the update interval.
		/// </summary>
		public int UpdateInterval
		{
			get
			{
				if (terp != null)
				{
					return terp.FrameInterval;
				}
				return updateInterval;
			}
			set
			{
				updateInterval = value;
				if (terp != null)
				{
					terp.FrameInterval = value;
				}
			}
		}

		#endregion

		#region Other public methods

		/// <summary>
		/// Sets the control state.
		/// </summary>
		/// <param name="state">The control state to set to continue in.</param>
		public void SetControlState(IControlState state)
		{
			// Pop the ending game interface.
			if (callSetStack.Count > 0)
			{
				// An empty stack is allowed: the new state is then just pushed, so this can also
				// start a game.
				callSetStack.Pop();
			}

			// Push the next game interface.
			callSetStack.Push(state.GetCallSet());
		}

		/// <summary>
		/// Exits the play loop.
		/// </summary>
		public void Exit()
		{
			exit = true;
			// Clearing the pause lets the wait loop at the end of doFrame finish, even if the
			// window lost focus.
			paused = false;
		}
	
		#endregion

		#region Frame logic and drawing

		// Do a frame.
		private void doFrame()
		{
			// Get the call set.
			curCallSet = PeekCallSet().Clone();

			// Update the call set.
			curCallSet.InvokeBeginFrame(this);

			// Poll for the current time.
			if (timer != null)
			{
				timer.Poll();
			}

			// Begin a new frame.
			if (display != null)
			{
				display.BeginFrame();
			}
			if (squawker != null)
			{
				squawker.BeginFrame();
			}

			// Reset the depth counters.
			if (depthCounters != null)
			{
				foreach (DepthCounter dc in depthCounters)
				{
					dc.Reset();
				}
			}

			// Poll the mouse & keyboard.
			if (mouse != null)
			{
				mouse.Poll();
			}
			if (keyboard != null)
			{
				keyboard.Poll();
			}

			// Update the cursor.
			if (cursorManager != null)
			{
				// This reads mouse.Location with no null check, so a cursor manager needs a mouse
				// to go with it.
				cursorManager.Location = mouse.Location;
				if (defaultCursor != null)
				{
					// The default cursor is set again every frame, so the input and draw calls
					// that follow can override it for this frame only.
					cursorManager.Cursor = defaultCursor;
				}
			}

			// Invoke the input functions.
			curCallSet.InvokeInput(this);

			// Handle Rendering.

			// Draw the stuff to the back buffer.
			curCallSet.InvokeDraw(this);

			// Draw the debug text.
			drawDebugText();

			// Draw the cursor last.
			if (cursorManager != null)
			{
				// The cursor is drawn after the game and the debug text so that it is always on
				// top.
				cursorManager.Draw();
			}

			// Render any pending data.
			if (renderer != null)
			{
				renderer.Flush();
			}

			// Reset the refresher for the next frame.
			if (refresher != null)
			{
				refresher.Reset();
			}

			// Handle logic.

			// Update the logic here.
			if (terp != null)
			{
				// Sync the terp.
				while (terp.Sync())
				{
					// Update the game interface.
					curCallSet.InvokeUpdate(this);
					// Sync returns true once for each whole update interval due, so a slow frame
					// runs several updates in a row to catch up.
					updates++;
				}
			}
			else if (timer != null)
			{
				// Regular old updates.
				int workingTime = timer.Time;
				// Fixed-step catch-up with lastTime as the accumulator. For example, with an
				// interval of 20, lastTime at 100 and the time at 165, updates run at 120, 140 and
				// 160, and the remaining 5 ms carry over to the next frame.
				while (workingTime >= lastTime + updateInterval)
				{
					lastTime += updateInterval;
					curCallSet.InvokeUpdate(this);
					updates++;
				}
			}
			else
			{
				// Update once.
				curCallSet.InvokeUpdate(this);
				updates++;
			}

			// End the frame.
			if (squawker != null)
			{
				squawker.EndFrame();
			}
			if (display != null)
			{
				display.EndFrame();
			}
			curCallSet.InvokeEndFrame(this);

			// Do window events.
			while (true)
			{
				// Do the window events.
				if (window != null)
				{
					window.DoEvents();
				}

				// Pause are required.
				if (!paused || exit || callSetStack.Count <= 0)
				{
					break;
				}
				// While paused, window events are pumped every 100 ms so that a focus or close
				// event can end the pause. No update or draw happens during this wait.
				System.Threading.Thread.Sleep(100);
			}

			// Update the frame.
			numFrames++;
			frame++;

			// If there is a timer, update the FPS numbers.
			if (timer != null)
			{
				// Calculate the FPS.
				int currentTime = timer.Time;
				// The timer went back, which happens after a timer reset. The FPS window and
				// lastTime start again from zero, and the FPS update for this frame is skipped.
				if (beginTime > currentTime)
				{
					beginTime = 0;
					endTime = 0;
					curFps = 0;
					numFrames = 0;
					lastTime = 0;
					return;
				}
				if (currentTime >= beginTime + 1000)
				{
					endTime = currentTime;
					// Frames per second over a window of at least one second. For example, 75
					// frames in 1250 ms gives 60.
					curFps = numFrames * 1000.0 / (endTime - beginTime);
					beginTime = currentTime;
					numFrames = 0;
				}
			}
		}

		// Draws debug text and updates the refresher accordingly.
		private void drawDebugText()
		{
			// Any debug mode other than None needs a debug font. This is checked every frame.
			if (debugMode != DebugMode.None && debugFont == null)
			{
				throw new HalflingException(this, "There is no debugFont but "
					+"debugMode is not set to None.");
			}
			if (debugMode == DebugMode.FpsInCorner)
			{
				// Display the FPS.
				RectF dr = debugFont.DrawString("FPS: " + curFps.ToString("N")
					+ " (" + (1000.0 / curFps).ToString("N") + " ms)",
					new SDrawing.Point(0, 0), 1, 1, 0,
					SDrawing.Color.White,
					SDrawing.Color.FromArgb(96, 0, 0, 0), false, false, true);
				if (refresher != null)
				{
					refresher.AddArea(dr);
				}
			}
			else if (debugMode == DebugMode.FpsFollowsCursor)
			{
				// Update the rect for the mouse.
				if (mouse == null)
				{
					throw new HalflingException(this, "There is no mouse but"
						+ " debugMode is set to FPSFollowsCursor.");
				}
				SDrawing.Point loc = mouse.Location;
				if (cursorManager != null && cursorManager.Cursor != null)
				{
					// The FPS text goes past the cursor picture so that the cursor does not cover
					// it.
					loc.X += (int) cursorManager.Cursor.Picture.Size.Width;
					loc.Y += (int) cursorManager.Cursor.Picture.Size.Height;
				}
				else
				{
					// Make sure it fits in the mouse pointer.
					loc.X += 32;
					loc.Y += 32;
				}

				// Draw the FPS string.
				RectF dr = debugFont.DrawString(curFps.ToString("N"), loc, 1, 1,
					0, SDrawing.Color.White,
					SDrawing.Color.FromArgb(96, 0, 0, 0), false, false, true);
				if (refresher != null)
				{
					refresher.AddArea(dr);
				}
			}
			else if (debugMode == DebugMode.Full)
			{
				// Display all the debug text.
				string s = "";
				s += "Controller\n";
				if (timer != null)
				{
					s += "  fps: " + curFps.ToString("N") + " ("
						+ (1000.0 / curFps).ToString("N")+" ms)\n";
				}
				s += "  frames: " + frame + "\n";
				s += "  logical frames: " + updates + "\n";
				if (window != null) { s += window.DebugText; }
				if (display != null) { s += display.DebugText; }
				if (squawker != null) { s += squawker.DebugText; }
				if (mouse != null) { s += mouse.DebugText; }
				if (keyboard != null) { s += keyboard.DebugText; }
				if (timer != null) { s += timer.DebugText; }
				RectF dr = debugFont.DrawString(s, new SDrawing.Point(0, 0),
					1, 1, 0, SDrawing.Color.White,
					SDrawing.Color.FromArgb(96, 0, 0, 0), false, false, true);
				if (refresher != null)
				{
					refresher.AddArea(dr);
				}
			}
		}

		#endregion

		#region Event Handlers

		// The main window has sent a request to close. Exit gracefully here.
		private bool onRequestExit(Window win)
		{
			// Returns true to cancel the close: that is, when the game is still running and the
			// current call set refuses the exit.
			return !exit && callSetStack.Count > 0
				&& !curCallSet.InvokeExitRequested(this);
		}

		// The main window is about to exit.
		private void onExit(Window win)
		{
			Exit();
		}

		private void onWindowLostFocus(Window win)
		{
			paused = true;
		}

		private void onWindowGainedFocus(Window win)
		{
			paused = false;
			// Resetting the interpolator stops the time spent paused from turning into a burst of
			// catch-up updates.
			if (terp != null) { terp.Reset(); }
		}

		private void onBeforeReset(Display dis)
		{
			curCallSet.InvokeBeforeReset(this);
		}

		private void onAfterReset(Display dis)
		{
			curCallSet.InvokeAfterReset(this);
			if (terp != null) { terp.Reset(); }
		}

		private void onWindowResized(Window win)
		{
			if (display == null)
			{
				// Without a display, a resize is passed on as a reset so that the call set can
				// rebuild what depends on the size.
				curCallSet.InvokeBeforeReset(this);
				curCallSet.InvokeAfterReset(this);
			}
		}

		/// <summary>
		/// This redraws the damaged area outside the frame loop. It runs no input or update.
		/// </summary>
		private void onPaint(Window win, Rect r)
		{
			// Nothing is drawn before the frame loop has set a call set.
			if (curCallSet == null) { return; }

			// Begin a new frame.
			if (display != null) { display.BeginFrame(); }

			// Add the given area to the refresher.
			if (refresher != null) { refresher.AddArea(r); }

			// Invoke the draw.
			curCallSet.InvokeDraw(this);

			// Draw the debug text.
			drawDebugText();

			// Render any pending data.
			if (renderer != null) { renderer.Flush(); }

			// Reset the refresher for the next frame.
			if (refresher != null) { refresher.Reset(); }

			// End the frame.
			if (display != null) { display.EndFrame(); }
		}

		#endregion
	}
}
