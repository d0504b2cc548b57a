/*
 * Drives a computer-controlled player by choosing a target column and rotation, then steering the
 * current shape there one step per tick. getNextTarget copies the board and lets the copy settle
 * toward the far side. It then scores every in-bounds column for all four rotations with getScore,
 * whose weighted terms come from the AIData tuning. Each of the three getters that Player.Input
 * calls runs the search first when no target is held. Once the shape is aligned and the force bar
 * reaches the release threshold, the patch spawns; it is let go on the following input, which
 * starts a new search.
 */
using System;
using System.Drawing;
using TalteLin.Halfling.Time;
using TalteLin.Utilities;

namespace TalteLin.Tetrik
{
	internal class AIPlayer : Player
	{
		/// <summary>
		/// Tuning for the chosen difficulty; the move and turn intervals and every weight summed in
		/// getScore come from here.
		/// </summary>
		private AIData data;
		private Ticker movementTicker;
		private Ticker rotationTicker;
		private int targetColumn;
		private int targetRot;
		/// <summary>
		/// Floor score for a placement that collides on the live board; it also seeds the search,
		/// so any non-colliding placement outscores it.
		/// </summary>
		private int minPoints = -8388608;
		/// <summary>
		/// True while targetColumn and targetRot hold a chosen placement; cleared on release or on
		/// a blocked spawn, so the next getter call searches again.
		/// </summary>
		private bool targetted = false;

		public AIPlayer(Game game, Color color, Team team, int initColumn, AIData data)
			: base(game, color, team, initColumn)
		{
			this.data = data;
			Reset();
		}

		public override void Reset()
		{
			base.Reset();

			// The AI moves and turns at fixed intervals with no initial delay, counted in frames.
			movementTicker = new Ticker(game.Runner, data.MoveInterval, data.MoveInterval);
			rotationTicker = new Ticker(game.Runner, data.RotationInterval, data.RotationInterval);
			targetted = false;
		}

		protected override int getPositionChange()
		{
			if(!targetted)
			{
				getNextTarget();
			}
			if(movementTicker.Tick())
			{
				// Steps one column per tick toward the target, and returns 0 once it is reached.
				return Math.Sign(targetColumn - this.CurrentColumn);
			}
			return 0;
		}

		protected override int getRotationChange()
		{
			if(!targetted)
			{
				getNextTarget();
			}
			if(rotationTicker.Tick())
			{
				// A difference of 3 is one step the other way round; for example, target 3 from
				// current 0 returns -1, which Player.boundRot wraps to 3.
				if(Math.Abs(targetRot - this.CurrentRotation) != 3)
				{
					return Math.Sign(targetRot - this.CurrentRotation);
				}
				return -Math.Sign(targetRot - this.CurrentRotation);
			}
			return 0;
		}

		protected override bool getSpawnPatch()
		{
			if(!targetted)
			{
				getNextTarget();
			}
			// Spawns only when fully aligned and charged. The test patch at the placement height
			// must also fit within the placement tolerance on the live board.
			if(CurrentColumn == targetColumn && CurrentRotation == targetRot && getForceFactor() >= data.ReleaseThreshold)
			{
				Patch patchTest = createTestPatch(game.PatchManager, targetColumn, targetRot);
				if(!patchTest.DetectCollision(game.Rules.PlacementTolerance))
				{
					return true;
				}
				// The chosen spot is blocked now, so the next call picks a new target rather than
				// waiting on this one.
				targetted = false;
			}
			return false;
		}

		protected override bool getReleasePatch()
		{
			// Always lets go on the first input after spawning, so the AI never steers a patch
			// once it is in flight.
			targetted = false;
			return true;
		}

		protected override void onPatchReleased()
		{
			getNextTarget();
		}

		private void getNextTarget()
		{
			int bestRot = 0;
			// Fallback if no candidate beats minPoints: rotation 0 at the leftmost legal column.
			int bestCol = boundColumn(0, bestRot);
			int bestPoints = minPoints;
			// Scoring runs on a settled copy, so the search never moves the real patches.
			PatchManager settledManager = game.PatchManager.Clone();
			if(Team == Team.Top)
			{
				settledManager.FallDown();
			}
			else
			{
				settledManager.FallUp();
			}
		
			for(int r = 0; r < 4; ++r)
			{
				int firstCol = boundColumn(0, r);
				int lastCol = boundColumn(game.Map.Columns - 1, r);

				for(int c = firstCol; c <= lastCol; ++c)
				{
					int curPoints = getScore(settledManager, c, r);
					// Strict comparison keeps the first of equal scores, so lower rotations and
					// left columns win ties.
					if(curPoints > bestPoints)
					{
						bestRot = r;
						bestCol = c;
						bestPoints = curPoints;
					}
				}
			}

			targetColumn = bestCol;
			targetRot = bestRot;
			targetted = true;
		}

