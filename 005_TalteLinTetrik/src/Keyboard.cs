/*
 * Reads player actions from the keyboard through rebindable keys that default to the arrows, left
 * Shift, left Control and Space. Moves and turns repeat while their keys are held, paced by
 * tickers on the application timer. Pressing the release key asks to spawn a patch, and letting it
 * go asks to release it.
 */
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Time;

namespace TalteLin.Tetrik
{
	internal class Keyboard : InputMethod
	{
		/// <summary>
		/// The first repeat waits this long on the app timer; later repeats use normTickInterval.
		/// </summary>
		private const int initTickInterval = 150;
		private const int normTickInterval = 50;

		private Game game;
		private Ticker movementTicker;
		private Ticker rotationTicker;

		private Key keyLeft = Key.Left;
		private Key keyRight = Key.Right;
		private Key keyRotateClockwise = Key.LeftShift;
		private Key keyRotateCounterClockwise = Key.LeftControl;
		private Key keyRelease = Key.Space;

		public Keyboard(Game game)
		{
			this.game = game;
			movementTicker = new Ticker(game.App.Timer, Keyboard.initTickInterval, Keyboard.normTickInterval);
			rotationTicker = new Ticker(game.App.Timer, Keyboard.initTickInterval, Keyboard.normTickInterval);
		}

		public override int GetPositionChange()
		{
			// Left is checked first, so holding both directions moves left.
			if(game.App.Keyboard.KeyDown(keyLeft))
			{
				if(movementTicker.Tick())
				{
					return -1;
				}
				return 0;
			}
			else if(game.App.Keyboard.KeyDown(keyRight))
			{
				if(movementTicker.Tick())
				{
					return 1;
				}
				return 0;
			}

			// With no direction held, the ticker restarts, so the next press waits the initial
			// interval again.
			movementTicker.Reset();
			return 0;
		}

		public override int GetRotationChange()
		{
			if(game.App.Keyboard.KeyDown(keyRotateClockwise))
			{
				if(rotationTicker.Tick())
				{
					return 1;
				}
				return 0;
			}
			else if(game.App.Keyboard.KeyDown(keyRotateCounterClockwise))
			{
				if(rotationTicker.Tick())
				{
					return -1;
				}
				return 0;
			}

			// Same restart for rotation once neither turn key is held.
			rotationTicker.Reset();
			return 0;
		}

		public override bool GetSpawnPatch()
		{
			// Pressing and later releasing the same key spawns a patch and then lets it go.
			return game.App.Keyboard.KeyPressed(keyRelease);
		}

		public override bool GetReleasePatch()
		{
			return game.App.Keyboard.KeyReleased(keyRelease);
		}

		public Key KeyMoveLeft
		{
			set
			{
				keyLeft = value;
			}
			get
			{
				return keyLeft;
			}
		}

		public Key KeyMoveRight
		{
			set
			{
				keyRight = value;
			}
			get
			{
				return keyRight;
			}
		}

		public Key KeyRotateClockwise
		{
			set
			{
				keyRotateClockwise = value;
			}
			get
			{
				return keyRotateClockwise;
			}
		}

		public Key KeyRotateCounterClockwise
		{
			set
			{
				keyRotateCounterClockwise = value;
			}
			get
			{
				return keyRotateCounterClockwise;
			}
		}

		public Key KeyRelease
		{
			set
			{
				keyRelease = value;
			}
			get
			{
				return keyRelease;
			}
		}
	}
}
