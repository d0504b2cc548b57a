// Stand-in for Managed DirectX: GraphicsStream, the view of locked resource memory (a texture's
// pixels or a vertex buffer's bytes) that callers write through its raw pointer.
using System;

namespace Microsoft.DirectX
{
	/// <summary>
	/// Locked memory of a resource, exposed as a pointer.
	/// </summary>
	public class GraphicsStream
	{
		private IntPtr data;

		internal GraphicsStream(IntPtr data)
		{
			this.data = data;
		}

		/// <summary>
		/// The start of the locked memory.
		/// </summary>
		public unsafe void* InternalDataPointer
		{
			get { return (void*)data; }
		}
	}
}
