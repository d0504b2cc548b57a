/*
 * Models a rigid group of blocks that moves vertically as one. Blocks are stored per column in a
 * Hashtable keyed by column index, with cached column and row bounds in grid units measured from
 * the pixel offset y. Each update moves the patch by the average force of its blocks, limited by
 * its columns. Completed single-team rows are vaporized, and the remaining blocks are split by
 * flood fill into connected pieces; extra pieces are registered with the PatchManager as new
 * patches. Horizontal moves and rotations first check the map edges and the other patches, then
 * remove and re-add every block. Sounds and particles play only when pm is the game's live
 * manager, so copies held by other managers stay silent.
 */
using System;
using System.Drawing;
using System.Collections;
using TalteLin.Halfling.Interpolation;

namespace TalteLin.Tetrik
{
	internal class Patch : ICloneable, IComparable
	{
		private Game game;
		private PatchManager pm;
		private Player controllingPlayer;
		/// <summary>
		/// This is the pixel offset of grid row 0. Row r spans y + r*BlockSize.Height up to y +
		/// (r+1)*BlockSize.Height.
		/// </summary>
		private TerpFloat y;
		/// <summary>
		/// This is the rotation pivot in grid units (column, row). MoveColumn shifts it along with
		/// the blocks.
		/// </summary>
		private PointF center;
		private float lastVel = 0f;
		private Hashtable columns = new Hashtable();
		/// <summary>
		/// The count is kept by afterAddBlock and removeBlock, and Update and DistributeForce
		/// divide by it.
		/// </summary>
		private int totalBlocks = 0;
		/// <summary>
		/// The bounds start at the opposite extremes so that the first block added sets all four of
		/// them.
		/// </summary>
		private int colLeft = int.MaxValue;
		private int colRight = int.MinValue;
		private int rowTop = int.MaxValue;
		private int rowBottom = int.MinValue;
		/// <summary>
		/// While this flag is set, removals skip calcBounds. performFloodspawn sets it during its
		/// many removals and recomputes the bounds once at the end.
		/// </summary>
		private bool suppressCalcBounds = false;

		public Patch(
			Game game,
			PatchManager pm,
			float y,
			Player controllingPlayer,
			PointF center)
		{
			this.game = game;
			this.pm = pm;
			this.y = new TerpFloat(game.App.Interpolator, y);
			this.controllingPlayer = controllingPlayer;
			this.center = center;
		}

		public Patch(
			Game game,
			PatchManager pm,
			Player owner,
			Shape shape,
			int rot,
			int column,
			float y,
			float force,
			Player controllingPlayer) :
			this(
			game,
			pm,
			y,
			controllingPlayer,
			new PointF(column + shape.GetCenter(rot).X + shape.GetColumnOffset(rot),
			shape.GetCenter(rot).Y))
		{
			// build patch from shape pattern
			bool[,] pattern = shape.GetPattern(rot);
			// The pattern is indexed [column, row]. For example, column 3 with offset -1 puts
			// pattern cell [1, 2] at grid column 3, row 2.
			int col = column + shape.GetColumnOffset(rot);

			for (int i = 0; i < pattern.GetLength(0); i++)
			{
				for (int j = 0; j < pattern.GetLength(1); j++)
				{
					if (pattern[i, j])
					{
						AddBlock(owner, i + col, j, force);
					}
				}
			}
		}

		// combine multiple patches
		// this class assumes that no blocks are shared between the original patches.
		public Patch(
			Game game,
			PatchManager pm,
			params Patch[] patches) :
			this(
			game,
			pm,
			patches[0].y.Value,
			patches[0].controllingPlayer,
			patches[0].center)
		{
			// The merged patch takes its y, controller and center from patches[0]. Each block's
			// row is recomputed against that y from the block's pixel middle. For example, with y
			// = 0, a height of 16 and a middle of 40, the block lands in row 2.
			foreach (Patch patch in patches)
			{
				foreach (Column c in patch.columns.Values)
				{
					foreach (Block b in c.Blocks)
					{
						AddBlock(b, b.Column.Index, YToRow(b.Middle));
					}
				}
			}
		}

