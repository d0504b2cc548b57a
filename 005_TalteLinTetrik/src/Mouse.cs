/*
 * Reads player actions from the mouse. Horizontal motion accumulates into whole-column moves, the
 * right and middle buttons turn, and the left button spawns and releases.
 */
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Time;

namespace TalteLin.Tetrik
{
	internal class Mouse : InputMethod
	{
		private const int initTickInterval = 150;
		private const int normTickInterval = 50;

		private Game game;
		private Ticker rotationTicker;

		int totalMovement = 0;

		public Mouse(Game game)
		{
			this.game = game;
			rotationTicker = new Ticker(game.App.Timer, Mouse.initTickInterval, Mouse.normTickInterval);
		}

		public override int GetPositionChange()
		{
			totalMovement += game.App.Mouse.RelativePos.X;
			// Converts accumulated pixels to columns and keeps the remainder. With a block width
			// of 32, 75 gives 2 columns and keeps 11; -40 gives -1 and keeps -8, because division
			// truncates toward zero.
			int colChange = totalMovement / (int) game.Rules.BlockSize.Width;
			totalMovement %= (int) game.Rules.BlockSize.Width;
			return colChange;
		}

		public override int GetRotationChange()
		{
			// Right gives +1 like the keyboard's clockwise key, and middle gives -1; holding a
			// button repeats on the ticker.
			if(game.App.Mouse.ButtonDown(MouseButton.Right))
			{
				if(rotationTicker.Tick())
				{
					return 1;
				}
				return 0;
			}
			else if(game.App.Mouse.ButtonDown(MouseButton.Middle))
			{
				if(rotationTicker.Tick())
				{
					return -1;
				}
				return 0;
			}

			rotationTicker.Reset();
			return 0;
		}

		public override bool GetSpawnPatch()
		{
			return game.App.Mouse.ButtonPressed(MouseButton.Left);
		}

		public override bool GetReleasePatch()
		{
			return game.App.Mouse.ButtonReleased(MouseButton.Left);
		}
	}
}
