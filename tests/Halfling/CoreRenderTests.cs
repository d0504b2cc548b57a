using System;
using System.Drawing;
using System.IO;
using TalteLin.Halfling;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Templates;
using TalteLin.Halfling.Utilities;
using Xunit;
using Image = TalteLin.Halfling.Graphics.Image;

namespace TalteLin.Tests.Halfling
{
    /// <summary>A program on the template that builds only its depth counter.</summary>
    public class DepthApp : StandardApplication
    {
        protected override void createProject()
        {
            createDepthCounter();
        }
    }

    [Collection("Core display")]
    public class CoreRenderTests
    {
        private readonly CoreDisplayFixture fx;

        public CoreRenderTests(CoreDisplayFixture fx)
        {
            this.fx = fx;
        }

        // Job 15: the AutoBatcher draws a coloured quad and a bitmap file's image, whose colour
        // key pixels stay transparent, and the display's screenshot shows them; a state changed
        // in place after a clear moves only the later quads. An oval fills the rect it is given.
        [Fact]
        public void BatcherDrawsQuadsAndColorKeyedImage()
        {
            string fn = Path.Combine(Path.GetTempPath(), "CoreKey" + Guid.NewGuid().ToString("N") + ".bmp");
            using (Bitmap b = new Bitmap(16, 16))
            {
                for (int x = 0; x < 16; x++)
                    for (int y = 0; y < 16; y++)
                        b.SetPixel(x, y, x < 8 ? Color.Magenta : Color.Lime);
                b.Save(fn, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            Image img = fx.Display.CreateImage(fn, Color.Magenta);
            File.Delete(fn);
            Bitmap shot = fx.Shoot(delegate
            {
                fx.Renderer.DrawQuad(new RectF(10, 10, 50, 50), null, Color.Red);
                fx.Renderer.ClearZBuffer(1f);
                fx.Renderer.DrawQuad(new RectF(10, 70, 20, 20), null, Color.Blue);
                fx.Renderer.State.View = Matrix.Translation(0, 100, 0);
                fx.Renderer.DrawQuad(new RectF(10, 70, 20, 20), null, Color.Blue);
                fx.Renderer.State.View = Matrix.Identity;
                fx.Renderer.DrawQuad(new RectF(100, 10, 64, 64), img, Color.White);
            });
            Assert.Equal(new Size(320, 240), shot.Size);
            Assert.Equal(2500, CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 90, 90), Color.Red));
            Assert.Equal(400, CoreDisplayFixture.Count(shot, new Rectangle(0, 60, 90, 40), Color.Blue));
            Assert.Equal(800, CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 320, 240), Color.Blue));
            Assert.Equal(0, CoreDisplayFixture.Count(shot, new Rectangle(100, 10, 32, 64), Color.Magenta));
            Assert.Equal(32 * 64, CoreDisplayFixture.Count(shot, new Rectangle(100, 0, 100, 100), Color.Lime));
            PixelMap map = new PixelMap(fx.Renderer, fx.Display, new Size(20, 20), new Size(20, 20));
            PixelMap.FillOval(map, new Rect(0, 0, 10, 10), Color.Red);
            Assert.Equal(Color.Red.ToArgb(), map[5, 5].ToArgb());
            Assert.NotEqual(Color.Red.ToArgb(), map[14, 5].ToArgb());
        }

        // A clear after switching to a render target clears the target, which then draws as an
        // image with a pixel written at (x, y) in its place; the template's depth counter puts
        // each later quad in front of the earlier ones; numbered screenshots in any format take
        // the next free number.
        [Fact]
        public void TargetsDepthCounterAndNumberedShots()
        {
            RenderTarget rt = fx.Display.CreateRenderTarget(new Size(32, 32));
            DepthCounter dc = new DepthApp().DepthCounter;
            BaseRenderer ren = fx.Renderer;
            Bitmap shot = fx.Shoot(delegate
            {
                ren.State.RenderTarget = rt;
                ren.Clear(Color.Red, 1f);
                ren.State.RenderTarget = null;
                rt.WritePixel(1, 0, Color.Yellow);
                ren.DrawQuad(new RectF(10, 10, 32, 32), rt, Color.White);
                float back = dc.Next();
                ren.DrawQuad(new RectF(100, 10, 40, 40), dc.Next(), 0, 0, 0, new PointF(0.5f, 0.5f), Color.Lime, null, RectF.Empty);
                ren.DrawQuad(new RectF(120, 30, 40, 40), back, 0, 0, 0, new PointF(0.5f, 0.5f), Color.Blue, null, RectF.Empty);
            });
            Rectangle all = new Rectangle(0, 0, 320, 240);
            Assert.Equal(32 * 32 - 1, CoreDisplayFixture.Count(shot, all, Color.Red));
            Assert.Equal(1, CoreDisplayFixture.Count(shot, new Rectangle(11, 10, 1, 1), Color.Yellow));
            Assert.Equal(1600, CoreDisplayFixture.Count(shot, all, Color.Lime));
            Assert.Equal(1200, CoreDisplayFixture.Count(shot, all, Color.Blue));
            string format = Path.Combine(Path.GetTempPath(), "CoreNum" + Guid.NewGuid().ToString("N") + "{0}.png");
            string first = fx.Display.SaveNumberedScreenShot(format), second = fx.Display.SaveNumberedScreenShot(format);
            Assert.NotEqual(first, second);
            Assert.True(File.Exists(first) && File.Exists(second));
            File.Delete(first);
            File.Delete(second);
        }

        // A pushed state's view moves what is drawn and its clipper cuts it; popping restores the
        // earlier state, and popping more than was pushed throws.
        [Fact]
        public void PushedStateMovesAndClipsUntilPopped()
        {
            BaseRenderer ren = fx.Renderer;
            Bitmap shot = fx.Shoot(delegate
            {
                ren.PushState();
                ren.State.View = Matrix.Translation(100, 50, 0);
                ren.DrawQuad(new RectF(10, 10, 20, 20), null, Color.Red);
                ren.State.Clipper = new Rect(0, 0, 115, 240);
                ren.DrawQuad(new RectF(10, 100, 20, 20), null, Color.Lime);
                ren.PopState();
                ren.DrawQuad(new RectF(10, 10, 20, 20), null, Color.Blue);
            });
            Assert.Equal(400, CoreDisplayFixture.Count(shot, new Rectangle(110, 60, 20, 20), Color.Red));
            Assert.Equal(5 * 20, CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 320, 240), Color.Lime));
            Assert.Equal(5 * 20, CoreDisplayFixture.Count(shot, new Rectangle(110, 150, 5, 20), Color.Lime));
            Assert.Equal(400, CoreDisplayFixture.Count(shot, new Rectangle(10, 10, 20, 20), Color.Blue));
            Assert.Throws<HalflingException>(() => ren.PopState());
        }
    }
}
