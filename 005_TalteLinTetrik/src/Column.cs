/*
 * Stores the blocks at one column index of a patch, keyed by row in a Hashtable that may have
 * gaps. It tracks the lowest and highest occupied rows so scans stay within them. GetClosestAbove
 * and GetClosestBelow report where this column's nearest block edge lies. RestrictVelocity and
 * CollidedWith ask other patches and columns the same kind of question to stop blocks overlapping.
 * PerformInfestation passes a block's bonus force along the column to an enemy block, or else to
 * the patch. Every block added is wrapped in a new Block bound to this column.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TalteLin.Halfling;
using TalteLin.Halfling.Graphics;
using TalteLin.Utilities.Xml;

namespace TalteLin.Tetrik
{
    class Column
    {
        private Game game;
        private Patch patch;
        private int index;
        private Hashtable blocks = new Hashtable();
        /// <summary>
        /// Start at the extremes so an empty column's row loops run zero times; Top and Bottom need
        /// at least one block.
        /// </summary>
        private int rowTop = int.MaxValue, rowBottom = int.MinValue;
        
        public Column(Game game, Patch patch, int index)
        {
            this.game = game;
            this.patch = patch;
            this.index = index;
        }

        public void Draw()
        {
            foreach (Block b in blocks.Values)
                b.Draw();
        }

        public float RestrictVelocity(float vel)
        {
            Patch[] patches = patch.PatchManager.GetContainsColumn(index);
            // Negative velocity moves up, since a block's Top grows with its row. Only edge
            // blocks, those with no neighbour in the direction of travel, are checked against
            // every other patch holding this column index. vel is cut so that edge stops on the
            // nearest block, and the most restrictive cut wins. For example, moving up at -15 with
            // a top at 100 and a block bottom above at 90: 90 is greater than 85, so vel becomes
            // -10.
            if (vel < 0)
            {
                for (int row = rowBottom; row >= rowTop; row--)
                {
                    if (blocks.ContainsKey(row) && !blocks.ContainsKey(row - 1))
                    {
                        foreach (Patch p in patches)
                            if (p != patch)
                            {
                                float top = ((Block)blocks[row]).Top;
                                float closest = p.GetClosestAbove(top, index);
                                if (closest > top + vel)
                                    vel = closest - top;
                            }
                    }
                }
            }
            else
                for (int row = rowTop; row <= rowBottom; row++)
                {
                    if (blocks.ContainsKey(row) && !blocks.ContainsKey(row + 1))
                    {
                        foreach (Patch p in patches)
                            if (p != patch)
                            {
                                float bottom = ((Block)blocks[row]).Bottom;
                                float closest = p.GetClosestBelow(bottom, index);
                                if (closest < bottom + vel)
                                    vel = closest - bottom;
                            }
                    }
                }
            return vel;
        }
        /// <summary>
        /// For every upper and lower edge of a run of blocks, checks whether col has a block
        /// reaching past it by at least tolerance. For example, with a top at 100, col's nearest
        /// bottom above at 104 and a tolerance of 2, 104 minus 100 is 4, so a collision is
        /// reported. When col has nothing above, the int.MinValue result keeps the difference
        /// negative.
        /// </summary>
        public bool CollidedWith(Column col, float tolerance)
        {
            for (int row = rowTop; row <= rowBottom; row++)
            {
                if (blocks.ContainsKey(row))
                {
                    if (!blocks.ContainsKey(row - 1))
                    {
                        float top = ((Block)blocks[row]).Top;
                        float closest = col.GetClosestAbove(top);
                        if (closest - top >= tolerance)
                            return true;
                    }
                    if (!blocks.ContainsKey(row + 1))
                    {
                        float bottom = ((Block)blocks[row]).Bottom;
                        float closest = col.GetClosestBelow(bottom);
                        if (closest - bottom <= -tolerance)
                            return true;
                    }
                }
            }
            return false;
        }
        public float GetClosestAbove(float y)
        {
            // Using y - 1 starts the search just above y. The first occupied row found going
            // upward gives its block's bottom; int.MinValue, returned as a float, means nothing
            // lies above.
            int row = patch.YToRow(y - 1);
            for (int rw = row; rw >= rowTop; rw--)
            {
                if (blocks.ContainsKey(rw))
                    return ((Block)blocks[rw]).Bottom;
            }
            return int.MinValue;
        }
        public float GetClosestBelow(float y)
        {
            // Mirrors GetClosestAbove: the search starts just below y and returns the nearest top,
            // or int.MaxValue when nothing lies below.
            int row = patch.YToRow(y + 1);
            for (int rw = row; rw <= rowBottom; rw++)
            {
                if (blocks.ContainsKey(rw))
                    return ((Block)blocks[rw]).Top;
            }
            return int.MaxValue;
        }
        /// <summary>
        /// The row must hold a block; that block then skips infestation for the rest of the current
        /// frame.
        /// </summary>
        public void MarkUninfestable(int row)
        {
            ((Block)blocks[row]).Infestable = false;
        }
        /// <summary>
        /// Top team blocks search downward through increasing rows, and the other team searches
        /// upward. The first enemy block that can still be infested this frame receives the bonus.
        /// If there is none, the bonus is spread over the patch.
        /// </summary>
        public void PerformInfestation(int row)
        {
            Block b = (Block)blocks[row];

            int increment;
            if (b.Owner.Team == Team.Top)
                increment = 1;
            else
                increment = -1;
            
            bool sent = false;

            // Starts one row past the source and stops at the column's bounds, skipping gaps and
            // friendly blocks. For example, with a force of 4 and a CompletionForceBonus of 0.5,
            // the target gets 2. If that flips the sign of the target's force, the target passes
            // to the source's owner.
            int currentRow = row + increment;
            while (currentRow >= rowTop && currentRow <= rowBottom)
            {
                if (HasBlock(currentRow)
                    && GetBlock(currentRow).Owner.Team != b.Owner.Team
                    && GetBlock(currentRow).Infestable)
                {
                    GetBlock(currentRow).AddForce(b.Force * game.Rules.CompletionForceBonus, b.Owner);
                    sent = true;
                    break;
                }

                currentRow += increment;
            }
            if (!sent) {
                patch.DistributeForce(b.Force * game.Rules.CompletionForceBonus, b.Owner);
            }
        }

        public void AddBlock(Player owner, int row, float force)
        {
            addBlock(new Block(game, owner, this, row, force));
        }
        public void AddBlock(Block b, int row)
        {
            // Wraps a copy of b bound to this column at the given row, keeping b's owner, force
            // and flash state; b itself is not removed from its own column.
            addBlock(new Block(b, this, row));
        }
        public void RemoveBlock(int row)
        {
            // Removing a missing row does nothing. The bounds are rescanned anyway, because the
            // removed row may have been an edge; an empty column goes back to the int extremes.
            blocks.Remove(row);
            calcBounds();
        }
        public Block GetBlock(int row)
        {
            return (Block)blocks[row];
        }

        public bool HasBlock(int row)
        {
            return blocks.ContainsKey(row);
        }
        public Block[] Blocks
        {
            // Returns a snapshot array in Hashtable order, not row order; changing the array does
            // not change the column.
            get { return (Block[])(new ArrayList(blocks.Values)).ToArray(typeof(Block)); }
        }
        public Patch Patch { get { return patch; } }
        public int Index { get { return index; } }
        public int RowTop { get { return rowTop; } }
        public int RowBottom { get { return rowBottom; } }
        public float Top { get { return ((Block)blocks[rowTop]).Top; } }
        public float Bottom { get { return ((Block)blocks[rowBottom]).Bottom; } }
        public float TotalForce
        {
            // Sums signed forces, so blocks with opposite signs cancel out.
            get { float force = 0.0f;
            foreach (Block b in blocks.Values)
                force += b.Force;
            return force;
            }
        }
        
        private void addBlock(Block b)
        {
            // Hashtable.Add throws on a row already in use. Adding can only widen the bounds, so
            // no rescan is needed here, unlike removal.
            blocks.Add(b.Row, b);
            if (b.Row < rowTop)
                rowTop = b.Row;
            if (b.Row > rowBottom)
                rowBottom = b.Row;
        }
        private void calcBounds() {
            rowTop = int.MaxValue;
            rowBottom = int.MinValue;
            foreach (Block b in blocks.Values)
            {
                if (b.Row < rowTop)
                    rowTop = b.Row;
                if (b.Row > rowBottom)
                    rowBottom = b.Row;
            }
        }
    }
}
