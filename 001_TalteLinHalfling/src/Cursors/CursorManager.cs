using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;

namespace TalteLin.Halfling.Cursors
{
	/// <summary>
	/// Handles the cursor images and makes sure they are drawn correctly.
	/// </summary>
	public class CursorManager : IRenderable
	{
		private Point loc;
		private Cursor cursor;
		private bool show;
		private IRenderer ren;
		private Refresher refresher;

		#region Events

		/// <summary>
		/// Gets raised when the cursor changes.
		/// </summary>
		public event CursorManagerDelegate CursorChanged;

		/// <summary>
		/// Gets raised when the cursor visibility changes.
		/// </summary>
		public event CursorManagerDelegate VisibilityChanged;

		/// <summary>
		/// Gets raised when the cursor location changes.
		/// </summary>
		public event CursorManagerDelegate LocationChanged;

		#endregion

		/// <summary>
		/// Initializes the new object with the cursor shown.
		/// </summary>
		/// <param name="ren">The renderer to draw the cursor with.</param>
		/// <param name="refresher">The refresher to mark the cursor areas in, or null.</param>
		public CursorManager(IRenderer ren, Refresher refresher)
		{
			this.ren = ren;
			this.refresher = refresher;
			this.show = true;
		}

		#region IRenderable

		/// <summary>
		/// Draws the cursor.
		/// </summary>
		public void Draw()
		{
			// Push a new state.
			ren.PushState();

			// Create the view glass and projection.
			ren.State.View = Matrix.Identity;
			// An identity view and an orthogonal projection make the cursor draw in screen pixels,
			// whatever state the game left. Push and Pop restore that state afterwards.
			ren.State.Projection =
				Matrix.ProjectionOrthogonal(ren.Display);

			// Draw the cursor.
			if (cursor != null && show)
			{
				cursor.Draw(loc, ren);
			}

			// Pop the current state.
			ren.PopState();
		}

		#endregion

		/// <summary>
		/// Gets or sets the cursor.
		/// </summary>
		public Cursor Cursor
		{
			get
			{
				return cursor;
			}
			set
			{
				// Setting the same instance again raises no event.
				Cursor old = cursor;
				cursor = value;
				if (cursor != old)
				{
					invokeCursorChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the location.
		/// </summary>
		public Point Location
		{
			get
			{
				return loc;
			}
			set
			{
				// Both the old and the new rectangle are marked for refresh, so the old cursor
				// image is erased and the new one is drawn.
				if (refresher != null && cursor != null)
				{
					refresher.AddArea(cursor.GetDrawRect(loc));
				}
				Point oldloc = loc;
				loc = value;
				if (refresher != null && cursor != null)
				{
					refresher.AddArea(cursor.GetDrawRect(loc));
				}
				if (loc != oldloc)
				{
					invokeLocationChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the cursor is shown.
		/// </summary>
		public bool Show
		{
			get
			{
				return show;
			}
			set
			{
				bool oldShow = show;
				show = value;
				if (show != oldShow)
				{
					invokeVisibilityChanged();
				}
			}
		}

		#region Events

		private void invokeCursorChanged()
		{
			if (CursorChanged != null) { CursorChanged(this); }
		}

		private void invokeLocationChanged()
		{
			if (LocationChanged != null) { LocationChanged(this); }
		}

		private void invokeVisibilityChanged()
		{
			if (VisibilityChanged != null) { VisibilityChanged(this); }
		}

		#endregion
	}
}
