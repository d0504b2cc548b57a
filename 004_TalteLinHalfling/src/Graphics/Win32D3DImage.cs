using System.Drawing;
using System.Drawing.Imaging;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TalteLin.Halfling;
using TalteLin.Halfling.Graphics;

namespace TalteLin.Halfling.Graphics
{
	/// <summary>
	/// Image backed by a managed Direct3D texture whose sides are padded to powers of two. Pixel
	/// access locks the texture lazily, and it stays locked until PrepareForRendering unlocks it.
	/// </summary>
	public class Win32D3DImage : Image
	{
		private bool locked = false;
		private bool scanningForAlpha = false;

		private Device dev;
		private Texture texture;
		private bool hasAlpha;
		private Size size;
		private Size originalSize;

		private GraphicsStream gs;
		private int pitch;

		/// <summary>
		/// Creates a new instance of the Win32D3DImage class.
		/// </summary>
		/// <param name="size">The size of the new image</param>
		/// <param name="dev">The device which this image will reference.</param>
		public Win32D3DImage(Size size, Device dev) :
			base("", Color.FromArgb(0, 0, 0, 0))
		{
			// Keep the requested size before padding so callers can still tell which part of the
			// canvas holds real content.
			originalSize = size;
			// Each side is rounded up on its own, so a 100x60 request gives a 128x64 texture.
			size.Width = makePow2(size.Width);
			size.Height = makePow2(size.Height);
			this.size = size;
			hasAlpha = false;

			this.dev = dev;
			// The managed pool keeps a system-memory copy, so this texture needs no re-creation
			// after a device reset, unlike the render target.
			texture = new Texture(dev, size.Width, size.Height, 0, 0, Format.A8R8G8B8, Pool.Managed);
		}

		/// <summary>
		/// Creates a new instance of the Win32D3DImage class from an image file.
		/// </summary>
		/// <param name="filename">The file to load</param>
		/// <param name="colorKey">Pixels of this color (alpha aside) get zero alpha</param>
		/// <param name="dev">The device which this image will reference.</param>
		public Win32D3DImage(string filename, Color colorKey, Device dev) :
			base(filename, colorKey)
		{
			Bitmap bmp = new Bitmap(filename);
			createFromBitmap(bmp, true, dev);
			bmp.Dispose();
		}

		/// <summary>
		/// Creates a new instance of the Win32D3DImage class from a bitmap, keeping its alpha.
		/// </summary>
		/// <param name="bmp">The bitmap to copy</param>
		/// <param name="dev">The device which this image will reference.</param>
		public Win32D3DImage(Bitmap bmp, Device dev) :
			base("", Color.FromArgb(0, 0, 0, 0))
		{
			createFromBitmap(bmp, false, dev);
		}

		/// <summary>
		/// Reads a pixel from the texture.
		/// </summary>
		/// <param name="x">X-coordinate of pixel</param>
		/// <param name="y">Y-coordinate of pixel</param>
		/// <returns>Color of pixel.</returns>
		public override Color ReadPixel(int x, int y)
		{
			// The first read or write after rendering locks the texture, and it stays locked for
			// all later calls until PrepareForRendering.
			if (!locked) lockTex();

			int c = 0;
			unsafe
			{
				// Rows are pitch bytes apart, which may be more than Width * 4, and each pixel is
				// 4 bytes of A8R8G8B8. For x=3, y=2 and pitch=512, the offset is 2*512 + 3*4 =
				// 1036. Coordinates are not checked against the texture size.
				c = *((int*)((byte*)gs.InternalDataPointer + (y * pitch) + (x * 4)));
			}
			return Color.FromArgb(c);
		}

		/// <summary>
		/// Writes a pixel to the texture.
		/// </summary>
		/// <param name="x">X-coordinate of pixel</param>
		/// <param name="y">Y-coordinate of pixel</param>
		/// <param name="col">Color to write at specified coordinates</param>
		public override void WritePixel(int x, int y, Color col)
		{
			if (!locked) lockTex();

			unsafe
			{
				*((int*)((byte*)gs.InternalDataPointer + (y * pitch) + (x * 4))) = col.ToArgb();
			}
		}

