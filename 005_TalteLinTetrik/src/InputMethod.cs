/*
 * Abstract source of per-frame movement, rotation, spawn and release requests for a player.
 */
namespace TalteLin.Tetrik
{
	internal abstract class InputMethod
	{
		protected InputMethod()
		{
		}

		public abstract int GetPositionChange();

		public abstract int GetRotationChange();

		public abstract bool GetSpawnPatch();

		public abstract bool GetReleasePatch();
	}
}
