// Stand-in for Managed DirectX: the Direct3D Device, drawing in software. It keeps a back buffer
// of the presentation size (the window's client size when the parameters give 0), clears it,
// draws triangle and line lists of vertices (Position, Diffuse, Texture1) through World * View *
// Projection and the viewport, textured, alpha-tested and blended per the render states, into the
// back buffer or a texture's surface, and Present copies the back buffer into the window.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// A software Direct3D device presenting into one window.
	/// </summary>
	public class Device
	{
		private IntPtr window;
		private Surface backBuffer;
		private Surface depthBuffer;
		private Surface frontBuffer;
		private Surface renderTarget;
		private Surface depthStencil;
		private Texture texture;
		private VertexBuffer streamSource;
		private int streamOffset;
		private RenderStateManager renderState = new RenderStateManager();
		private TextureStateManagerCollection textureState = new TextureStateManagerCollection();
		private Transforms transform = new Transforms();
		private Viewport viewport;
		private Rectangle scissorRectangle;
		private VertexFormats vertexFormat;

		public event EventHandler DeviceLost;
		public event EventHandler DeviceReset;

		public Device(int adapter, DeviceType deviceType, IntPtr renderWindowHandle, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			window = renderWindowHandle;
			createBuffers(presentationParameters[0]);
		}

		public RenderStateManager RenderState
		{
			get { return renderState; }
		}

		public TextureStateManagerCollection TextureState
		{
			get { return textureState; }
		}

		public Transforms Transform
		{
			get { return transform; }
		}

		public Viewport Viewport
		{
			get { return viewport; }
			set { viewport = value; }
		}

		public Rectangle ScissorRectangle
		{
			get { return scissorRectangle; }
			set { scissorRectangle = value; }
		}

		public VertexFormats VertexFormat
		{
			get { return vertexFormat; }
			set { vertexFormat = value; }
		}

		public Surface DepthStencilSurface
		{
			get { return depthStencil; }
			set { depthStencil = value; }
		}

		public Surface GetRenderTarget(int renderTargetIndex)
		{
			return renderTarget;
		}

		public void SetRenderTarget(int renderTargetIndex, Surface newRenderTarget)
		{
			renderTarget = newRenderTarget;
			viewport.X = 0;
			viewport.Y = 0;
			viewport.Width = newRenderTarget.Width;
			viewport.Height = newRenderTarget.Height;
			viewport.MinZ = 0f;
			viewport.MaxZ = 1f;
		}

		public Surface CreateDepthStencilSurface(int width, int height, DepthFormat format, MultiSampleType multiSample, int multiSampleQuality, bool discard)
		{
			return new Surface(width, height);
		}

		public void SetTexture(int stage, Texture texture)
		{
			this.texture = texture;
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
			streamSource = streamData;
			streamOffset = offsetInBytes;
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		public void TestCooperativeLevel()
		{
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			Clear(flags, color.ToArgb(), zdepth, stencil, null);
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil, Rectangle[] rect)
		{
			Clear(flags, color.ToArgb(), zdepth, stencil, rect);
		}

		public void Clear(ClearFlags flags, int color, float zdepth, int stencil)
		{
			Clear(flags, color, zdepth, stencil, null);
		}

		/// <summary>
		/// Fills the render target with the colour (Target) and the depth buffer with the depth
		/// (ZBuffer), inside the regions if given, within the viewport (and the scissor
		/// rectangle when the scissor test is on).
		/// </summary>
		public void Clear(ClearFlags flags, int color, float zdepth, int stencil, Rectangle[] regions)
		{
			Surface target = renderTarget;
			Rectangle area = Rectangle.Intersect(new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height),
				new Rectangle(0, 0, target.Width, target.Height));
			if (renderState.ScissorTestEnable) area = Rectangle.Intersect(area, scissorRectangle);
			if (target.NoAlpha) color |= unchecked((int)0xFF000000);
			Rectangle[] rects = regions != null ? regions : new Rectangle[] { area };
			foreach (Rectangle region in rects)
			{
				Rectangle r = Rectangle.Intersect(region, area);
				for (int y = r.Top; y < r.Bottom; y++)
				{
					if ((flags & ClearFlags.Target) != 0)
						for (int i = y * target.Width + r.Left, e = i + r.Width; i < e; i++)
							target.Pixels[i] = color;
					if ((flags & ClearFlags.ZBuffer) != 0 && depthStencil != null && depthStencil.Depths != null
							&& depthStencil.Width == target.Width && depthStencil.Height == target.Height)
						for (int i = y * target.Width + r.Left, e = i + r.Width; i < e; i++)
							depthStencil.Depths[i] = zdepth;
				}
			}
		}

		/// <summary>
		/// Draws primitives whose vertices are in the given array or (boxed) struct.
		/// </summary>
		public unsafe void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData)
		{
			Array array = vertexStreamZeroData as Array;
			int size = array != null ? Marshal.SizeOf(array.GetType().GetElementType()) * array.Length
				: Marshal.SizeOf(vertexStreamZeroData);
			GCHandle h = GCHandle.Alloc(vertexStreamZeroData, GCHandleType.Pinned);
			try
			{
				draw(primitiveType, (byte*)h.AddrOfPinnedObject(), size, primitiveCount);
			}
			finally
			{
				h.Free();
			}
		}

		/// <summary>
		/// Draws primitives from the vertex buffer set by SetStreamSource, from startVertex on.
		/// </summary>
		public unsafe void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
			int offset = streamOffset + startVertex * vertexSize();
			if (offset < 0 || offset > streamSource.Data.Length) throw new ArgumentOutOfRangeException("startVertex");
			fixed (byte* data = streamSource.Data)
				draw(primitiveType, data + offset, streamSource.Data.Length - offset, primitiveCount);
		}

		/// <summary>
		/// Copies the back buffer into the window's client area, and keeps it as the front buffer.
		/// </summary>
		public unsafe void Present()
		{
			Array.Copy(backBuffer.Pixels, frontBuffer.Pixels, backBuffer.Pixels.Length);
			Control c = Control.FromHandle(window);
			if (c == null || c.IsDisposed || !c.Visible) return;
			using (Graphics g = c.CreateGraphics())
			fixed (int* p = backBuffer.Pixels)
			using (Bitmap bmp = new Bitmap(backBuffer.Width, backBuffer.Height, backBuffer.Width * 4, PixelFormat.Format32bppRgb, (IntPtr)p))
			{
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				g.DrawImage(bmp, new Rectangle(Point.Empty, c.ClientSize));
			}
		}

		/// <summary>
		/// Fills the screen-sized surface with black and the last presented frame where the
		/// window's client area is on the screen.
		/// </summary>
		public void GetFrontBufferData(int swapChain, Surface buffer)
		{
			for (int i = 0; i < buffer.Pixels.Length; i++) buffer.Pixels[i] = unchecked((int)0xFF000000);
			Control c = Control.FromHandle(window);
			Point at = c != null ? c.PointToScreen(Point.Empty) : Point.Empty;
			Rectangle r = Rectangle.Intersect(new Rectangle(at, new Size(frontBuffer.Width, frontBuffer.Height)),
				new Rectangle(0, 0, buffer.Width, buffer.Height));
			for (int y = r.Top; y < r.Bottom; y++)
				Array.Copy(frontBuffer.Pixels, (y - at.Y) * frontBuffer.Width + r.Left - at.X,
					buffer.Pixels, y * buffer.Width + r.Left, r.Width);
		}

		/// <summary>
		/// Copies the pixels of a render target into a surface of the same size.
		/// </summary>
		public void GetRenderTargetData(Surface renderTarget, Surface destSurface)
		{
			Array.Copy(renderTarget.Pixels, destSurface.Pixels, destSurface.Pixels.Length);
		}

		/// <summary>
		/// Copies the pixels of a surface into another of the same size.
		/// </summary>
		public void UpdateSurface(Surface sourceSurface, Surface destinationSurface)
		{
			Array.Copy(sourceSurface.Pixels, destinationSurface.Pixels, destinationSurface.Pixels.Length);
		}

		/// <summary>
		/// Raises DeviceLost, makes the buffers anew for the parameters, then raises DeviceReset.
		/// </summary>
		public void Reset(params PresentParameters[] presentationParameters)
		{
			if (DeviceLost != null) DeviceLost(this, EventArgs.Empty);
			createBuffers(presentationParameters[0]);
			if (DeviceReset != null) DeviceReset(this, EventArgs.Empty);
		}

		/// <summary>
		/// Sizes the back, front and depth buffers for the parameters (the window's client size
		/// where they give 0), keeping the same Surface objects, and makes the back buffer the
		/// render target again.
		/// </summary>
		private void createBuffers(PresentParameters pp)
		{
			int w = pp.BackBufferWidth, h = pp.BackBufferHeight;
			if (w == 0 || h == 0)
			{
				Control c = Control.FromHandle(pp.DeviceWindowHandle != IntPtr.Zero ? pp.DeviceWindowHandle : window);
				Size client = c != null ? c.ClientSize : new Size(1, 1);
				if (w == 0) w = client.Width;
				if (h == 0) h = client.Height;
			}
			w = Math.Max(w, 1);
			h = Math.Max(h, 1);
			if (backBuffer == null)
			{
				backBuffer = new Surface(w, h, true);
				frontBuffer = new Surface(w, h, true);
				depthBuffer = new Surface(w, h);
			}
			else
			{
				backBuffer.Resize(w, h);
				frontBuffer.Resize(w, h);
				depthBuffer.Resize(w, h);
			}
			depthStencil = depthBuffer;
			SetRenderTarget(0, backBuffer);
			scissorRectangle = new Rectangle(0, 0, w, h);
		}

		/// <summary>
		/// The size of one vertex of the vertex format.
		/// </summary>
		private int vertexSize()
		{
			return ((vertexFormat & VertexFormats.Position) != 0 ? 12 : 0)
				+ ((vertexFormat & VertexFormats.Diffuse) != 0 ? 4 : 0)
				+ ((vertexFormat & VertexFormats.Texture1) != 0 ? 8 : 0);
		}

		#region Rasteriser
		// The state of the draw in progress, read by span().
		private unsafe int* target;
		private int targetWidth;
		private bool targetNoAlpha;
		private unsafe float* depth;
		private bool zWrite;
		private unsafe int* tex;
		private int texWidth, texHeight;
		private bool texNoAlpha;
		private bool modulateAlpha;
		private bool alphaTest;
		private int referenceAlpha;
		private bool blend;
		private Blend sourceBlend, destinationBlend;
		private float minZ, maxZ;
		private int clipLeft, clipTop, clipRight, clipBottom;

		/// <summary>
		/// A vertex after transformation: screen position, depth, colour 0..255 and texel
		/// coordinates.
		/// </summary>
		private struct ScreenVertex
		{
			public float X, Y, Z, A, R, G, B, U, V;
		}

		/// <summary>
		/// Draws primitiveCount triangles or lines from the vertices at data (size bytes).
		/// </summary>
		private unsafe void draw(PrimitiveType type, byte* data, int size, int primitiveCount)
		{
			int stride = vertexSize();
			int perPrimitive = type == PrimitiveType.TriangleList ? 3 : 2;
			if (primitiveCount * perPrimitive * stride > size) throw new ArgumentOutOfRangeException("primitiveCount");
			int colorOffset = (vertexFormat & VertexFormats.Position) != 0 ? 12 : 0;
			int texOffset = colorOffset + ((vertexFormat & VertexFormats.Diffuse) != 0 ? 4 : 0);
			Matrix m = Matrix.Multiply(Matrix.Multiply(transform.World, transform.View), transform.Projection);
			Matrix t = textureState[0].TextureTransform == TextureTransform.Count2 ? transform.Texture0 : Matrix.Identity;

			Surface rt = renderTarget;
			Rectangle clip = Rectangle.Intersect(new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height),
				new Rectangle(0, 0, rt.Width, rt.Height));
			if (renderState.ScissorTestEnable) clip = Rectangle.Intersect(clip, scissorRectangle);
			clipLeft = clip.Left;
			clipTop = clip.Top;
			clipRight = clip.Right;
			clipBottom = clip.Bottom;
			targetWidth = rt.Width;
			targetNoAlpha = rt.NoAlpha;
			float[] depths = renderState.ZBufferEnable && depthStencil != null && depthStencil.Depths != null
				&& depthStencil.Width == rt.Width && depthStencil.Height == rt.Height ? depthStencil.Depths : null;
			zWrite = renderState.ZBufferWriteEnable;
			Surface ts = texture != null ? texture.Level0 : null;
			texWidth = ts != null ? ts.Width : 0;
			texHeight = ts != null ? ts.Height : 0;
			texNoAlpha = ts != null && ts.NoAlpha;
			modulateAlpha = textureState[0].AlphaOperation == TextureOperation.Modulate;
			alphaTest = renderState.AlphaTestEnable && renderState.AlphaFunction == Compare.Greater;
			referenceAlpha = renderState.ReferenceAlpha;
			blend = renderState.AlphaBlendEnable;
			sourceBlend = renderState.SourceBlend;
			destinationBlend = renderState.DestinationBlend;
			minZ = viewport.MinZ;
			maxZ = viewport.MaxZ;

			ScreenVertex[] v = new ScreenVertex[perPrimitive];
			fixed (int* tp = rt.Pixels)
			fixed (float* dp = depths)
			fixed (int* xp = ts != null ? ts.Pixels : null)
			{
				target = tp;
				depth = dp;
				tex = xp;
				for (int p = 0; p < primitiveCount; p++)
				{
					bool visible = true;
					for (int i = 0; i < perPrimitive; i++)
					{
						byte* vp = data + (p * perPrimitive + i) * stride;
						if (!transformVertex(vp, colorOffset, texOffset, ref m, ref t, out v[i])) visible = false;
					}
					if (!visible) continue;
					if (type == PrimitiveType.TriangleList)
						triangle(ref v[0], ref v[1], ref v[2]);
					else
						line(ref v[0], ref v[1]);
				}
				target = null;
				depth = null;
				tex = null;
			}
		}

		/// <summary>
		/// Transforms a vertex to the screen; false when it lies behind the eye.
		/// </summary>
		private unsafe bool transformVertex(byte* vp, int colorOffset, int texOffset, ref Matrix m, ref Matrix t, out ScreenVertex s)
		{
			s = new ScreenVertex();
			float x = 0, y = 0, z = 0;
			if ((vertexFormat & VertexFormats.Position) != 0)
			{
				x = ((float*)vp)[0];
				y = ((float*)vp)[1];
				z = ((float*)vp)[2];
			}
			float w = x * m.M14 + y * m.M24 + z * m.M34 + m.M44;
			if (w <= 0f) return false;
			float px = (x * m.M11 + y * m.M21 + z * m.M31 + m.M41) / w;
			float py = (x * m.M12 + y * m.M22 + z * m.M32 + m.M42) / w;
			float pz = (x * m.M13 + y * m.M23 + z * m.M33 + m.M43) / w;
			// Positions snap to 1/16 pixel, so shared edges and whole-pixel corners stay exact.
			s.X = (float)Math.Round((viewport.X + (px + 1f) * 0.5f * viewport.Width) * 16f) / 16f;
			s.Y = (float)Math.Round((viewport.Y + (1f - py) * 0.5f * viewport.Height) * 16f) / 16f;
			s.Z = viewport.MinZ + pz * (viewport.MaxZ - viewport.MinZ);
			int c = (vertexFormat & VertexFormats.Diffuse) != 0 ? *(int*)(vp + colorOffset) : -1;
			s.A = (c >> 24) & 0xFF;
			s.R = (c >> 16) & 0xFF;
			s.G = (c >> 8) & 0xFF;
			s.B = c & 0xFF;
			if ((vertexFormat & VertexFormats.Texture1) != 0)
			{
				float u = ((float*)(vp + texOffset))[0];
				float v = ((float*)(vp + texOffset))[1];
				s.U = (u * t.M11 + v * t.M21 + t.M31) * texWidth;
				s.V = (u * t.M12 + v * t.M22 + t.M32) * texHeight;
			}
			return true;
		}

		/// <summary>
		/// Fills a clockwise triangle (counter-clockwise ones are culled, as by default), covering
		/// the pixels whose integer centre lies inside it (left and top edges included), with
		/// the attributes interpolated across it.
		/// </summary>
		private void triangle(ref ScreenVertex v0, ref ScreenVertex v1, ref ScreenVertex v2)
		{
			float area = (v1.X - v0.X) * (v2.Y - v0.Y) - (v2.X - v0.X) * (v1.Y - v0.Y);
			if (!(area > 0f)) return;

			// Gradients of each attribute along x and y.
			float e1x = v1.X - v0.X, e1y = v1.Y - v0.Y, e2x = v2.X - v0.X, e2y = v2.Y - v0.Y;
			float dZx = ((v1.Z - v0.Z) * e2y - (v2.Z - v0.Z) * e1y) / area, dZy = ((v2.Z - v0.Z) * e1x - (v1.Z - v0.Z) * e2x) / area;
			float dAx = ((v1.A - v0.A) * e2y - (v2.A - v0.A) * e1y) / area, dAy = ((v2.A - v0.A) * e1x - (v1.A - v0.A) * e2x) / area;
			float dRx = ((v1.R - v0.R) * e2y - (v2.R - v0.R) * e1y) / area, dRy = ((v2.R - v0.R) * e1x - (v1.R - v0.R) * e2x) / area;
			float dGx = ((v1.G - v0.G) * e2y - (v2.G - v0.G) * e1y) / area, dGy = ((v2.G - v0.G) * e1x - (v1.G - v0.G) * e2x) / area;
			float dBx = ((v1.B - v0.B) * e2y - (v2.B - v0.B) * e1y) / area, dBy = ((v2.B - v0.B) * e1x - (v1.B - v0.B) * e2x) / area;
			float dUx = ((v1.U - v0.U) * e2y - (v2.U - v0.U) * e1y) / area, dUy = ((v2.U - v0.U) * e1x - (v1.U - v0.U) * e2x) / area;
			float dVx = ((v1.V - v0.V) * e2y - (v2.V - v0.V) * e1y) / area, dVy = ((v2.V - v0.V) * e1x - (v1.V - v0.V) * e2x) / area;

			// Sort by y: a top, b middle, c bottom.
			ScreenVertex a = v0, b = v1, c = v2, s;
			if (b.Y < a.Y) { s = a; a = b; b = s; }
			if (c.Y < b.Y) { s = b; b = c; c = s; }
			if (b.Y < a.Y) { s = a; a = b; b = s; }

			int yStart = (int)Math.Ceiling(Math.Max(a.Y, clipTop));
			int yEnd = (int)Math.Ceiling(Math.Min(c.Y, clipBottom));
			for (int y = yStart; y < yEnd; y++)
			{
				// x where the row meets the long edge a-c and the short edge a-b or b-c.
				float xLong = a.X + (c.X - a.X) * (y - a.Y) / (c.Y - a.Y);
				float xShort = y < b.Y ? a.X + (b.X - a.X) * (y - a.Y) / (b.Y - a.Y)
					: (c.Y > b.Y ? b.X + (c.X - b.X) * (y - b.Y) / (c.Y - b.Y) : b.X);
				float xl = Math.Min(xLong, xShort), xr = Math.Max(xLong, xShort);
				int xStart = (int)Math.Ceiling(Math.Max(xl, clipLeft));
				int xEnd = (int)Math.Ceiling(Math.Min(xr, clipRight));
				if (xStart >= xEnd) continue;
				float ox = xStart - v0.X, oy = y - v0.Y;
				span(y, xStart, xEnd, v0.Z + dZx * ox + dZy * oy, dZx, v0.A + dAx * ox + dAy * oy, dAx,
					v0.R + dRx * ox + dRy * oy, dRx, v0.G + dGx * ox + dGy * oy, dGx, v0.B + dBx * ox + dBy * oy, dBx,
					v0.U + dUx * ox + dUy * oy, dUx, v0.V + dVx * ox + dVy * oy, dVx);
			}
		}

		/// <summary>
		/// Draws a line, its last pixel left out, with the attributes interpolated along it.
		/// </summary>
		private void line(ref ScreenVertex v0, ref ScreenVertex v1)
		{
			float dx = v1.X - v0.X, dy = v1.Y - v0.Y;
			int steps = (int)Math.Round(Math.Max(Math.Abs(dx), Math.Abs(dy)));
			for (int i = 0; i < steps; i++)
			{
				float f = (float)i / steps;
				int x = (int)Math.Floor(v0.X + dx * f + 0.5f), y = (int)Math.Floor(v0.Y + dy * f + 0.5f);
				if (x < clipLeft || x >= clipRight || y < clipTop || y >= clipBottom) continue;
				span(y, x, x + 1, v0.Z + (v1.Z - v0.Z) * f, 0, v0.A + (v1.A - v0.A) * f, 0, v0.R + (v1.R - v0.R) * f, 0,
					v0.G + (v1.G - v0.G) * f, 0, v0.B + (v1.B - v0.B) * f, 0, v0.U + (v1.U - v0.U) * f, 0, v0.V + (v1.V - v0.V) * f, 0);
			}
		}

		/// <summary>
		/// Shades the pixels x0 to x1 - 1 of row y, the attributes starting at the values given
		/// and stepping by their gradients: the texel (point sampled, wrapped) modulated by the
		/// colour, then the depth range, alpha test, depth test and blending.
		/// </summary>
		private unsafe void span(int y, int x0, int x1, float z, float dz, float fa, float dfa, float fr, float dfr,
			float fg, float dfg, float fb, float dfb, float u, float du, float v, float dv)
		{
			int* tp = target + y * targetWidth;
			float* dp = depth != null ? depth + y * targetWidth : null;
			int* tx0 = tex;
			int tw = texWidth, th = texHeight;
			int maskX = (tw & (tw - 1)) == 0 ? tw - 1 : -1;
			int maskY = (th & (th - 1)) == 0 ? th - 1 : -1;
			bool texAlpha = !texNoAlpha, modulate = modulateAlpha, test = alphaTest, write = zWrite, opaque = targetNoAlpha;
			int reference = referenceAlpha;
			float zMin = minZ, zMax = maxZ;
			// Blend factors: 1 source alpha, 2 its inverse, 0 the default (One, Zero).
			int sMode = !blend ? 0 : sourceBlend == Blend.SourceAlpha ? 1 : sourceBlend == Blend.InvSourceAlpha ? 2 : 0;
			int dMode = !blend ? 0 : destinationBlend == Blend.SourceAlpha ? 1 : destinationBlend == Blend.InvSourceAlpha ? 2 : 0;
			// Colours step in 16.16 fixed point.
			int ia = (int)(fa * 65536f) + 32768, ir = (int)(fr * 65536f) + 32768, ig = (int)(fg * 65536f) + 32768, ib = (int)(fb * 65536f) + 32768;
			int dia = (int)(dfa * 65536f), dir = (int)(dfr * 65536f), dig = (int)(dfg * 65536f), dib = (int)(dfb * 65536f);
			// Texel coordinates are taken to 1/256 texel, so a coordinate a rounding error short of
			// a texel's edge samples that texel.
			u += 1f / 512f;
			v += 1f / 512f;
			for (int x = x0; x < x1; x++, z += dz, ia += dia, ir += dir, ig += dig, ib += dib, u += du, v += dv)
			{
				if (z < zMin || z > zMax) continue;
				int a = ia >> 16, r = ir >> 16, g = ig >> 16, b = ib >> 16;
				if (a < 0) a = 0; else if (a > 255) a = 255;
				if (r < 0) r = 0; else if (r > 255) r = 255;
				if (g < 0) g = 0; else if (g > 255) g = 255;
				if (b < 0) b = 0; else if (b > 255) b = 255;
				if (tx0 != null)
				{
					int tx = (int)u, ty = (int)v;
					if (u < tx) tx--;
					if (v < ty) ty--;
					if (maskX >= 0) tx &= maskX;
					else if ((tx %= tw) < 0) tx += tw;
					if (maskY >= 0) ty &= maskY;
					else if ((ty %= th) < 0) ty += th;
					int t = tx0[ty * tw + tx];
					r = mul(r, (t >> 16) & 0xFF);
					g = mul(g, (t >> 8) & 0xFF);
					b = mul(b, t & 0xFF);
					int ta = texAlpha ? (t >> 24) & 0xFF : 255;
					a = modulate ? mul(a, ta) : ta;
				}
				if (test && a <= reference) continue;
				if (dp != null)
				{
					if (z > dp[x]) continue;
					if (write) dp[x] = z;
				}
				int sf = sMode == 0 ? 255 : sMode == 1 ? a : 255 - a;
				int df = dMode == 0 ? 0 : dMode == 1 ? a : 255 - a;
				if (sf != 255 || df != 0)
				{
					int d = tp[x];
					a = Math.Min(255, mul(a, sf) + mul((d >> 24) & 0xFF, df));
					r = Math.Min(255, mul(r, sf) + mul((d >> 16) & 0xFF, df));
					g = Math.Min(255, mul(g, sf) + mul((d >> 8) & 0xFF, df));
					b = Math.Min(255, mul(b, sf) + mul(d & 0xFF, df));
				}
				if (opaque) a = 255;
				tp[x] = (a << 24) | (r << 16) | (g << 8) | b;
			}
		}

		/// <summary>
		/// x * y / 255, rounded, for x and y in 0..255.
		/// </summary>
		private static int mul(int x, int y)
		{
			int p = x * y + 128;
			return (p + (p >> 8)) >> 8;
		}
		#endregion
	}
}
