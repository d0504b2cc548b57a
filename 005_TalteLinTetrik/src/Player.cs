/*
 * Holds the per-player state and frame logic shared by human and computer players. Input runs each
 * frame. Without a patch in control, it rotates, moves and may spawn the current shape at the
 * team's edge with the charge of the force bar. With a patch in control, it steers that patch and
 * releases it on request, which picks a new shape. Subclasses supply the four requests and may
 * react to release through onPatchReleased.
 */
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Utilities;

namespace TalteLin.Tetrik
{
	internal abstract class Player
	{
		private const float barWidth = 36.0F;
		private const float barHeight = 9.0F;
		private const float barSpacing = 4.0F;
		private const float barBorderLeft = 1.0F;
		private const float barBorderRight = 1.0F;
		private const float barBorderTop = 1.0F;
		private const float barBorderBottom = 1.0F;

		protected Game game;
		private Color color;
		private Team team;

		private int initColumn;
		private int curColumn;
		private int curRot;
		/// <summary>
		/// The bar blends from this white at empty toward the player colour at full.
		/// </summary>
		private readonly Color barBaseColor = Color.White;
		private readonly Color barBorderColor = Color.Black;
		private Shape curShape;
		/// <summary>
		/// Runner frame at which the force bar started charging; reset on Reset and after each
		/// successful spawn.
		/// </summary>
		private int buildupBeginTime;
		/// <summary>
		/// Patch this player is steering, or null while aiming the next shape.
		/// </summary>
		private Patch controlledPatch;

		public Player(Game game, Color color, Team team, int initColumn)
		{
			this.game = game;
			this.color = color;
			this.team = team;
			this.initColumn = initColumn;

			curColumn = initColumn;
		}

		public virtual void Reset()
		{
			controlledPatch = null;
			curColumn = initColumn;
			buildupBeginTime = game.Runner.Frame;
			getNextShape();
		}

		public void Draw()
		{
			if(controlledPatch == null)
			{
				// While aiming, the preview shape is drawn at the spawn height.
				curShape.Draw(curColumn, getPlacementY(), curRot, color);
			}
			drawBar();
		}

		public void Input()
		{
			if(controlledPatch == null)
			{
				int rotChange = getRotationChange();
				// Rotation is applied before the column, because boundColumn depends on the new
				// rotation.
				curRot = boundRot(curRot + rotChange);
				if(rotChange != 0)
				{
					game.App.Squawker.PlaySound(game.Media.RotateSound);
				}

				int colChange = getPositionChange();
				curColumn = boundColumn(curColumn + colChange, curRot);

				if(getSpawnPatch())
				{
					spawnPatch();
				}
			}
			else
			{
				controlledPatch.Rotate(getRotationChange());
				controlledPatch.MoveColumn(getPositionChange());
				// While steering, curColumn follows the patch centre so the bar tracks it; curRot
				// is left unchanged.
				curColumn = boundColumn((int) controlledPatch.Center.X, curRot);
				
				if(getReleasePatch())
				{
					releasePatch();
				}
			}
		}

		public void ReleaseControlledPatch()
		{
			releasePatch();
		}

		protected abstract int getPositionChange();
		protected abstract int getRotationChange();
		protected abstract bool getSpawnPatch();
		protected abstract bool getReleasePatch();

		public Color Color
		{
			get
			{
				return color;
			}
		}

		public Team Team
		{
			get
			{
				return team;
			}
		}

		public int CurrentColumn
		{
			get
			{
				return curColumn;
			}
		}

		public int CurrentRotation
		{
			get
			{
				return curRot;
			}
		}

