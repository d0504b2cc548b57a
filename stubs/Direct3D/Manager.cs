// Stand-in for Managed DirectX: Manager, which reports one adapter showing the primary screen's
// current mode (32-bit X8R8G8B8 at 60 Hz) and the standard modes that fit in it, and answers the
// format checks from that.
using System;
using System.Collections;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// A display mode.
	/// </summary>
	public struct DisplayMode
	{
		public int Width;
		public int Height;
		public int RefreshRate;
		public Format Format;
	}

	/// <summary>
	/// The display modes an adapter supports.
	/// </summary>
	public class DisplayModeCollection : IEnumerable
	{
		private ArrayList modes;

		internal DisplayModeCollection(ArrayList modes)
		{
			this.modes = modes;
		}

		public int Count
		{
			get { return modes.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return modes.GetEnumerator();
		}
	}

	/// <summary>
	/// The description of an adapter.
	/// </summary>
	public class AdapterDetails
	{
		public string Description
		{
			get { return "Software stand-in for Direct3D"; }
		}

		public Version DriverVersion
		{
			get { return new Version(1, 0); }
		}
	}

	/// <summary>
	/// One adapter: its current mode, supported modes and description.
	/// </summary>
	public class AdapterInformation
	{
		private static readonly int[,] standardSizes = {
			{640, 480}, {800, 600}, {1024, 768}, {1152, 864}, {1280, 720}, {1280, 960},
			{1280, 1024}, {1366, 768}, {1600, 900}, {1600, 1200}, {1680, 1050}, {1920, 1080},
			{1920, 1200}, {2560, 1440}, {2560, 1600}, {3840, 2160}};

		public DisplayMode CurrentDisplayMode
		{
			get
			{
				DisplayMode mode = new DisplayMode();
				System.Drawing.Size size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
				mode.Width = size.Width;
				mode.Height = size.Height;
				mode.RefreshRate = 60;
				mode.Format = Format.X8R8G8B8;
				return mode;
			}
		}

		public DisplayModeCollection SupportedDisplayModes
		{
			get
			{
				DisplayMode current = CurrentDisplayMode;
				ArrayList modes = new ArrayList();
				bool currentListed = false;
				for (int i = 0; i < standardSizes.GetLength(0); i++)
				{
					if (standardSizes[i, 0] > current.Width || standardSizes[i, 1] > current.Height) continue;
					DisplayMode mode = current;
					mode.Width = standardSizes[i, 0];
					mode.Height = standardSizes[i, 1];
					modes.Add(mode);
					if (mode.Width == current.Width && mode.Height == current.Height) currentListed = true;
				}
				if (!currentListed) modes.Add(current);
				return new DisplayModeCollection(modes);
			}
		}

		public AdapterDetails Information
		{
			get { return new AdapterDetails(); }
		}
	}

	/// <summary>
	/// The list of adapters: only adapter 0 exists.
	/// </summary>
	public class AdapterListCollection
	{
		public AdapterInformation this[int index]
		{
			get
			{
				if (index != 0) throw new ArgumentOutOfRangeException("index");
				return new AdapterInformation();
			}
		}
	}

	public struct DeviceCaps
	{
		/// <summary>
		/// False: vertices are transformed in software.
		/// </summary>
		public bool SupportsHardwareTransformAndLight
		{
			get { return false; }
		}
	}

	public struct RasterCaps
	{
		public bool SupportsScissorTest
		{
			get { return true; }
		}
	}

	/// <summary>
	/// What a device type can do.
	/// </summary>
	public struct Caps
	{
		public DeviceCaps DeviceCaps
		{
			get { return new DeviceCaps(); }
		}

		public RasterCaps RasterCaps
		{
			get { return new RasterCaps(); }
		}
	}

	/// <summary>
	/// Reports the adapters and checks formats against them.
	/// </summary>
	public static class Manager
	{
		public static AdapterListCollection Adapters
		{
			get { return new AdapterListCollection(); }
		}

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			return new Caps();
		}

		/// <summary>
		/// True when the adapter format is the 32-bit desktop format and the back buffer is 32-bit.
		/// </summary>
		public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat, Format backBufferFormat, bool windowed)
		{
			return adapter == 0 && displayFormat == Format.X8R8G8B8
				&& (backBufferFormat == Format.X8R8G8B8 || backBufferFormat == Format.A8R8G8B8);
		}

		/// <summary>
		/// True for a D16 depth stencil on the 32-bit desktop format.
		/// </summary>
		public static bool CheckDeviceFormat(int adapter, DeviceType deviceType, Format adapterFormat, Usage usage, ResourceType resourceType, DepthFormat checkFormat)
		{
			return adapter == 0 && adapterFormat == Format.X8R8G8B8 && checkFormat == DepthFormat.D16;
		}

		/// <summary>
		/// True when a D16 depth buffer can go with the given 32-bit render target.
		/// </summary>
		public static bool CheckDepthStencilMatch(int adapter, DeviceType deviceType, Format adapterFormat, Format renderTargetFormat, DepthFormat depthStencilFormat)
		{
			return adapter == 0 && adapterFormat == Format.X8R8G8B8
				&& (renderTargetFormat == Format.X8R8G8B8 || renderTargetFormat == Format.A8R8G8B8)
				&& depthStencilFormat == DepthFormat.D16;
		}
	}
}