		/// <summary>
		/// Creates a new block at the given grid cell, then updates the count and the row bounds.
		/// </summary>
		public void AddBlock(Player owner, int col, int row, float force)
		{
			Column c = findColumn(col);
			c.AddBlock(owner, row, force);
			afterAddBlock(col, row);
		}

		/// <summary>
		/// Places an existing Block object, as merges, moves, rotations and splits do.
		/// </summary>
		public void AddBlock(Block b, int col, int row)
		{
			Column c = findColumn(col);
			c.AddBlock(b, row);
			afterAddBlock(col, row);
		}

		public void Draw()
		{
			foreach (Column c in columns.Values)
			{
				c.Draw();
			}
		}

		/// <summary>
		/// The velocity is the mean block force. For example, forces 2, 2 and -1 over 3 blocks give
		/// 1. A controlled patch then has this multiplied by ControlledSpeedMultiplier.
		/// </summary>
		public void Update()
		{
			float sum = 0;
			foreach (Column c in columns.Values)
			{
				sum += c.TotalForce;
			}
			float velocity = sum / totalBlocks;

			if (controllingPlayer != null)
			{
				velocity *= game.Rules.ControlledSpeedMultiplier;
			}

			// The value is saved before MoveY limits it, and CheckOutOfBounds uses its sign.
			lastVel = velocity;

			MoveY(velocity);

			if (controllingPlayer != null && pm == game.PatchManager)
			{
				foreach (Column c in columns.Values)
				{
					foreach (Block b in c.Blocks)
					{
						game.ParticleSystem.AddThrustParticle(b);
					}
				}
			}
		}

		/// <summary>
		/// Repeats until no completed row remains or every row is complete. Each pass first marks
		/// all completed rows, then infests from all of them, then vaporizes all of them, so every
		/// row is marked before any infestation runs. After the split, this patch keeps only one
		/// connected piece, and the next pass checks that piece again.
		/// </summary>
		public void PerformRowCompletions()
		{
			int[] completed;
			do
			{
				completed = getCompletedRows();

				// Don't collapse the whole patch
				if (completed.Length > 0 && completed.Length != NumRows)
				{
					foreach (int row in completed)
					{
						markUninfestable(row);
					}

					foreach (int row in completed)
					{
						infestFromRow(row);
					}

					foreach (int row in completed)
					{
						vaporizeRow(row);
					}

					// split into separate patches if necessary
					performFloodspawn();
				}
			}
			while (
				completed.Length > 0 &&
				(completed.Length > 0 && completed.Length != NumRows));
		}

		public void CheckOutOfBounds()
		{
			// A patch moving up whose top has passed y = 0 gives the win to the bottom team. A
			// bottom past the map height while moving down gives it to the top team.
			if (Top < 0f && lastVel < 0f)
			{
				game.SetVictory(Team.Bottom);
			}
			else if (
				Bottom > game.Map.Size.Height - 1 &&
				lastVel > 0f)
			{
				game.SetVictory(Team.Top);
			}
		}

		/// <summary>
		/// Every block receives force / (totalBlocks - 1). For example, a force of 6 on 4 blocks
		/// adds 2 to each block. A single block returns early to avoid dividing by zero.
		/// </summary>
		public void DistributeForce(float force, Player owner)
		{
			if (totalBlocks == 1)
			{
				return;
			}

			force /= totalBlocks - 1;

			foreach (Column c in columns.Values)
			{
				foreach (Block b in c.Blocks)
				{
					b.AddForce(force, owner);
				}
			}
		}

