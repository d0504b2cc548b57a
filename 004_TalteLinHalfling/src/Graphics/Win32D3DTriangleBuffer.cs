using System;
using TalteLin.Halfling;
using TalteLin.Halfling.Graphics;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace TalteLin.Halfling.Graphics
{
	/// <summary>
	/// Triangle storage in a managed vertex buffer of three vertices per triangle. A size of zero
	/// means no buffer exists, and locking does nothing.
	/// </summary>
	public class Win32D3DTriangleBuffer : TriangleBuffer
	{
		private Microsoft.DirectX.Direct3D.VertexBuffer vBuffer;
		private bool locked = false;
		private int size;
		private Win32D3DDisplay dis;
		private Microsoft.DirectX.Direct3D.Device dev;
		private Microsoft.DirectX.GraphicsStream gs;

		public Win32D3DTriangleBuffer(int size, Win32D3DDisplay dis)
		{
			this.size = size;
			this.dis = dis;
			dev = dis.Device;
			createBuffer();
		}

		public void PrepareForRendering()
		{
			// The vertex buffer has to be unlocked before it can be drawn, so this runs ahead of
			// each render.
			if (locked) unlockBuf();
		}

		/// <summary>
		/// Writes a triangle into the buffer at a particular index.
		/// </summary>
		/// <param name="index">Index of triangle</param>
		/// <param name="tri">Triangle to write</param>
		public override void WriteTriangle(int index, Triangle tri)
		{
			if (!locked) lockBuf();

			unsafe
			{
				((Triangle*)gs.InternalDataPointer)[index] = tri;
			}
		}

		/// <summary>
		/// Reads a triangle from the buffer at a particular index.
		/// </summary>
		/// <param name="index">Index of triangle</param>
		/// <returns>Triangle read</returns>
		public override Triangle ReadTriangle(int index)
		{
			if (!locked) lockBuf();

			unsafe
			{
				return ((Triangle*)gs.InternalDataPointer)[index];
			}
		}

		/// <summary>
		/// Gets or sets the size of this TriangleBuffer in triangle length.
		/// </summary>
		public override int Size
		{
			get
			{
				return size;
			}
			set
			{
				// The old contents are copied out while the old buffer still exists. Reading them
				// locks it, and disposing it afterwards discards that lock.
				Triangle[] tris = new Triangle[size];
				for (int i = 0; i < size; i ++)
				{
					tris[i] = ReadTriangle(i);
				}

				if (vBuffer != null) vBuffer.Dispose();
				vBuffer = null;
				size = value;
				createBuffer();

				// Copies back only as many triangles as fit. Growing leaves the new slots unset,
				// and shrinking drops the tail: going from 10 to 4 keeps triangles 0 to 3.
				for (int i = 0; i < size && i < tris.Length; i ++)
				{
					WriteTriangle(i, tris[i]);
				}
			}
		}

		public Microsoft.DirectX.Direct3D.VertexBuffer VertexBuffer
		{
			get
			{
				return vBuffer;
			}
		}

		private void lockBuf()
		{
			// With no buffer there is nothing to lock, so locked stays false and every access
			// calls this again.
			if (size == 0) return;
			// An offset of 0 and a size of 0 lock the whole buffer.
			gs = vBuffer.Lock(0, 0, LockFlags.None);
			locked = true;
		}

		private void unlockBuf()
		{
			if (size == 0) return;
			// The stream is dropped before Unlock so that no pointer into the unlocked memory
			// stays in a field.
			gs = null;
			vBuffer.Unlock();
			locked = false;
		}

		private void createBuffer()
		{
			if (size > 0)
			{
				// Vertex count is size * 3. The format flags must match the Vertex struct layout
				// that WriteTriangle writes through raw pointers.
				vBuffer = new Microsoft.DirectX.Direct3D.VertexBuffer(typeof(Vertex), size * 3, dev, 0, VertexFormats.Diffuse | VertexFormats.Texture1 | VertexFormats.Position, Pool.Managed);
			}
			// A new buffer starts out unlocked. Resetting the flag here stops a stale lock state
			// from carrying over from a disposed buffer.
			locked = false;
		}
	}
}
