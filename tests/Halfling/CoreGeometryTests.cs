using System.Drawing;
using TalteLin.Halfling;
using TalteLin.Halfling.Geometry;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    public class CoreGeometryTests
    {
        private static void near(float expected, float actual)
        {
            Assert.InRange(actual, expected - 0.001f, expected + 0.001f);
        }

        // Job 14: a placement built from translation, rotation and scaling moves a point as the
        // engine's transforms promise, and the orthogonal projection maps pixels to -1..1.
        [Fact]
        public void TransformsAndOrthogonalProjectionPlacePoints()
        {
            Matrix m = Matrix.Transformation(new Vector3D(2, 2, 1), new Vector3D(0, 0, 0),
                new Vector3D(0, 0, (float)(System.Math.PI / 2)), new Vector3D(10, 20, 0));
            Vector3D v = m.TransformVector(new Vector3D(1, 0, 0));
            near(10, v.X);
            near(22, v.Y);

            Matrix p = Matrix.ProjectionOrthogonal(800, 600, 1);
            Vector3D c0 = p.TransformVector(new Vector3D(0, 0, 0));
            Vector3D c1 = p.TransformVector(new Vector3D(800, 600, 0));
            near(-1, c0.X); near(1, c0.Y);
            near(1, c1.X); near(-1, c1.Y);
            near((float)(System.Math.PI / 2), new Angle(System.Math.PI * 2.5));
        }

        // The inverse undoes a transform, and a singular matrix is refused rather than inverted;
        // a number over a vector is divided by each component.
        [Fact]
        public void InverseUndoesTransformAndRefusesSingular()
        {
            Matrix m = Matrix.Identity;
            m.AppendTransform(Matrix.Scaling(2, 4, 1));
            m.AppendTransform(Matrix.RotationXY((Angle)0.5f));
            m.AppendTransform(Matrix.Translation(3, -5, 7));
            Vector3D v = new Vector3D(1.5f, -2, 0.25f);
            Vector3D back = m.UntransformVector(m.TransformVector(v));
            near(v.X, back.X); near(v.Y, back.Y); near(v.Z, back.Z);
            Matrix id = m * m.Invert();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    near(i == j ? 1 : 0, id[i, j]);
            near(8, m.Determinant);
            Assert.Throws<HalflingException>(() => Matrix.Scaling(1, 0, 1).Invert());
            Assert.Equal(new Vector2D(0.5f, 0.25f), 2 / new Vector2D(4, 8));
            Vector3D over = 2 / new Vector3D(4, 8, 0.5f);
            near(0.5f, over.X); near(0.25f, over.Y); near(4, over.Z);
        }

        // The perspective projection scales the larger side by the aspect ratio and divides by
        // the depth term.
        [Fact]
        public void PerspectiveProjectionScalesByAspectAndDepth()
        {
            Matrix p = Matrix.ProjectionPerspective(800, 600, 1, 1, 4);
            Vector3D v = p.TransformVector(new Vector3D(1, 1, 4));
            near(0.5f, v.X);
            near(2f / 3f, v.Y);
            Vector3D o = Matrix.ProjectionPerspective(600, 800, 1, 1, float.PositiveInfinity)
                .TransformVector(new Vector3D(1, 1, 4));
            near(4f / 3f, o.X);
            near(1, o.Y);
        }

        // Rect and RectF edges: setting Left or Top keeps the far edge, right and bottom edges are
        // outside, touching rectangles do not intersect.
        [Fact]
        public void RectEdgesKeepFarSideAndExcludeRightBottom()
        {
            RectF f = RectF.FromLTRB(1, 2, 11, 22);
            f.Left = 4;
            f.Top = 12;
            Assert.Equal(RectF.FromLTRB(4, 12, 11, 22), f);
            Assert.True(f.Contains(new PointF(10.9f, 21.9f)));
            Assert.False(f.Contains(new PointF(11, 15)));
            Assert.False(f.IntersectsWith(new RectF(11, 12, 5, 5)));
            Assert.True(f.IntersectsWith(new RectF(10.5f, 21.5f, 5, 5)));
            Assert.True(f.Contains(RectF.Inflate(f, -1, -1)));
            Assert.False(f.Contains(RectF.Inflate(f, 0.5f, 0)));

            Rect r = Rect.FromLTRB(1, 2, 11, 22);
            r.Left = 4;
            Assert.Equal(11, r.Right);
            Assert.False(r.Contains(new Point(11, 5)));
            Assert.False(r.IntersectsWith(new Rect(11, 2, 5, 5)));
            Assert.Equal(Rect.Empty, Rect.Intersect(r, new Rect(20, 30, 5, 5)));
        }
    }
}
