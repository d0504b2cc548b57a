// Stand-in for Managed DirectX: the Direct3D enumerations and exceptions, holding the values the
// engine names.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum Format { R8G8B8 = 20, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23, X1R5G5B5 = 24, R3G3B2 = 27, A2B10G10R10 = 31, A16B16G16R16 = 36 }
	public enum DepthFormat { D16 = 80 }
	public enum DeviceType { Hardware = 1 }
	[Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40, MultiThreaded = 0x4 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	public enum PrimitiveType { LineList = 2, TriangleList = 4 }
	public enum Pool { Default = 0, Managed = 1, SystemMemory = 2, Scratch = 3 }
	public enum ImageFileFormat { Bmp = 0 }
	public enum MultiSampleType { None = 0 }
	public enum PresentInterval { One = 1, Immediate = unchecked((int)0x80000000) }
	[Flags] public enum PresentFlag { None = 0 }
	public enum SwapEffect { Copy = 3 }
	[Flags] public enum Usage { RenderTarget = 1, DepthStencil = 2 }
	public enum ResourceType { Surface = 1 }
	public enum Compare { Greater = 5 }
	public enum Blend { SourceAlpha = 5, InvSourceAlpha = 6 }
	public enum BlendOperation { Add = 1 }
	public enum TextureArgument { Diffuse = 0, TextureColor = 2 }
	public enum TextureOperation { Modulate = 4 }
	public enum TextureTransform { Count2 = 2 }
	[Flags] public enum VertexFormats { Position = 2, Diffuse = 0x40, Texture1 = 0x100 }
	[Flags] public enum LockFlags { None = 0 }

	/// <summary>
	/// Thrown when the device is lost and cannot be reset yet.
	/// </summary>
	public class DeviceLostException : Exception
	{
	}

	/// <summary>
	/// Thrown when the device is lost and can be reset now.
	/// </summary>
	public class DeviceNotResetException : Exception
	{
	}
}
