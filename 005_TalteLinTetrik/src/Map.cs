/*
 * Stores the playfield's column and row counts and draws it as alternating translucent vertical
 * strips. The size in pixels follows from Rules.BlockSize: 10 columns by 20 rows of 16×16 blocks
 * come to 160×320.
 */
using System.Drawing;
using System.Collections;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Tetrik
{
	internal class Map
	{
		public Map(Game game, int columns, int rows)
		{
			this.game = game;
			this.rows = rows;

			this.columns = new ArrayList[columns];
			for (int i = 0; i < columns; i++)
			{
				this.columns[i] = new ArrayList();
			}
		}

		public void Draw()
		{
			// Each column is one full-height quad. Even and odd indices swap colors so
			// neighbouring columns can be told apart.
			for (int i = 0; i < columns.Length; i++)
			{
				RectF rect = new RectF();
				rect.X = i * game.Rules.BlockSize.Width;
				rect.Width = game.Rules.BlockSize.Width;
				rect.Y = 0f;
				rect.Height = rows * game.Rules.BlockSize.Height;

				game.App.Renderer.DrawQuad(rect, 0f, 0f, 0f, (Angle)0f, new PointF(),
					(i % 2 == 0) ? evenColumnColor : oddColumnColor, null, Halfling.Geometry.Rect.Empty, Halfling.Geometry.Matrix.Identity);
			}
		}

		public int Columns
		{
			get { return columns.Length; }
		}

		public int Rows
		{
			get { return rows; }
		}

		public SizeF Size
		{
			get
			{
				return new SizeF(columns.Length * game.Rules.BlockSize.Width,
					rows * game.Rules.BlockSize.Height);
			}
		}

		private Game game;

		private ArrayList[] columns;
		private int rows;

		/// <summary>
		/// An alpha of 95 out of 255 keeps both strip colors translucent.
		/// </summary>
		private readonly Color evenColumnColor = Color.FromArgb(95, 255, 255, 255);
		private readonly Color oddColumnColor = Color.FromArgb(95, 200, 200, 200);
	}
}
