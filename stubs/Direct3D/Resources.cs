// Stand-in for Managed DirectX: Direct3D resources kept in plain memory. A Surface is a block of
// 32-bit ARGB pixels (and, for a depth surface, depths); a Texture owns the surface of its level 0
// and exposes it through LockRectangle; a VertexBuffer is a block of vertex bytes exposed through
// Lock. Draws of the Device read them; SurfaceLoader saves a surface's area as an image file.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// A rectangle of 32-bit ARGB pixels, row after row (pitch Width * 4), or of depths.
	/// </summary>
	public class Surface : IDisposable
	{
		internal int Width;
		internal int Height;
		internal int[] Pixels;
		internal float[] Depths;
		/// <summary>
		/// X8R8G8B8: the alpha byte is unused and reads as opaque.
		/// </summary>
		internal bool NoAlpha;

		internal Surface(int width, int height, bool noAlpha)
		{
			Width = width;
			Height = height;
			Pixels = new int[width * height];
			NoAlpha = noAlpha;
		}

		internal Surface(int width, int height)
		{
			Width = width;
			Height = height;
			Depths = new float[width * height];
		}

		/// <summary>
		/// A surface of the bitmap's size holding its pixels.
		/// </summary>
		public Surface(Device device, Bitmap image, Pool pool) : this(image.Width, image.Height, false)
		{
			BitmapData bd = image.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < Height; y++)
				Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), Pixels, y * Width, Width);
			image.UnlockBits(bd);
		}

		/// <summary>
		/// Gives the surface new contents of the new size.
		/// </summary>
		internal void Resize(int width, int height)
		{
			Width = width;
			Height = height;
			if (Pixels != null) Pixels = new int[width * height];
			if (Depths != null) Depths = new float[width * height];
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A texture: its level 0 surface (lower mipmap levels are not kept).
	/// </summary>
	public class Texture : IDisposable
	{
		internal Surface Level0;
		private GCHandle pin;
		private int[,] lockedInts;

		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
		{
			Level0 = new Surface(width, height, format != Format.A8R8G8B8);
		}

		/// <summary>
		/// Exposes the pixels of level 0 until UnlockRectangle; rows are pitch bytes apart.
		/// </summary>
		public GraphicsStream LockRectangle(int level, LockFlags flags, out int pitch)
		{
			pitch = Level0.Width * 4;
			if (!pin.IsAllocated) pin = GCHandle.Alloc(Level0.Pixels, GCHandleType.Pinned);
			return new GraphicsStream(pin.AddrOfPinnedObject());
		}

		/// <summary>
		/// Returns a copy of the pixels of level 0 as a two-rank array of the given ranks, filled
		/// in memory order (ranks Height, Width give [y, x]); its writes reach the texture at
		/// UnlockRectangle.
		/// </summary>
		public Array LockRectangle(Type typeLock, int level, LockFlags flags, params int[] ranks)
		{
			Surface s = Level0;
			lockedInts = new int[ranks[0], ranks[1]];
			for (int i = 0; i < s.Pixels.Length && i < lockedInts.Length; i++)
				lockedInts[i / ranks[1], i % ranks[1]] = s.Pixels[i];
			return lockedInts;
		}

		public void UnlockRectangle(int level)
		{
			if (pin.IsAllocated) pin.Free();
			if (lockedInts != null)
			{
				Surface s = Level0;
				int columns = lockedInts.GetLength(1);
				for (int i = 0; i < s.Pixels.Length && i < lockedInts.Length; i++)
					s.Pixels[i] = lockedInts[i / columns, i % columns];
				lockedInts = null;
			}
		}

		public Surface GetSurfaceLevel(int level)
		{
			return Level0;
		}

		public void Dispose()
		{
			if (pin.IsAllocated) pin.Free();
			lockedInts = null;
		}
	}

	/// <summary>
	/// A block of vertices of one struct type.
	/// </summary>
	public class VertexBuffer : IDisposable
	{
		internal byte[] Data;
		private GCHandle pin;

		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			Data = new byte[Marshal.SizeOf(typeVertexType) * numVerts];
		}

		/// <summary>
		/// Exposes the bytes from offsetToLock until Unlock (a size of 0 means all of them).
		/// </summary>
		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
		{
			if (!pin.IsAllocated) pin = GCHandle.Alloc(Data, GCHandleType.Pinned);
			return new GraphicsStream(new IntPtr(pin.AddrOfPinnedObject().ToInt64() + offsetToLock));
		}

		public void Unlock()
		{
			if (pin.IsAllocated) pin.Free();
		}

		public void Dispose()
		{
			if (pin.IsAllocated) pin.Free();
		}
	}

	/// <summary>
	/// Saves surfaces to image files.
	/// </summary>
	public static class SurfaceLoader
	{
		/// <summary>
		/// Saves the part of the surface inside rect (clipped to the surface) to the file.
		/// </summary>
		public static void Save(string destFile, ImageFileFormat destFormat, Surface sourceSurface, Rectangle sourceRectangle)
		{
			Rectangle r = Rectangle.Intersect(sourceRectangle, new Rectangle(0, 0, sourceSurface.Width, sourceSurface.Height));
			using (Bitmap bmp = new Bitmap(Math.Max(r.Width, 1), Math.Max(r.Height, 1), PixelFormat.Format32bppRgb))
			{
				BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
				for (int y = 0; y < r.Height; y++)
					Marshal.Copy(sourceSurface.Pixels, (r.Y + y) * sourceSurface.Width + r.X, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), r.Width);
				bmp.UnlockBits(bd);
				// Written through a FileStream, so the file name goes through the runtime's own path handling.
				using (FileStream file = File.Create(destFile))
					bmp.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
			}
		}
	}
}
