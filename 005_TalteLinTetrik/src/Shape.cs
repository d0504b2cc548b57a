/*
 * Loads one piece from an XML node, a grid of '0' and '1' rows under Pattern plus a Center point,
 * and precomputes its four quarter-turn rotations with their centres. Index i, 0 to 3, picks a
 * rotation in Draw and in the getters. Draw renders each filled cell as a block-sized quad with
 * the block image, tinted with the given colour at alpha 127, and shifts the column by the
 * rotation's centre.
 */
using System.Drawing;
using System.Xml;
using TalteLin.Halfling;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Utilities;
using TalteLin.Utilities.Xml;

namespace TalteLin.Tetrik
{
  internal partial class Shape
  {

    private Game game;

    private bool[][,] patterns = new bool[4][,];
    private PointF[] centers = new PointF[4];

    public Shape(Game game, XmlNode node)
    {
      this.game = game;

      bool[,] basePattern = loadBasePattern(node.SelectSingleNode("Pattern"));
      PointF baseCenter = (PointF) game.App.XmlDataReader.ReadObject(node, "Center", typeof(PointF));

      // Order matters: rotation 0 is the base, and each later rotation is turned from the one
      // before it.
      loadPattern0(basePattern, baseCenter);
      loadPattern1(basePattern, baseCenter);
      loadPattern2(basePattern, baseCenter);
      loadPattern3(basePattern, baseCenter);

    }

    public void Draw(int column, float y, int i, Color col)
    {
      bool[,] pattern = patterns[i];

      int width = pattern.GetLength(0);
      int height = pattern.GetLength(1);
      
      column += GetColumnOffset(i);

      for (int x = 0; x < width; x++)
      {
        for (int j = 0; j < height; j++)
        {
          if (pattern[x,j])
          {
            RectF dr = new RectF();
            dr.X = (column + x) * game.Rules.BlockSize.Width;
            dr.Width = game.Rules.BlockSize.Width;
            dr.Y = y + (j * game.Rules.BlockSize.Height);
            dr.Height = game.Rules.BlockSize.Height;

            game.App.Renderer.DrawQuad(
              dr, 0, 0, 0, 0, new PointF(0, 0),
              Color.FromArgb(127, col) , game.Media.BlockImage, game.Media.BlockImage.SourceRect,
              Matrix.Identity);
          }
        }
      }
    }

    public int GetColumnOffset(int i)
    {
      // The cast truncates toward zero, so a centre X of 1.5 gives -1 and 0.5 gives 0.
      return -(int) centers[i].X;
    }

    public bool[,] GetPattern(int i)
    {
      return patterns[i];
    }

    public PointF GetCenter(int i)
    {
      return centers[i];
    }

    public int GetWidth(int i) {
      return patterns[i].GetLength(0);
    }

    public int GetHeight(int i) {
      return patterns[i].GetLength(1);
    }

    private bool[,] loadBasePattern(XmlNode node)
    {
      string[] rows = (string[]) game.App.XmlDataReader.ReadObject(node, typeof(string[]));
      // Cells are indexed [x, y], with x the character within a row and y the row, so the rows
      // "010" and "111" give a 3 x 2 grid. The width comes from the first row: a shorter later row
      // makes rows[y][x] throw, and characters past the first row's length are ignored.
      bool[,] basePattern = new bool[rows[0].Length, rows.Length];

      for (int x = 0; x < rows[0].Length; x++)
      {
        for (int y = 0; y < rows.Length; y++)
        {
          char c = rows[y][x];
          if (c == '0')
          {
            basePattern[x, y] = false;
          }
          else if (c == '1')
          {
            basePattern[x, y] = true;
          }
          else
          {
            throw new HalflingException(this, "Invalid row format.");
          }
        }
      }
      return basePattern;
    }

    private void loadPattern0(bool[,] basePattern, PointF baseCenter)
    {
      patterns[0] = basePattern;
      centers[0] = baseCenter;
    }

    private void loadPattern1(bool[,] basePattern, PointF baseCenter)
    {
      loadTurnedPattern(1);
    }

    private void loadPattern2(bool[,] basePattern, PointF baseCenter)
    {
      loadTurnedPattern(2);
    }

    private void loadPattern3(bool[,] basePattern, PointF baseCenter)
    {
      loadTurnedPattern(3);
    }

    /// <summary>
    /// Turns rotation i - 1 a quarter turn the way Patch.Rotate(+1) does, (x, y) to (-y, x) about
    /// the centre, then shifts it so the cells start at index 0; the centre moves alike.
    /// </summary>
    private void loadTurnedPattern(int i)
    {
      bool[,] pattern = patterns[i - 1];
      int width = pattern.GetLength(0);
      int height = pattern.GetLength(1);

      patterns[i] = new bool[height, width];
      for (int x = 0; x < width; x++)
      {
        for (int y = 0; y < height; y++)
        {
          // With width 3 and height 2, cell (0, 0) moves to (1, 0) and (2, 1) moves to (0, 2), and
          // a centre of (1, 0.5) becomes (0.5, 1).
          patterns[i][height - 1 - y, x] = pattern[x, y];
        }
      }
      centers[i] = new PointF(height - 1 - centers[i - 1].Y, centers[i - 1].X);
    }

  }

}
