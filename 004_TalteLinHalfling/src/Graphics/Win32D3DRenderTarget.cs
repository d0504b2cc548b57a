using System;
using System.Drawing;
using System.Drawing.Imaging;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TalteLin.Halfling;
using TalteLin.Halfling.Graphics;

namespace TalteLin.Halfling.Graphics
{
	/// <summary>
	/// Render-target counterpart of Win32D3DImage. Its texture and depth surface live in the
	/// default pool, so they are released when the device is lost and rebuilt after a reset.
	/// </summary>
	public class Win32D3DRenderTarget : RenderTarget
	{
		private bool locked = false;
		private bool scanningForAlpha = false;

		private Device dev;
		private Texture texture;
		private Texture lockTexture;
		private Surface depthSurface;
		private bool hasAlpha;
		private Size size;
		private Size originalSize;

		private int[,] lockedInts;

		/// <summary>
		/// Creates a new instance of the Win32D3DRenderTarget class.
		/// </summary>
		/// <param name="size">The size of the new render target</param>
		/// <param name="dev">The device which this render target will reference.</param>
		public Win32D3DRenderTarget(Size size, Device dev)
		{
			originalSize = size;
			// The padded size, for example 100x60 becoming 128x64, is passed to initRenderTarget,
			// which stores it. Without that step Size would stay empty.
			size.Width = makePow2(size.Width);
			size.Height = makePow2(size.Height);

			this.dev = dev;
			initRenderTarget(size, dev);
			// Must come after initRenderTarget, because the depth surface takes its dimensions
			// from the Size property that call sets.
			createDepthSurface();

			// Default-pool resources have to be released before a device reset and created again
			// afterwards. These handlers keep the texture and depth surface in step with the
			// device.
			dev.DeviceLost += new EventHandler(onBeforeReset);
			dev.DeviceReset += new EventHandler(onAfterReset);
		}

		/// <summary>
		/// Reads a pixel from the texture.
		/// </summary>
		/// <param name="x">X-coordinate of pixel</param>
		/// <param name="y">Y-coordinate of pixel</param>
		/// <returns>Color of pixel.</returns>
		public override Color ReadPixel(int x, int y)
		{
			if (!locked) lockTex();

			// The locked array is filled row after row, so it is laid out as [y, x], matching the
			// Height, Width order passed to LockRectangle.
			return Color.FromArgb(lockedInts[y, x]);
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

			lockedInts[y, x] = col.ToArgb();
		}

		/// <summary>
		/// Ensures that the texture is properly configured for blitting.
		/// This should never need to be called by the programmer; if it is
		/// called, the texture may unnecessarily be reconfigured.
		/// </summary>
		public void PrepareForRendering()
		{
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
		/// Returns the depth surface associated with the render target.
		/// </summary>
		public Surface DepthSurface
		{
			get
			{
				return depthSurface;
			}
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
		/// The locked pixel array is then made ready for use.
		/// </summary>
		private void lockTex()
		{
			if (locked) throw new HalflingException(this, "Image cannot be locked because it is already locked.");

			// A default-pool render target cannot be locked, so mip level 0 is copied into a
			// system-memory texture, which is locked instead. Direct3D gives a Height x Width int
			// array over it, so each element is one 32-bit X8R8G8B8 pixel.
			lockTexture = new Texture(dev, size.Width, size.Height, 1, 0, Format.X8R8G8B8, Pool.SystemMemory);
			dev.GetRenderTargetData(texture.GetSurfaceLevel(0), lockTexture.GetSurfaceLevel(0));
			lockedInts = (int[,])lockTexture.LockRectangle(typeof(int), 0, LockFlags.None, size.Height, size.Width);
			locked = true;
		}

		/// <summary>
		/// Unlocks the texture and discards the locked pixel array.
		/// </summary>
		private void unlockTex()
		{
			if (!locked) throw new HalflingException(this, "Image cannot be unlocked because it is already unlocked.");
			// The scan goes through ReadPixel on the locked array, so it must finish before
			// UnlockRectangle. The flag stops the scan from starting another scan.
			if (!scanningForAlpha) hasAlpha = scanForAlpha();

			// The copy, with any pixels written to it, goes back into the render target.
			lockTexture.UnlockRectangle(0);
			dev.UpdateSurface(lockTexture.GetSurfaceLevel(0), texture.GetSurfaceLevel(0));
			lockTexture.Dispose();
			lockTexture = null;
			lockedInts = null;
			locked = false;
		}


		/// <summary>
		/// Scans the entire Image for alpha values.
		/// </summary>
		/// <returns>true if alpha information was found; false otherwise.</returns>
		private bool scanForAlpha()
		{
			bool foundAlpha = false;
			scanningForAlpha = true;
			for (int x = 0; x < size.Width; x ++)
			{
				for (int y = 0; y < size.Height; y ++)
				{
					Color col = ReadPixel(x, y);
					// With the X8R8G8B8 format, the alpha byte is not real alpha, so this result
					// depends on whatever ends up in the unused byte.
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
		
		/// <summary>
		/// Reset entry point: it stores the size, clears HasAlpha and re-creates only the texture.
		/// The depth surface is left alone.
		/// </summary>
		internal void initRenderTarget(Size size, Device dev)
		{
			this.size = size;
			hasAlpha = false;
			
			this.dev = dev;
			createRenderTarget();
		}
		
		internal void destroyRenderTarget()
		{
			// Dispose must happen before the device resets, because Direct3D refuses to reset
			// while default-pool resources are still alive.
			texture.Dispose();
			texture = null;
		}
		
		internal void createRenderTarget()
		{
			// Render targets have to live in the default pool. That is why this texture is lost on
			// reset, unlike the managed image texture.
			texture = new Texture(dev, size.Width, size.Height, 0, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default);
		}
		
		private void createDepthSurface()
		{
			// D16 depth with no multisampling. It has to match the render target's padded size so
			// the two can be bound together.
			depthSurface = dev.CreateDepthStencilSurface(Size.Width, Size.Height, DepthFormat.D16,
				MultiSampleType.None, 0, false);
		}
		
		private void onBeforeReset(object sender, EventArgs e)
		{
			// Runs on DeviceLost, before the reset. Both default-pool objects are released here
			// and re-created in onAfterReset.
			depthSurface.Dispose();
			depthSurface = null;
			destroyRenderTarget();
		}
		
		private void onAfterReset(object sender, EventArgs e)
		{
			// The texture is rebuilt with the stored size and device, so it comes back with the
			// same dimensions. Earlier pixel contents are not restored.
			createRenderTarget();
			createDepthSurface();
		}
	}
}
