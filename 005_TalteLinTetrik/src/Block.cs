/*
 * Represents one cell of a column: it belongs to a player, carries a signed force and takes its
 * position from its column index, its row and the column's patch. After construction, force
 * changes only through AddForce, which Infest also uses. A change of sign hands the block to the
 * adding player and starts a colour flash that Draw fades back to the owner's colour. Infestable
 * stamps the current runner frame so a block can be skipped for the rest of that frame.
 */
using System;
using System.Drawing;
using TalteLin.Halfling;
using TalteLin.Halfling.Graphics;
using TalteLin.Utilities.Xml;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Tetrik
{
    class Block
    {
        private Game game;
        private Column column;
        private Player owner;
        private int row;
        private float force;
        private Color flashColor;
        private int flashTime = 0, lastInfest = 0;

        public Block(Game game, Player owner, Column column, int row, float force)
        {
            this.game = game;
            this.column = column;
            this.owner = owner;
            this.row = row;
            this.force = force;
        }
        /// <summary>
        /// Copies owner, force and flash state into a new block for another column and row, so a
        /// moved block keeps any flash in progress. lastInfest starts at 0 again.
        /// </summary>
        public Block(Block b, Column column, int row) : this(b.game, b.owner, column, row, b.force)
        {
            flashTime = b.flashTime;
            flashColor = b.flashColor;
        }

        public void Draw()
        {
            // Drawing uses the patch's interpolated Y cut to an int, while Top and Bottom use the
            // patch's plain Y. For example, with 16 by 16 blocks, column index 2, row 3 and an
            // offset of 100, the rect spans x 32 to 48 and y 148 to 164.
            int yOffset = (int)column.Patch.InterpolatedY;
            RectF rect = new RectF();
            rect.Left = column.Index * game.Rules.BlockSize.Width;
            rect.Right = (column.Index + 1) * game.Rules.BlockSize.Width;
            rect.Top = yOffset + row * game.Rules.BlockSize.Height;
            rect.Bottom = yOffset + (row + 1) * game.Rules.BlockSize.Height;

            Color color = owner.Color;

            // The flash fades linearly from flashColor back to the owner colour over
            // BlockFlashDuration. For example, with a duration of 400 and 100 elapsed, ownerWeight
            // is 0.25, so the colour is 25% owner and 75% flash.
            if ((game.App.Timer.Time - flashTime) < game.Media.BlockFlashDuration)
            {
                float ownerWeight = (float)(game.App.Timer.Time - flashTime) / (float)game.Media.BlockFlashDuration;
                float flashWeight = 1.0f - ownerWeight;
                float a = (color.A * ownerWeight) + (flashColor.A * flashWeight);
                float r = (color.R * ownerWeight) + (flashColor.R * flashWeight);
                float g = (color.G * ownerWeight) + (flashColor.G * flashWeight);
                float b = (color.B * ownerWeight) + (flashColor.B * flashWeight);
                color = Color.FromArgb((int)a, (int)r, (int)g, (int)b);
            }

            game.App.Renderer.DrawQuad(
                rect, 0.0f, 0.0f, 0.0f, 0.0f, new PointF(0.5f, 0.5f), 
                color,
                game.Media.BlockImage,
                game.Media.BlockImage.SourceRect,
                Matrix.Identity);
        }
        public void Flash(Color c)
        {
            flashTime = game.App.Timer.Time;
            flashColor = c;
        }
        public void Infest(float force, Player owner)
        {
            AddForce(force, owner);
        }
        public void AddForce(float force, Player owner)
        {
            // Math.Sign gives -1, 0 or 1, so any move across zero or onto zero counts as a change.
            // For example, 2 plus -5 gives -3 and switches owner with a flash, and 2 plus -2 gives
            // 0, which switches owner too. Adding force of the same sign only changes the amount.
            int oldSign = Math.Sign(this.force);
            this.force += force;
            if (Math.Sign(this.force) != oldSign)
            {
                this.owner = owner;
                Flash(game.Media.InfestFlashColor);
            }
        }

        public bool Infestable
        {
            // True unless set false during the current runner frame. Assigning false stamps this
            // frame, and assigning true clears the stamp.
            get { return lastInfest != game.Runner.Frame; }
            set { if (value) lastInfest = 0; else lastInfest = game.Runner.Frame; }
        }
        public Player Owner { get { return owner; } }
        public Column Column { get { return column; } }
        public int Row { get { return row; } }
        /// <summary>
        /// Rows grow downward from the patch's Y: row 0's top is the patch's Y, and each row adds
        /// one block height.
        /// </summary>
        public float Top { get { return column.Patch.Y + row * game.Rules.BlockSize.Height; } }
        public float Middle { get { return (Top + Bottom) / 2.0f; } }
        public float Bottom { get { return column.Patch.Y + (row + 1) * game.Rules.BlockSize.Height; } }
        public float Force { get { return force; } }
        private Color getAppropriateColor()
        {
            return owner.Color;
        }
    }
}
