/*
 * Draws a slowly spinning colour triangle: Draw saves the renderer state, sets projection and view
 * to identity so the vertex positions are used as given, draws one untextured triangle and
 * restores the state so later drawing is unaffected.
 */
using System;
using System.Drawing;

using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;


namespace TalteLin.Tetrik
{

  internal class Background
  {
    private const float rotSpeed = 0.001f;

    private App app;

    public Background(App app)
    {
      this.app = app;
    }

    public void Draw()
    {
      app.Renderer.PushState();
      app.Renderer.State.Projection = Matrix.Identity;
      app.Renderer.State.View = Matrix.Identity;

      Triangle tri = new Triangle();

      // The vertices lie on the unit circle a third of a turn apart, X from sine and Y from
      // cosine, so they sit at (0, 1), about (0.87, -0.5) and about (-0.87, -0.5).
      tri.V1.Pos.X = (float) Math.Sin(0);
      tri.V1.Pos.Y = (float) Math.Cos(0);
      tri.V1.Pos.Z = 0;
      tri.V1.Col = Color.FromArgb(0,255,255);
      tri.V1.Tex.X = 0;
      tri.V1.Tex.Y = 0;

      tri.V2.Pos.X = (float) Math.Sin((2*Math.PI)/3);
      tri.V2.Pos.Y = (float) Math.Cos((2*Math.PI)/3);
      tri.V2.Pos.Z = 0;
      tri.V2.Col = Color.FromArgb(255,0,255);
      tri.V2.Tex.X = 0;
      tri.V2.Tex.Y = 0;

      tri.V3.Pos.X = (float) Math.Sin(2 * (2*Math.PI)/3);
      tri.V3.Pos.Y = (float) Math.Cos(2 * (2*Math.PI)/3);
      tri.V3.Pos.Z = 0;
      tri.V3.Col = Color.FromArgb(255,255,0);
      tri.V3.Tex.X = 0;
      tri.V3.Tex.Y = 0;

      Matrix m = Matrix.Identity;
      // The angle grows with app.Timer.Time at rotSpeed per unit, and the scaling triples the
      // triangle in X and Y.
      m.AppendTransform(Matrix.RotationXY((Angle)(app.Timer.Time * rotSpeed)));
      m.AppendTransform(Matrix.Scaling(3, 3, 1));

      app.Renderer.DrawTriangle(tri, null, m);

      app.Renderer.PopState();
    }

  }

}
