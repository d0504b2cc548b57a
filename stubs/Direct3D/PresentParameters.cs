// Stand-in for Managed DirectX: PresentParameters (how a device presents; the stand-in reads the
// back buffer size and window from it) and Viewport (where projected points land).
using System;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// Presentation settings of a device.
	/// </summary>
	public class PresentParameters
	{
		public DepthFormat AutoDepthStencilFormat;
		public int BackBufferCount;
		public Format BackBufferFormat;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public IntPtr DeviceWindowHandle;
		public bool EnableAutoDepthStencil;
		public bool ForceNoMultiThreadedFlag;
		public int FullScreenRefreshRateInHz;
		public MultiSampleType MultiSample;
		public int MultiSampleQuality;
		public PresentInterval PresentationInterval;
		public PresentFlag PresentFlag;
		public SwapEffect SwapEffect;
		public bool Windowed;
	}

	/// <summary>
	/// The render target area that projected coordinates (-1..1) map to, y downwards.
	/// </summary>
	public struct Viewport
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public float MinZ;
		public float MaxZ;
	}
}