		private int getScore(PatchManager pm, int col, int rot)
		{
			int points = 0;

			Patch patchTest = createTestPatch(pm, col, rot);
			Patch livePatchTest = createTestPatch(game.PatchManager, col, rot);
			if(livePatchTest.DetectCollision(0.0F))
			{
				// Colliding spots still rank by distance, so the least bad one is preferred when
				// nothing fits.
				return minPoints + getDistancePoints(col);
			}
			else if(Team == Team.Top)
			{
				// Shifts the test patch by the full gap to the far map edge: down for the top
				// team, up for the bottom team.
				patchTest.MoveY(game.Map.Size.Height - patchTest.Bottom);
			}
			else
			{
				patchTest.MoveY(-patchTest.Top);
			}


			points += getHeightPoints(patchTest);
			points += getOpenAirPoints(pm, patchTest);
			points += getDistancePoints(col);
			points += getWallPoints(patchTest);
			points += getThreatPoints(livePatchTest);
			points += getRandomPoints();

			return points;
		}

		private int getHeightPoints(Patch p)
		{
			if(Team == Team.Top)
			{
				// Rewards depth from the team's own edge. For a top patch spanning 560 to 600, the
				// midpoint is 580, so it scores 580 × HeightPoints.
				return (int) ((p.Top + p.Bottom) / 2.0F * data.HeightPoints);
			}
			else
			{
				return (int) ((game.Map.Size.Height - (p.Top + p.Bottom) / 2.0F) * data.HeightPoints);
			}
		}

		private int getOpenAirPoints(PatchManager pm, Patch p)
		{
			int points = 0;

			foreach(Column c in p.Columns)
			{
				// Columns already touching the far edge have no gap behind them to check.
				if(Team == Team.Top && c.Bottom >= game.Map.Size.Height - 1.0F)
				{
					continue;
				}
				else if(c.Top <= 0.0F)
				{
					continue;
				}

				float open;
				if(Team == Team.Top)
				{
					open = c.Bottom + 1.0F;
				}
				else
				{
					open = c.Top - 1.0F;
				}
				// Probes 1 unit past the column's far end, ignoring the patch itself; a free cell
				// there scores FirstOpenAirPoints, and one more block height scores
				// SecondOpenAirPoints.
				if(!pm.HasBlock(c.Index, open, open, p))
				{
					points += data.FirstOpenAirPoints;
					if(Team == Team.Top && open + game.Rules.BlockSize.Height >= game.Map.Size.Height - 1.0F)
					{
						continue;
					}
					else if(open - game.Rules.BlockSize.Height < 0.0F)
					{
						continue;
					}

					if(Team == Team.Top)
					{
						open += game.Rules.BlockSize.Height;
					}
					else
					{
						open -= game.Rules.BlockSize.Height;
					}
					if(!pm.HasBlock(c.Index, open, open, p))
					{
						points += data.SecondOpenAirPoints;
					}
				}
			}

			return points;
		}

		private int getDistancePoints(int col)
		{
			return Math.Abs(col - this.CurrentColumn) * data.DistancePoints;
		}

		private int getWallPoints(Patch p)
		{
			// Applied once when either outer column of the patch touches a side wall.
			if(p.ColLeft == 0 || p.ColRight == game.Map.Columns - 1)
			{
				return data.WallPoints;
			}
			return 0;
		}

		private int getThreatPoints(Patch p)
		{
			// Only live patches overlapping this column span count toward the threat.
			Patch[] patches = game.PatchManager.GetIntersectsWith(p.ColLeft, p.ColRight);

			float verticalForce = 0.0F;
			foreach(Patch patch in patches)
			{
				verticalForce += patch.LastVelocity;
			}

			if(Team == Team.Top && verticalForce < 0.0F)
			{
				// Scales incoming velocity by the current force. For example, a velocity sum of -2
				// with force 4 and ThreatPoints 100 gives 50.
				return (int) (-verticalForce / game.State.CurrentForce * data.ThreatPoints);
			}
			else if(Team == Team.Bottom && verticalForce > 0.0F)
			{
				return (int) (verticalForce / game.State.CurrentForce * data.ThreatPoints);
			}
			return 0;
		}

		private int getRandomPoints()
		{
			// Random jitter, so equal placements do not always resolve the same way.
			return Rand.Default.Roll(0, data.MaxRandomPoints);
		}
	}
}
