/*
 * Owns the patches in play for one round. Update moves every patch, merges colliding pairs, checks
 * the map edges and then runs the tie countdown, in that order. lastActiveFrame records the last
 * frame in which any patch actually moved, and a tie is declared once nothing has moved for long
 * enough. Clone makes a copy with no controlling players; because the copy is not
 * game.PatchManager, its merges and rotations play no sounds.
 */
using System;
using System.Collections;

namespace TalteLin.Tetrik
{
	internal class PatchManager : ICloneable
	{
		private Game game;
		private ArrayList patches = new ArrayList();
		private int lastActiveFrame = 0;

		public PatchManager(Game game)
		{
			this.game = game;
		}

		public void Reset()
		{
			patches.Clear();
		}

		public void Draw()
		{
			foreach (Patch p in patches)
			{
				p.Draw();
			}
		}

		public void Update()
		{
			foreach (Patch p in patches)
			{
				p.Update();
			}

			detectCollisions();

			foreach (Patch p in patches)
			{
				p.CheckOutOfBounds();
			}

			handleTiedGame();
		}

		public void SetPatchMoved()
		{
			lastActiveFrame = game.Runner.Frame;
		}


		public void AddPatch(Patch p)
		{
			// Points the patch at this manager, which its collision queries and split pieces then
			// use.
			p.PatchManager = this;
			patches.Add(p);
		}

		public Patch SpawnPatch(
			Player owner,
			Shape shape,
			int rot,
			int column,
			float y,
			float forceFactor)
		{
			// Top patches get a positive force and bottom patches a negative one. For example, a
			// CurrentForce of 2 and a factor of 0.5 give +1 or -1.
			float force;
			if (owner.Team == Team.Top)
			{
				force = game.State.CurrentForce * forceFactor;
			}
			else
			{
				force = -game.State.CurrentForce * forceFactor;
			}

			if (Math.Abs(force) < game.Rules.SmallestVelocity)
			{
				// Pushes a small force up to SmallestVelocity while keeping its sign. A force of
				// exactly 0 keeps a sign of 0 and stays 0.
				force = Math.Sign(force) * game.Rules.SmallestVelocity;
			}

			Patch patch = new Patch(
				game,
				this,
				owner,
				shape,
				rot,
				column,
				y,
				force,
				owner);

			// A spawn that would overlap an existing patch is refused, and the caller gets null.
			if (!patch.DetectCollision(game.Rules.PlacementTolerance))
			{
				AddPatch(patch);
				game.App.Squawker.PlaySound(game.Media.PatchSpawnSound);
				return patch;
			}

			game.App.Squawker.PlaySound(game.Media.PatchNoSpawnSound);
			return null;
		}

		/// <summary>
		/// Each patch tries to move up by its whole distance to the top, and its columns may limit
		/// that. The passes repeat until a full pass changes no Top, so patches settle one against
		/// another.
		/// </summary>
		public void FallUp()
		{
			bool cont = true;
			while (cont)
			{
				cont = false;
				foreach (Patch p in patches)
				{
					float oldTop = p.Top;
					p.MoveY(-p.Top);

					if (oldTop != p.Top)
					{
						cont = true;
					}
				}
			}
		}

		public void FallDown()
		{
			bool cont = true;
			while (cont)
			{
				cont = false;
				foreach (Patch p in patches)
				{
					float oldBottom = p.Bottom;
					// Mirrors FallUp toward the bottom edge, measured from each patch's Bottom.
					p.MoveY(game.Map.Size.Height - p.Bottom);

					if (oldBottom != p.Bottom)
					{
						cont = true;
					}
				}
			}
		}

		public Patch[] GetIntersectsWith(Patch patch)
		{
			ArrayList list = new ArrayList();
			foreach (Patch p in patches)
			{
				// The patch itself is excluded by reference, so it is never reported as
				// intersecting itself.
				if (p != patch && p.IntersectsWith(patch.ColLeft, patch.ColRight))
				{
					list.Add(p);
				}
			}

			return (Patch[])list.ToArray(typeof(Patch));
		}

