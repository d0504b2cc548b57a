using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Game
{
	/// <summary>
	/// This class provides funcitonality for a standard Halfling view.
	/// </summary>
	public class View2D
	{
		public View2D(IViewSettingsProvider vsp)
		{
			this.vsp = vsp;
			Reset();
		}
		
		/// <summary>
		/// Resets the view to its initial state.
		/// </summary>
		public virtual void Reset()
		{
			viewOffset.X = 0;
			viewOffset.Y = 0;
			zoom = 1;
		}
		
		/// <summary>
		/// Sets the transform information.
		/// </summary>
		public void SetTransform()
		{
			Matrix transform = Matrix.Identity;
			// AppendTransform premultiplies, so the translation applies first and the zoom scales
			// the translated point: screen = (map + viewOffset) * zoom.
			transform.AppendTransform(Matrix.Translation((Vector3D)viewOffset));
			transform.AppendTransform(Matrix.Scaling(zoom, zoom, 1));
			vsp.Renderer.State.View = transform;
			
			// These untransformed values are cached here and used by Input on the next frame, so
			// SetTransform must run before Input for the mouse wheel zoom to anchor on the current
			// cursor position.
			untCursorLoc = (Vector2D)vsp.Renderer.UntransformVector((Vector3D)(Vector2D)(PointF)vsp.Mouse.Location, Matrix.Identity);
			Vector2D untMinCorner = (Vector2D)vsp.Renderer.UntransformVector((Vector3D)new Vector2D(0, 0), Matrix.Identity);
			// The map-space corners of the screen are taken from (0,0) and the screen size, so
			// untScreenRect covers exactly the visible map area at the current offset and zoom.
			Vector2D untMaxCorner = (Vector2D)vsp.Renderer.UntransformVector((Vector3D)(new Vector2D(0, 0) + (Vector2D)(SizeF)vsp.Renderer.Display.ScreenSize), Matrix.Identity);
			untScreenRect.Left = untMinCorner.X;
			untScreenRect.Right = untMaxCorner.X;
			untScreenRect.Top = untMinCorner.Y;
			untScreenRect.Bottom = untMaxCorner.Y;
		}
		
		/// <summary>
		/// Handles input for this view.
		/// </summary>
		public virtual void Input()
		{
			// Pan speed is divided by zoom so that a key pans the same number of screen pixels
			// however far in or out the view is; at zoom 2, the map moves half as many units.
			float deltaTime = vsp.Interpolator.GetDeltaTime(33);
			if(vsp.Keyboard.KeyDown(panLeftKey)) viewOffset.X += vsp.ScrollSpeed.X * deltaTime / zoom;
			if(vsp.Keyboard.KeyDown(panRightKey)) viewOffset.X -= vsp.ScrollSpeed.X * deltaTime / zoom;
			if(vsp.Keyboard.KeyDown(panUpKey)) viewOffset.Y += vsp.ScrollSpeed.Y * deltaTime / zoom;
			if(vsp.Keyboard.KeyDown(panDownKey)) viewOffset.Y -= vsp.ScrollSpeed.Y * deltaTime / zoom;
			if(vsp.Keyboard.KeyDown(zoomOutKey))
			{
				// The map point at the screen centre is captured before zoom changes and
				// re-centred afterwards, so keyboard zoom stays centred on the screen.
				Vector2D mapCenter = (Vector2D)untScreenRect.Center;
				zoom -= vsp.ZoomSpeed * deltaTime;
				CenterOnPoint(mapCenter);
			}
			if(vsp.Keyboard.KeyDown(zoomInKey))
			{
				Vector2D mapCenter = (Vector2D)untScreenRect.Center;
				zoom += vsp.ZoomSpeed * deltaTime;
				CenterOnPoint(mapCenter);
			}
			if(useMousePan)
			{
				// Edge panning is applied only in exclusive fullscreen, where the cursor is pinned
				// to the display edge; the right and bottom tests use size - 1 because that is the
				// last pixel.
				if(!vsp.Renderer.Display.Screen.Windowed)
				{
					if(vsp.Mouse.Location.X <= 0) viewOffset.X += vsp.ScrollSpeed.X * deltaTime / zoom;
					if(vsp.Mouse.Location.X >= vsp.Renderer.Display.ScreenSize.Width - 1) viewOffset.X -= vsp.ScrollSpeed.X * deltaTime / zoom;
					if(vsp.Mouse.Location.Y <= 0) viewOffset.Y += vsp.ScrollSpeed.Y * deltaTime / zoom;
					if(vsp.Mouse.Location.Y >= vsp.Renderer.Display.ScreenSize.Height - 1) viewOffset.Y -= vsp.ScrollSpeed.Y * deltaTime / zoom;
				}
			}
			if(useMouseWheelZoom)
			{
				// The wheel is ignored while the cursor is outside the display, so scrolling
				// elsewhere does not zoom the view.
				if(new Rect(new Point(0, 0), vsp.Renderer.Display.ScreenSize).Contains(vsp.Mouse.Location))
				{
					if(vsp.Mouse.RelativeWheelPos < 0)
					{
						zoom -= 3 * vsp.ZoomSpeed;
						// This keeps the map point under the cursor fixed on screen, using the map
						// position cached by SetTransform before this zoom change.
						CenterOnPoint(untCursorLoc, (Vector2D)(PointF)vsp.Mouse.Location);
					}
					if(vsp.Mouse.RelativeWheelPos > 0)
					{
						zoom += 3 * vsp.ZoomSpeed;
						CenterOnPoint(untCursorLoc, (Vector2D)(PointF)vsp.Mouse.Location);
					}
				}
			}
			if(vsp.Keyboard.KeyPressed(Key.F1))
			{
				Reset();
			}
			// Bounding runs last so that every zoom change above ends within MinZoom and MaxZoom.
			boundView();
		}
		
		/// <summary>
		/// Centers this <see cref="View2D"/> on the specified point.
		/// </summary>
		/// <param name="pointOnMap">
		/// The point <paramref>untransformed</paramref> center of this <see cref="View2D"/>.
		/// </param>
		public void CenterOnPoint(Vector2D pointOnMap)
		{
			CenterOnPoint(pointOnMap, (Vector2D)(SizeF)vsp.Renderer.Display.ScreenSize / 2f);
		}
		
		/// <summary>
		/// Centers this <see cref="View2D"/> on the specified point.
		/// </summary>
		/// <param name="pointOnMap">
		/// The point on the map that will be centered.
		/// </param>
		/// <param name="pointOnScreen">
		/// The point on the screen to center the map on.
		/// </param>
		public void CenterOnPoint(Vector2D pointOnMap, Vector2D pointOnScreen)
		{
			// The first bound clamps zoom before it is used as a divisor; the second keeps zoom
			// clamped after the offset is recomputed.
			boundView();
			// Solves screen = (map + offset) * zoom for offset. The screen point is rounded to
			// whole pixels first; for example, a map x of 100 at screen 400.4 with zoom 2 gives
			// -100 + 400/2 = 100.
			viewOffset.X = -pointOnMap.X + (int)(pointOnScreen.X + 0.5f) / zoom;
			viewOffset.Y = -pointOnMap.Y + (int)(pointOnScreen.Y + 0.5f) / zoom;
			boundView();
		}
		
		#region Properties
		
		/// <summary>
		/// Gets or sets the amount this <see cref="View2D"/> is translated to the bottom right of the screen.
		/// </summary>
		public Vector2D ViewOffset
		{
			get
			{
				return viewOffset;
			}
			set
			{
				viewOffset = value;
				// Bounding here affects only zoom; offsets are not clamped.
				boundView();
			}
		}
		
		/// <summary>
		/// Gets or sets the zoom of the game view.
		/// </summary>
		public float Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
				zoom = value;
				boundView();
			}
		}
		
		/// <summary>
		/// Gets or sets the minimum amount that this <see cref="View2D"/> can be zoomed out.
		/// </summary>
		public float MinZoom
		{
			get
			{
				return minZoom;
			}
			set
			{
				// No bound is applied at this point; the clamp takes effect on the next boundView
				// call.
				minZoom = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the maximum amount that this <see cref="View2D"/> can be zoomed out.
		/// </summary>
		public float MaxZoom
		{
			get
			{
				return maxZoom;
			}
			set
			{
				maxZoom = value;
			}
		}
		
		/// <summary>
		/// Gets the untransformed version of the mouse cursor's location.
		/// </summary>
		public Vector2D UntransformedCursorLoc
		{
			get
			{
				return untCursorLoc;
			}
		}
		
		/// <summary>
		/// Gets the smallest <see cref="Rect"/> which is <paramref>untransformed</paramref> visible.
		/// </summary>
		public RectF UntransformedScreenRect
		{
			get
			{
				return untScreenRect;
			}
		}
		
		/// <summary>
		/// Gets or sets the key used to pan left.
		/// </summary>
		public Key PanLeftKey
		{
			get
			{
				return panLeftKey;
			}
			set
			{
				panLeftKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the key used to pan right.
		/// </summary>
		public Key PanRightKey
		{
			get
			{
				return panRightKey;
			}
			set
			{
				panRightKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the key used to pan up.
		/// </summary>
		public Key PanUpKey
		{
			get
			{
				return panUpKey;
			}
			set
			{
				panUpKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the key used to pan down.
		/// </summary>
		public Key PanDownKey
		{
			get
			{
				return panDownKey;
			}
			set
			{
				panDownKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the key used to zoom in.
		/// </summary>
		public Key ZoomInKey
		{
			get
			{
				return zoomInKey;
			}
			set
			{
				zoomInKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the key used to zoom out.
		/// </summary>
		public Key ZoomOutKey
		{
			get
			{
				return zoomOutKey;
			}
			set
			{
				zoomOutKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the view pans when the mouse is at the edge of the display
		/// when the display is in exclusive fullscreen mode.
		/// </summary>
		public bool UseMousePan
		{
			get
			{
				return useMousePan;
			}
			set
			{
				useMousePan = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the view zooms when the mouse wheel is scrolled.
		/// </summary>
		public bool UseMouseWheelZoom
		{
			get
			{
				return useMouseWheelZoom;
			}
			set
			{
				useMouseWheelZoom = value;
			}
		}
		
		#endregion
		
		
		#region Private Methods
		
		private void boundView()
		{
			// Bounds follow the order min then max; if minZoom exceeds maxZoom, zoom ends at
			// minZoom only when it is below it.
			if(zoom < minZoom)
			{
				zoom = minZoom;
			}
			else if(zoom > maxZoom)
			{
				zoom = maxZoom;
			}
		}
		
		#endregion
		
		private IViewSettingsProvider vsp;
		private Vector2D viewOffset;
		private float zoom;
		private float minZoom;
		private float maxZoom;
		private Vector2D untCursorLoc;
		private RectF untScreenRect;
		private Key panLeftKey;
		private Key panRightKey;
		private Key panUpKey;
		private Key panDownKey;
		private Key zoomInKey;
		private Key zoomOutKey;
		private bool useMousePan;
		private bool useMouseWheelZoom;
	}
}