		public void drawBar()
		{
			float fillPortion = getForceFactor();
			float emptyPortion = 1.0F - fillPortion;

			RectF outsideRect = new RectF();
			outsideRect.Width = barWidth;
			// Centres the bar over the current column's cell.
			outsideRect.X = curColumn * game.Rules.BlockSize.Width + game.Rules.BlockSize.Width / 2 - barWidth / 2;

			if(team == Team.Top)
			{
				outsideRect.Top = barSpacing;
				outsideRect.Bottom = barSpacing + barHeight;
			}
			else
			{
				outsideRect.Top = game.Map.Size.Height - barSpacing - barHeight;
				outsideRect.Bottom = game.Map.Size.Height - barSpacing;
			}

			RectF insideRect = new RectF();
			insideRect.X = outsideRect.Left + barBorderLeft;
			// The fill width is the inner width times the charge; for example, 34 × 0.5 = 17.
			insideRect.Width = (barWidth - barBorderLeft - barBorderRight) * fillPortion;
			insideRect.Top = outsideRect.Top + barBorderTop;
			insideRect.Bottom = outsideRect.Bottom - barBorderBottom;

			game.App.Renderer.DrawQuad(outsideRect, null, barBorderColor, Matrix.Identity);

			// Linear blend; at a charge of 0.25 with R = 200, the result is 255 × 0.75 + 200 ×
			// 0.25 = 241.
			int r = (int) (barBaseColor.R * emptyPortion + color.R * fillPortion);
			int g = (int) (barBaseColor.G * emptyPortion + color.G * fillPortion);
			int b = (int) (barBaseColor.B * emptyPortion + color.B * fillPortion);
			Color insideColor = Color.FromArgb(r, g, b);

			game.App.Renderer.DrawQuad(insideRect, null, insideColor, Matrix.Identity);
		}

		private float getPlacementY()
		{
			if(team == Team.Top)
			{
				return 0;
			}

			// Bottom-team shapes start so that their lowest block sits on the map's bottom edge.
			return game.Map.Size.Height - curShape.GetHeight(curRot) * game.Rules.BlockSize.Height;
		}

		private void spawnPatch()
		{
			controlledPatch = game.PatchManager.SpawnPatch(this, curShape, curRot, curColumn, getPlacementY(), getForceFactor());
			// SpawnPatch can return null; the charge then keeps building and the player stays in
			// aiming mode.
			if(controlledPatch != null)
			{
				buildupBeginTime = game.Runner.Frame;
			}
		}

		private void releasePatch()
		{
			// Detaches this player from the patch before dropping the reference, then prepares the
			// next shape.
			controlledPatch.ControllingPlayer = null;
			controlledPatch = null;
			getNextShape();
			onPatchReleased();
		}

		private void getNextShape()
		{
			// Picks a shape at random; the new shape's width may differ, so the column is clamped
			// again below.
			curShape = game.Rules.Shapes[Rand.Default.Roll(0, game.Rules.Shapes.Length - 1)];
			assignRot();
			curColumn = boundColumn(curColumn, curRot);
		}

		private void assignRot()
		{
			if(team == Team.Top)
			{
				// Top shapes start in rotation 2 and bottom shapes in rotation 0.
				curRot = 2;
			}
			else
			{
				curRot = 0;
			}
		}

		protected float getForceFactor()
		{
			// Charge counts the current frame. With a ForceBuildupTime of 60 and 29 frames
			// elapsed, (29 + 1) / 60 = 0.5; it is capped at 1.
			float ret = (game.Runner.Frame + 1 - buildupBeginTime) / (float) game.ForceBuildupTime;
			if(ret > 1.0F)
			{
				ret = 1.0F;
			}

			return ret;
		}

		protected int boundColumn(int col, int rot)
		{
			// Clamps so that the column plus the shape offset stays in 0 to Columns − width. With
			// 10 columns, width 3 and offset 1, col 9 becomes 6.
			if(col + curShape.GetColumnOffset(rot) < 0)
			{
				col = -curShape.GetColumnOffset(rot);
			}
			else if(col + curShape.GetColumnOffset(rot) > game.Map.Columns - curShape.GetWidth(rot))
			{
				col = game.Map.Columns - curShape.GetWidth(rot) - curShape.GetColumnOffset(rot);
			}

			return col;
		}

		protected int boundRot(int rot)
		{
			// Wraps any rotation into 0 to 3; -1 becomes 3 and 5 becomes 1.
			for(; rot < 0; rot += 4) { }
			for(; rot > 3; rot -= 4) { }

			return rot;
		}

		protected Patch createTestPatch(PatchManager pm, int col, int rot)
		{
			// Builds a patch of the current shape at the spawn height in the given manager, for
			// AIPlayer's collision and score tests.
			return new Patch(game, pm, this, curShape, rot, col, getPlacementY(), 0, null);
		}

		protected virtual void onPatchReleased()
		{
		}
	}
}
