/*
 * Tests text drawing through the shared display fixture. Each test builds a TextRenderer over the
 * fixture's renderer and font, sets its text and layout properties, then reads BoundingRect or
 * draws it with fx.Shoot and counts pixels of the text's colour in the screenshot. Expected
 * rectangles come from the font's own GetCharWidth and FontHeight, so the tests hold for any glyph
 * sizes.
 */
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Text;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    [Collection("Core display")]
    public class CoreTextTests
    {
        private readonly CoreDisplayFixture fx;

        public CoreTextTests(CoreDisplayFixture fx)
        {
            this.fx = fx;
        }

        // Job 16: the font renderer draws a string from its glyph image and a text renderer draws
        // its text inside its bounding rectangle, centred in its position.
        [Fact]
        public void StringsAndTextAreDrawnWhereTheyAreLaidOut()
        {
            TextRenderer tr = new TextRenderer(fx.Renderer, fx.Font);
            tr.Text = "Halfling";
            tr.Color = Color.White;
            tr.HAlignment = HAlignment.Center;
            tr.VAlignment = VAlignment.Center;
            tr.Position = new RectF(0, 150, 320, 60);
            tr.UseOrthogonalTransforms = true;
            // The bounds are centred in Position on both axes: 0 + 320 / 2 = 160 across and 150 +
            // 60 / 2 = 180 down.
            RectF b = tr.BoundingRect;
            Assert.Equal(160, (b.Left + b.Right) / 2, 3);
            Assert.Equal(180, (b.Top + b.Bottom) / 2, 3);
            RectF drawn = RectF.Empty;
            Bitmap shot = fx.Shoot(delegate
            {
                // The string is drawn at scale 2 on both axes, and the rectangle it returns is
                // kept for the size checks below.
                drawn = fx.Font.DrawString("ABC\u00ff", new PointF(10, 20), 2, 2, 0, Color.Yellow,
                    Color.Transparent, false, false, true);
                tr.Draw();
            });
            Assert.Equal(2 * fx.Font.FontHeight, drawn.Height, 3);
            // Each glyph's width is summed and doubled for the x scale; the height is FontHeight
            // doubled for the y scale.
            Rectangle abc = new Rectangle(10, 20, 2 * (fx.Font.GetCharWidth('A') + fx.Font.GetCharWidth('B') + fx.Font.GetCharWidth('C') + fx.Font.GetCharWidth('\u00ff')), 2 * fx.Font.FontHeight);
            Assert.Equal(abc.Width, drawn.Width, 3);
            // Ceiling rounds the float bounds outward, so partly covered edge pixels are counted
            // too.
            Rectangle text = Rectangle.Ceiling(new RectangleF(b.X, b.Y, b.Width, b.Height));
            Assert.True(CoreDisplayFixture.Count(shot, abc, Color.Yellow) > 100);
            Assert.True(CoreDisplayFixture.Count(shot, text, Color.White) > 50);
            // The sums only match if no yellow or white pixel falls outside these two rectangles.
            Assert.Equal(CoreDisplayFixture.Count(shot, abc, Color.Yellow) + CoreDisplayFixture.Count(shot, text, Color.White),
                CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 320, 240), Color.Yellow)
                + CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 320, 240), Color.White));
        }

        // A wrapped line leaves its trailing space out of its width, so right-aligned glyphs end
        // at the right edge at any scale; lines stack from the bottom when bottom-aligned.
        [Fact]
        public void WrappedLinesAlignToTheEdges()
        {
            FontRenderer f = fx.Font;
            float a = f.GetCharWidth('a'), sp = f.GetCharWidth(' ');
            // Two copies of "aaaa " at x scale 2, plus 1 pixel of slack, is too narrow for the
            // whole text, so it wraps after the space.
            float w = 2 * (4 * a + sp) + 1;
            TextRenderer tr = new TextRenderer(fx.Renderer, f);
            tr.Text = "aaaa bb";
            tr.XScale = 2;
            tr.Wrap = true;
            tr.HAlignment = HAlignment.Right;
            tr.VAlignment = VAlignment.Bottom;
            tr.Position = new RectF(0, 0, w, 100);
            RectF b = tr.BoundingRect;
            // The widest line is "aaaa" at 8a wide without its trailing space, so a right edge at
            // w puts its left edge at w - 8a.
            Assert.Equal(w - 8 * a, b.Left, 3);
            Assert.Equal(100 - 2 * f.FontHeight, b.Top, 3);
            Assert.Equal(2 * f.FontHeight, b.Height, 3);

            tr.HAlignment = HAlignment.Center;
            tr.Wrap = false;
            // Unwrapped, the whole line is 2 × (4a + sp + 2b) wide and is centred on w / 2.
            Assert.Equal(w / 2 - (8 * a + 2 * sp + 4 * f.GetCharWidth('b')) / 2, tr.BoundingRect.Left, 3);
            Assert.Equal(f.FontHeight, tr.BoundingRect.Height, 3);
        }

        // With Clip on, text wider than its position is cut at the position's edges, though the
        // renderer has no clipper of its own.
        [Fact]
        public void ClippedTextStaysInItsPosition()
        {
            TextRenderer tr = new TextRenderer(fx.Renderer, fx.Font);
            tr.Text = "Halfling Halfling";
            tr.Color = Color.White;
            tr.Clip = true;
            tr.UseOrthogonalTransforms = true;
            // The position is 30 pixels wide, far narrower than the text.
            tr.Position = new RectF(0, 100, 30, 40);
            Bitmap shot = fx.Shoot(tr.Draw);
            Assert.True(CoreDisplayFixture.Count(shot, new Rectangle(0, 100, 30, 40), Color.White) > 0);
            // The area checked starts at the position's right edge and runs to the screen's right
            // side.
            Assert.Equal(0, CoreDisplayFixture.Count(shot, new Rectangle(30, 0, 290, 240), Color.White));
        }

        // Auto-scale shrinks or grows the text until it just fits the position.
        [Theory]
        [InlineData(400, 20)]
        [InlineData(60, 200)]
        public void AutoScaleFitsThePosition(float width, float height)
        {
            // A 400 × 20 position is limited by its height and a 60 × 200 one by its width.
            TextRenderer tr = new TextRenderer(fx.Renderer, fx.Font);
            tr.Text = "Hello world";
            tr.AutoScale = true;
            tr.Position = new RectF(10, 10, width, height);
            RectF b = tr.BoundingRect;
            Assert.True(b.Width <= width + 0.01f && b.Height <= height + 0.01f);
            // At least one side fits exactly, so the text was scaled as far as it can go.
            Assert.True(System.Math.Abs(b.Width - width) < 0.01f || System.Math.Abs(b.Height - height) < 0.01f);
            // Auto-scale changes only the text's scale; Position keeps the value it was given.
            Assert.Equal(new RectF(10, 10, width, height), tr.Position);
        }
    }
}
