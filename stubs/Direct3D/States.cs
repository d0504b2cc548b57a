// Stand-in for Managed DirectX: the render states, texture stage states and transforms a Device
// keeps; its draws read them (alpha test and blend, scissor, z buffer, texture transform).
using System;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>
	/// The render states of a device.
	/// </summary>
	public class RenderStateManager
	{
		public bool ZBufferWriteEnable = true;
		public bool ZBufferEnable;
		public bool Lighting = true;
		public bool AlphaTestEnable;
		public int ReferenceAlpha;
		public Compare AlphaFunction;
		public bool AlphaBlendEnable;
		public Blend SourceBlend;
		public Blend DestinationBlend;
		public BlendOperation BlendOperation = BlendOperation.Add;
		public bool ScissorTestEnable;
		public bool PointSpriteEnable;
	}

	/// <summary>
	/// The states of one texture stage.
	/// </summary>
	public class TextureState
	{
		public TextureArgument AlphaArgument1;
		public TextureArgument AlphaArgument2;
		public TextureOperation AlphaOperation;
		public TextureTransform TextureTransform;
	}

	/// <summary>
	/// The texture stages of a device.
	/// </summary>
	public class TextureStateManagerCollection
	{
		private TextureState[] stages = new TextureState[8];

		internal TextureStateManagerCollection()
		{
			for (int i = 0; i < stages.Length; i++) stages[i] = new TextureState();
		}

		public TextureState this[int index]
		{
			get { return stages[index]; }
		}
	}

	/// <summary>
	/// The transforms of a device.
	/// </summary>
	public class Transforms
	{
		public Matrix World = Matrix.Identity;
		public Matrix View = Matrix.Identity;
		public Matrix Projection = Matrix.Identity;
		public Matrix Texture0 = Matrix.Identity;
	}
}