		public bool CollidedWith(Patch p, float tolerance)
		{
			// Only column indices inside this patch's range that both patches hold are compared
			// column by column.
			for (int i = colLeft; i <= colRight; i++)
			{
				if (columns.ContainsKey(i) &&
					p.columns.ContainsKey(i) &&
					((Column)columns[i]).CollidedWith((Column)p.columns[i], tolerance))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each block's span is shrunk by the tolerance at both ends, then tested against patches
		/// whose column ranges overlap this one. GetIntersectsWith leaves this patch out.
		/// </summary>
		public bool DetectCollision(float tolerance)
		{
			foreach (Patch p in pm.GetIntersectsWith(this))
			{
				foreach (Column c in columns.Values)
				{
					foreach (Block b in c.Blocks)
					{
						if (p.HasBlock(c.Index, b.Top + tolerance, b.Bottom - tolerance))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public void MoveY(float y)
		{
			// The velocity passes through each column in turn, and each column receives the value
			// the previous one returned.
			foreach (Column column in columns.Values)
			{
				y = column.RestrictVelocity(y);
			}

			// Movement smaller than SmallestVelocity is dropped without calling SetPatchMoved, so
			// it does not restart the manager's tie countdown.
			if (Math.Abs(y) < game.Rules.SmallestVelocity)
			{
				return;
			}

			this.y.Value += y;

			pm.SetPatchMoved();
		}

		public void MoveColumn(int i)
		{
			// Moves one column at a time toward zero and stops at the first step that is blocked.
			// For example, i = -3 tries three moves of -1 each.
			for (; i != 0; i -= Math.Sign(i))
			{
				if (!canMove(Math.Sign(i)))
				{
					break;
				}

				// All blocks are removed before any is re-added. Otherwise a shifted block could
				// land in a cell another block of this patch still holds.
				Block[] blocks = Blocks;
				foreach (Block block in blocks)
				{
					removeBlock(block);
				}
				foreach (Block block in blocks)
				{
					AddBlock(block, block.Column.Index + Math.Sign(i), block.Row);
				}
				center.X += Math.Sign(i);
			}
		}

		public void Rotate(int i)
		{
			if (i > 0) // rotating to the right
			{
				while (i != 0)
				{
					// Verify that we can in fact rotate right
					if (canRotateRight())
					{
						Block[] blocks = Blocks;
						foreach (Block block in blocks)
						{
							removeBlock(block);
						}

						foreach (Block block in blocks)
						{
							// Example: with center (1,1), the block at column 2, row 1 moves to
							// column 1, row 2. The (int) cast truncates toward zero when the
							// center has a fractional part.
							int newRow = (int)(center.Y + block.Column.Index - center.X);
							int newCol = (int)(center.X + center.Y - block.Row);

							AddBlock(block, newCol, newRow);
						}

						if (pm == game.PatchManager)
						{
							game.App.Squawker.PlaySound(game.Media.RotateSound);
						}
					}
					else
					{
						if (pm == game.PatchManager)
						{
							game.App.Squawker.PlaySound(game.Media.NoRotateSound);
						}
						// A blocked rotation plays the refusal sound and drops any remaining
						// steps.
						break;
					}

					i -= Math.Sign(i);
				}
			}
			else // rotating to the left
			{
				while (i != 0)
				{
					// Verify that we can in fact rotate left
					if (canRotateLeft())
					{
						Block[] blocks = Blocks;
						foreach (Block block in blocks)
						{
							removeBlock(block);
						}

						foreach (Block block in blocks)
						{
							// This is the inverse of the right rotation. With center (1,1), column
							// 2, row 1 moves to column 1, row 0.
							int newRow = (int)
								(center.Y + center.X - block.Column.Index);
							int newCol = (int)(center.X + block.Row - center.Y);

							AddBlock(block, newCol, newRow);
						}

						if (pm == game.PatchManager)
						{
							game.App.Squawker.PlaySound(game.Media.RotateSound);
						}
					}
					else
					{
						if (pm == game.PatchManager)
						{
							game.App.Squawker.PlaySound(game.Media.NoRotateSound);
						}
						break;
					}

					i -= Math.Sign(i);
				}
			}
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Uses the merge constructor with this patch alone, so the copy keeps y, controller,
		/// center and pm. PatchManager.Clone later resets the controller and pm.
		/// </summary>
		public Patch Clone()
		{
			return new Patch(game, pm, this);
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareTo((Patch)obj);
		}

		/// <summary>
		/// Sorts patches by Top in ascending order, so the patch higher on screen comes first.
		/// </summary>
		public int CompareTo(Patch p)
		{
			float diff = p.Top - Top;
			if (diff < 0)
			{
				return 1;
			}
			else if (diff > 0)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Tests inclusive column ranges for overlap. For example, this patch at 2..4 and a query
		/// of 4..6 match on the second test.
		/// </summary>
		public bool IntersectsWith(int colLeft, int colRight)
		{
			if (this.colLeft >= colLeft && this.colRight <= colRight)
			{
				return true;
			}
			if (this.colRight >= colLeft && this.colRight <= colRight)
			{
				return true;
			}
			if (colLeft >= this.colLeft && colLeft <= this.colRight)
			{
				return true;
			}
			if (colRight >= this.colLeft && colRight <= this.colRight)
			{
				return true;
			}
			return false;
		}

		public Block GetBlock(int col, int row)
		{
			// The Hashtable indexer returns null for a column that is absent, so callers must
			// first confirm the column exists, as checkCompletedRow does with HasBlock.
			return ((Column)columns[col]).GetBlock(row);
		}

		public bool HasColumn(int i)
		{
			return columns.ContainsKey(i);
		}

		public bool HasBlock(int col, float top, float bottom)
		{
			if (columns.ContainsKey(col))
			{
				Column c = (Column)columns[col];
				// Every row touched by the pixel span [top, bottom] is checked.
				for (int row = YToRow(top); row <= YToRow(bottom); row++)
				{
					if (c.HasBlock(row))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		public bool HasBlock(int col, int row)
		{
			if (columns.ContainsKey(col) && ((Column)columns[col]).HasBlock(row))
			{
				return true;
			}

			return false;
		}

		public float GetClosestAbove(float y, int col)
		{
			return ((Column)columns[col]).GetClosestAbove(y);
		}

		public float GetClosestBelow(float y, int col)
		{
			return ((Column)columns[col]).GetClosestBelow(y);
		}

		/// <summary>
		/// Floors (y - offset) / height. The cast truncates toward zero, so negatives are stepped
		/// down: a value of -0.5 casts to 0 and is corrected to -1.
		/// </summary>
		public int YToRow(float y)
		{
			int value = (int)((y - this.y.Value) / game.Rules.BlockSize.Height);
			if ((y - this.y.Value) / game.Rules.BlockSize.Height < value)
			{
				value--;
			}
			return value;
		}

		public Player ControllingPlayer
		{
			get { return controllingPlayer; }
			set { controllingPlayer = value; }
		}

		public float Y
		{
			get { return y.Value; }
		}

		public float InterpolatedY
		{
			get { return y.Interpolate(); }
		}

		public float Top
		{
			get { return y.Value + rowTop * game.Rules.BlockSize.Height; }
		}

		public float Bottom
		{
			// The + 1 includes the bottom row's own height. With y = 0, rows 2..3 and a height of
			// 16, Top is 32 and Bottom is 64.
			get { return y.Value + (rowBottom + 1) * game.Rules.BlockSize.Height; }
		}

		public int ColLeft
		{
			get { return colLeft; }
		}

		public int ColRight
		{
			get { return colRight; }
		}

		public int RowTop
		{
			get { return rowTop; }
		}

		public int RowBottom
		{
			get { return rowBottom; }
		}

		public int NumRows
		{
			get { return RowBottom - RowTop + 1; }
		}

		public PointF Center
		{
			get { return center; }
		}

		/// <summary>
		/// Returns a snapshot array, so callers such as MoveColumn and Rotate can remove blocks
		/// while they loop over it.
		/// </summary>
		public Block[] Blocks
		{
			get
			{
				ArrayList list = new ArrayList(totalBlocks);
				foreach (Column c in columns.Values)
				{
					list.AddRange(c.Blocks);
				}
				return (Block[])list.ToArray(typeof(Block));
			}
		}

		public Column[] Columns
		{
			get
			{
				ArrayList list = new ArrayList(columns.Count);
				foreach (Column c in columns.Values)
				{
					list.Add(c);
				}
				return (Column[])list.ToArray(typeof(Column));
			}
		}

		public PatchManager PatchManager
		{
			get { return pm; }
			set { pm = value; }
		}

		public float LastVelocity
		{
			get { return lastVel; }
		}

		/// <summary>
		/// The column bounds only grow here. Shrinking happens in calcBounds after removals.
		/// </summary>
		private Column findColumn(int col)
		{
			Column c;
			if (columns.ContainsKey(col))
			{
				c = (Column)columns[col];
			}
			else
			{
				c = new Column(game, this, col);
				columns.Add(col, c);

				if (col < colLeft)
				{
					colLeft = col;
				}
				if (col > colRight)
				{
					colRight = col;
				}
			}

			return c;
		}

		private void afterAddBlock(int col, int row)
		{
			totalBlocks++;

			if (row < rowTop)
			{
				rowTop = row;
			}

			if (row > rowBottom)
			{
				rowBottom = row;
			}
		}

		private void removeBlock(int col, int row)
		{
			Column c = (Column)columns[col];
			c.RemoveBlock(row);
			totalBlocks--;

			// Removing a column's last block removes the column, and removeColumn recomputes the
			// bounds itself.
			if (c.Blocks.Length == 0)
			{
				removeColumn(col);
				return;
			}

			if (!suppressCalcBounds)
			{
				calcBounds();
			}
		}

		private void removeBlock(Block b)
		{
			removeBlock(b.Column.Index, b.Row);
		}

		private void removeColumn(int col)
		{
			columns.Remove(col);
			if (!suppressCalcBounds)
			{
				calcBounds();
			}
		}

		// updates the boundary information on this patch
		private void calcBounds()
		{
			colLeft = int.MaxValue;
			colRight = int.MinValue;
			rowTop = int.MaxValue;
			rowBottom = int.MinValue;

			foreach (Column c in columns.Values)
			{
				if (c.Index < colLeft)
				{
					colLeft = c.Index;
				}

				if (c.Index > colRight)
				{
					colRight = c.Index;
				}

				if (c.RowTop < rowTop)
				{
					rowTop = c.RowTop;
				}

				if (c.RowBottom > rowBottom)
				{
					rowBottom = c.RowBottom;
				}
			}
		}

		private int[] getCompletedRows()
		{
			ArrayList list = new ArrayList();
			for (int i = rowTop; i <= rowBottom; i++)
			{
				if (checkCompletedRow(i))
				{
					list.Add(i);
				}
			}

			return (int[])list.ToArray(typeof(int));
		}

		/// <summary>
		/// A row is complete only when every map column from 0 to Map.Columns - 1 holds a block in
		/// it and all those blocks belong to the team of the block in column 0.
		/// </summary>
		private bool checkCompletedRow(int row)
		{
			Team t;

			if (HasBlock(0, row))
			{
				t = GetBlock(0, row).Owner.Team;
			}
			else
			{
				return false;
			}

			for (int i = 1; i < game.Map.Columns; i++)
			{
				if (!HasBlock(i, row) || GetBlock(i, row).Owner.Team != t)
				{
					return false;
				}
			}

			return true;
		}

		// marks all blocks on the given row as uninfestable
		private void markUninfestable(int row)
		{
			foreach (Column c in columns.Values)
			{
				c.MarkUninfestable(row);
			}
		}

		private void infestFromRow(int row)
		{
			foreach (Column c in columns.Values)
			{
				c.PerformInfestation(row);
			}
		}

		private void vaporizeRow(int row)
		{
			for (int i = 0; i < game.Map.Columns; i++)
			{
				Block b = GetBlock(i, row);
				if (b != null)
				{
					if (pm == game.PatchManager)
					{
						game.ParticleSystem.AddVaporizedParticle(b);
					}

					removeBlock(i, row);
				}
			}

			if (pm == game.PatchManager)
			{
				game.App.Squawker.PlaySound(game.Media.VaporizeSound);
			}
		}

		/// <summary>
		/// The first connected piece is taken out as excludeBlocks. Each further piece becomes a
		/// new uncontrolled patch at the same y, so blocks keep their rows and screen positions.
		/// The first piece is then put back into this patch. If a vaporized middle row leaves two
		/// pieces, the lower-indexed piece may stay or move depending on Hashtable order.
		/// </summary>
		private void performFloodspawn()
		{
			suppressCalcBounds = true;

			// This takes blocks out of this patch, so the loop below ends once columns is empty.
			Block[] excludeBlocks = floodBlocks();

			while (columns.Count > 0)
			{
				Block[] floodResults = floodBlocks();

				Patch p = new Patch(
					game,
					pm,
					y.Value,
					null,
					new Point());

				foreach (Block b in floodResults)
				{
					p.AddBlock(b, b.Column.Index, b.Row);
				}

				pm.AddPatch(p);
			}

			suppressCalcBounds = false;

			calcBounds();

			foreach (Block b in excludeBlocks)
			{
				AddBlock(b, b.Column.Index, b.Row);
			}
		}

		// The Fill Bucket function...
		private Block[] floodBlocks()
		{
			ArrayList list = new ArrayList();

			IEnumerator enumerator = columns.Values.GetEnumerator();
			enumerator.MoveNext();
			Column c = (Column)enumerator.Current;

			Block b = c.Blocks[0];

			removeBlock(b);
			list.Add(b);

			bool found;
			do
			{
				found = false;
				foreach (Column c2 in columns.Values)
				{
					foreach (Block b2 in c2.Blocks)
					{
						if (blockIsAdjacent(b2, list))
						{
							removeBlock(b2);
							list.Add(b2);
							found = true;
							break;
						}
					}

					if (found)
					{
						break;
					}
				}
			}
			while (found);

			return (Block[])list.ToArray(typeof(Block));
		}

		private bool blockIsAdjacent(Block b, ArrayList list)
		{
			foreach (Block b2 in list)
			{
				if (blocksAreAdjacent(b, b2))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only the four edge neighbours count as adjacent; diagonal blocks are not connected.
		/// </summary>
		private bool blocksAreAdjacent(Block b1, Block b2)
		{
			if (b1.Column.Index == b2.Column.Index)
			{
				if (b1.Row == b2.Row - 1 || b1.Row == b2.Row + 1)
				{
					return true;
				}

				return false;
			}
			else if (b1.Row == b2.Row)
			{
				if (b1.Column.Index == b2.Column.Index - 1 ||
					b1.Column.Index == b2.Column.Index + 1)
				{
					return true;
				}

				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Uses the same formulas as Rotate. Columns are checked against the map width, rows are
		/// not checked against the map height, and other patches are tested with this patch
		/// ignored.
		/// </summary>
		private bool canRotateRight()
		{
			foreach (Block block in Blocks)
			{
				int newRow = (int)(center.Y + block.Column.Index - center.X);
				int newCol = (int)(center.X + center.Y - block.Row);

				// newCol is the target column index, checked against the map width.
				if (newCol < 0 || newCol >= game.Map.Columns)
				{
					return false;
				}

				if (pm.HasBlock(
					newCol,
					y.Value + newRow * game.Rules.BlockSize.Height +
					game.Rules.RotationTolerance,
					y.Value + (newRow + 1) * game.Rules.BlockSize.Height -
					game.Rules.RotationTolerance,
					this))
				{
					return false;
				}
			}

			return true;
		}

		private bool canRotateLeft()
		{
			foreach (Block block in Blocks)
			{
				int newRow = (int)
					(center.Y + center.X - block.Column.Index);
				int newCol = (int)(center.X + block.Row - center.Y);

				if (newCol < 0 || newCol >= game.Map.Columns)
				{
					return false;
				}

				if (pm.HasBlock(
					newCol,
					y.Value + newRow * game.Rules.BlockSize.Height +
					game.Rules.RotationTolerance,
					y.Value + (newRow + 1) * game.Rules.BlockSize.Height -
					game.Rules.RotationTolerance,
					this))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks the map edges for every block before testing overlap in the target column with
		/// MovementTolerance.
		/// </summary>
		private bool canMove(int i)
		{
			foreach (Block b in Blocks)
			{
				if (b.Column.Index + i < 0)
				{
					return false;
				}

				if (b.Column.Index + i >= game.Map.Columns)
				{
					return false;
				}
			}

			foreach (Block b in Blocks)
			{
				if (pm.HasBlock(
					b.Column.Index + i,
					b.Top + game.Rules.MovementTolerance,
					b.Bottom - game.Rules.MovementTolerance,
					this))
				{
					return false;
				}
			}

			return true;
		}
	}
}