		/// <summary>
		/// Ensures that the texture is properly configured for blitting.
		/// This should never need to be called by the programmer; if it is
		/// called, the texture may unnecessarily be reconfigured.
		/// </summary>
		public void PrepareForRendering()
		{
			// The texture must be unlocked before Direct3D can draw it. Unlocking also recomputes
			// HasAlpha.
			if (locked) unlockTex();
		}

		/// <summary>
		/// The size of the Image's "canvas".
		/// </summary>
		public override Size Size
		{
			get
			{
				return size;
			}
		}

		/// <summary>
		/// The size of the Image, without power-of-two padding.
		/// </summary>
		public override Size OriginalSize
		{
			get
			{
				return originalSize;
			}
		}


		/// <summary>
		/// Returns whether or not the Image has alpha information.
		/// </summary>
		public override bool HasAlpha
		{
			get
			{
				return hasAlpha;
			}
		}


		/// <summary>
		/// The Direct3D texture representing the Image.
		/// </summary>
		public Texture Texture
		{
			get
			{
				return texture;
			}
		}


		/// <summary>
		/// Makes the padded texture for the bitmap's size and copies the bitmap into its corner.
		/// With useKey, pixels of the color key get zero alpha.
		/// </summary>
		private void createFromBitmap(Bitmap bmp, bool useKey, Device dev)
		{
			originalSize = bmp.Size;
			size = new Size(makePow2(bmp.Width), makePow2(bmp.Height));
			this.dev = dev;
			texture = new Texture(dev, size.Width, size.Height, 0, 0, Format.A8R8G8B8, Pool.Managed);
			for (int x = 0; x < bmp.Width; x ++)
			{
				for (int y = 0; y < bmp.Height; y ++)
				{
					Color col = bmp.GetPixel(x, y);
					if (useKey && col.R == colorKey.R && col.G == colorKey.G && col.B == colorKey.B)
						col = Color.FromArgb(0, col);
					WritePixel(x, y, col);
				}
			}
			// Unlocking sets HasAlpha from the pixels just written.
			PrepareForRendering();
		}

		/// <summary>
		/// Returns the smallest power of two greater than or equal to
		/// the specified number.
		/// </summary>
		private int makePow2(int x)
		{
			int pow = 1;
			while (pow < x) pow *= 2;
			return pow;
		}

		/// <summary>
		/// Locks the underlying Direct3D texture for reading and writing.
		/// The GraphicsStream is then made ready for use.
		/// </summary>
		private void lockTex()
		{
			// Callers check the locked flag before calling, so this exception only guards against
			// misuse from inside the class.
			if (locked) throw new HalflingException(this, "Image cannot be locked because it is already locked.");

			// Locks mip level 0 only. The pitch comes back from Direct3D and must be used for row
			// addressing.
			gs = texture.LockRectangle(0, LockFlags.None, out pitch);
			locked = true;
		}

		/// <summary>
		/// Unlocks the texture and discards the GraphicsStream object.
		/// </summary>
		private void unlockTex()
		{
			if (!locked) throw new HalflingException(this, "Image cannot be unlocked because it is already unlocked.");
			// The scan reads pixels through the still-open stream, so it has to run before
			// UnlockRectangle. The flag stops a scan from starting another scan.
			if (!scanningForAlpha) hasAlpha = scanForAlpha();

			texture.UnlockRectangle(0);
			gs = null;
			locked = false;
		}


		/// <summary>
		/// Scans the entire Image for alpha values.
		/// </summary>
		/// <returns>true if alpha information was found; false otherwise.</returns>
		private bool scanForAlpha()
		{
			// Only partial alpha (1 to 254) counts. Fully transparent or fully opaque pixels leave
			// HasAlpha false, so a simple colour key is not treated as alpha blending.
			bool foundAlpha = false;
			scanningForAlpha = true;
			for (int x = 0; x < size.Width; x ++)
			{
				for (int y = 0; y < size.Height; y ++)
				{
					Color col = ReadPixel(x, y);
					// The first partially transparent pixel ends both loops, so the cost depends
					// on where that pixel is.
					if (col.A < 255 && col.A > 0)
					{
						foundAlpha = true;
						break;
					}
				}
				if (foundAlpha) break;
			}
			scanningForAlpha = false;
			return foundAlpha;
		}
	}
}