		// Gets all patches that intersect the given range of columns.
		public Patch[] GetIntersectsWith(int colLeft, int colRight)
		{
			ArrayList list = new ArrayList();
			foreach (Patch p in patches)
			{
				if (p.IntersectsWith(colLeft, colRight))
				{
					list.Add(p);
				}
			}

			return (Patch[])list.ToArray(typeof(Patch));
		}

		// Gets all patches that contain the given column index.
		public Patch[] GetContainsColumn(int i)
		{
			ArrayList list = new ArrayList();
			foreach (Patch p in patches)
			{
				if (p.HasColumn(i))
				{
					list.Add(p);
				}
			}

			return (Patch[])list.ToArray(typeof(Patch));
		}

		public bool HasBlock(int col, float top, float bottom, Patch ignore)
		{
			foreach (Patch p in patches)
			{
				if (p != ignore && p.HasBlock(col, top, bottom))
				{
					return true;
				}
			}
			return false;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public PatchManager Clone()
		{
			PatchManager pm = new PatchManager(game);
			pm.lastActiveFrame = lastActiveFrame;
			foreach (Patch p in patches)
			{
				Patch clone = p.Clone();
				// The copies are released from player control.
				clone.ControllingPlayer = null;

				pm.AddPatch(clone);
			}

			return pm;
		}

		public Patch[] Patches
		{
			get { return (Patch[])patches.ToArray(typeof(Patch)); }
		}

		private void detectCollisions()
		{
			bool collided;
			do
			{
				collided = false;
				// After each merge the scan restarts, because two patches were removed and the
				// merged one was appended, which shifts the indices.
				for (int i = 0; i < patches.Count && !collided; i++)
				{
					for (int j = i + 1; j < patches.Count && !collided; j++)
					{
						Patch p1 = (Patch)patches[i];
						Patch p2 = (Patch)patches[j];

						if (p1.CollidedWith(p2, game.Rules.CollisionTolerance))
						{
							if (p1.ControllingPlayer != null)
							{
								p1.ControllingPlayer.ReleaseControlledPatch();
							}
							if (p2.ControllingPlayer != null)
							{
								p2.ControllingPlayer.ReleaseControlledPatch();
							}

							patches.Remove(p1);
							patches.Remove(p2);

							// Merging with p1 first means the new patch takes p1's y and center.
							// Row completions run immediately, and any split pieces are appended
							// to this list.
							Patch p = new Patch(game, this, p1, p2);
							p.PerformRowCompletions();

							patches.Add(p);

							if (game.PatchManager == this)
							{
								game.App.Squawker.PlaySound(game.Media.CollisionSound);
							}

							collided = true;
						}
					}
				}
			}
			while (collided);
		}

		private void handleTiedGame()
		{
			if (game.Runner.Frame >= lastActiveFrame + game.Rules.TieWaitFrames &&
				patches.Count > 0)
			{
				// For example, with TieWaitFrames W = 100, TieCountdownFrames C = 300,
				// lastActiveFrame = 0 and 1000 / UpdateInterval = 100: frame 100 shows 3, frame
				// 301 shows 1, and frame 400 reaches delta = 300 and declares the tie. Any
				// movement resets lastActiveFrame and restarts the wait.
				int delta = game.Runner.Frame - game.Rules.TieWaitFrames;

				if (delta >= lastActiveFrame + game.Rules.TieCountdownFrames)
				{
					// Tied game!
					game.MegaText.Text = "";
					game.SetTie();
				}
				else
				{
					game.MegaText.Text = (
						(
							lastActiveFrame - delta +
							game.Rules.TieCountdownFrames - 1)
						/ (1000 / game.App.Controller.UpdateInterval) + 1).ToString();
				}
			}
			else
			{
				game.MegaText.Text = "";
			}
		}
	}
}
