/*
 * Checks on the shared 320 x 240 display that the cursor manager draws its cursor at its location
 * until Show is turned off, and that fading image and text particles show the colour of the
 * timer's current phase until their three durations have passed. Each step sets a manual timer,
 * draws a frame through the fixture's Shoot and counts the pixels near a colour.
 */
using System.Drawing;
using TalteLin.Halfling.Cursors;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Particles;
using Xunit;
using Image = TalteLin.Halfling.Graphics.Image;

namespace TalteLin.Tests.Halfling
{
    /// <summary>
    /// Being in this collection, the test gets the one CoreDisplayFixture the collection shares,
    /// and runs while no other collection runs.
    /// </summary>
    [Collection("Core display")]
    public class CoreCursorParticleTests
    {
        private readonly CoreDisplayFixture fx;

        public CoreCursorParticleTests(CoreDisplayFixture fx)
        {
            this.fx = fx;
        }

        // Job 21: a default cursor given only an image and source, as StandardApplication makes
        // the arrow, is drawn by the cursor manager at its location until hidden; fading image and
        // text particles are drawn in their colour for the time and removed once dead; a moving
        // particle is dead once its time runs out.
        [Fact]
        public void CursorAndFadingParticlesDrawUntilHiddenOrDead()
        {
            Bitmap bmp = new Bitmap(8, 8);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.White);
            Image white = fx.Display.CreateImage(bmp);
            Cursor arrow = new Cursor();
            arrow.Picture.Image = white;
            arrow.Picture.Source = white.SourceRect;
            CursorManager cm = new CursorManager(fx.Renderer, null);
            cm.Cursor = arrow;
            cm.Location = new Point(100, 100);

            ManualTimer t = new ManualTimer();
            ParticleSystem ps = new ParticleSystem();
            FadingImageParticle ip = new FadingImageParticle(fx.Renderer, t);
            ip.Picture.Image = white;
            ip.Position = new RectF(10, 10, 20, 20);
            ip.FadeInDuration = ip.InDuration = ip.FadeOutDuration = 100;
            ip.Color1 = Color.Red;
            ip.Color2 = Color.Lime;
            ip.Color3 = Color.Transparent;
            FadingTextParticle tp = new FadingTextParticle(fx.Renderer, fx.Font, t);
            tp.Text.Text = "X";
            tp.Text.Position = new RectF(200, 10, 50, 50);
            tp.FadeInDuration = tp.InDuration = tp.FadeOutDuration = 150;
            tp.Color1 = tp.Color2 = tp.Color3 = Color.Yellow;
            ps.AddParticle(ip);
            ps.AddParticle(tp);
            Rectangle all = new Rectangle(0, 0, 320, 240);

            // At 150 the image particle's phases of 100 each (fade in to 100, hold to 200, fade
            // out to 300) put it in the hold phase, so it shows Color2, lime, over its 20 x 20 =
            // 400 pixels; the only white is the cursor's 32 x 32 square.
            t.Time = 150;
            Bitmap shot = fx.Shoot(delegate { ps.Update(); ps.Draw(); cm.Draw(); });
            Assert.Equal(32 * 32, CoreDisplayFixture.Count(shot, new Rectangle(100, 100, 32, 32), Color.White));
            Assert.Equal(32 * 32, CoreDisplayFixture.Count(shot, all, Color.White));
            Assert.Equal(400, CoreDisplayFixture.Count(shot, all, Color.Lime));
            Assert.True(CoreDisplayFixture.Count(shot, new Rectangle(200, 10, 50, 50), Color.Yellow) > 0);

            // At 50, halfway through the fade in, red (255,0,0) and lime (0,255,0) blend to about
            // (127,127,0) over the same 400 pixels.
            t.Time = 50;
            shot = fx.Shoot(delegate { ps.Draw(); });
            Assert.Equal(400, CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 100, 100), Color.FromArgb(127, 127, 0)));

            // 301 is past the image particle's total of 300 but inside the text particle's 450, so
            // only the text is drawn; hiding the cursor takes away the white.
            t.Time = 301;
            cm.Show = false;
            shot = fx.Shoot(delegate { ps.Update(); ps.Draw(); cm.Draw(); });
            Assert.Equal(0, CoreDisplayFixture.Count(shot, all, Color.White));
            Assert.Equal(0, CoreDisplayFixture.Count(shot, all, Color.Red) + CoreDisplayFixture.Count(shot, all, Color.Lime));
            Assert.True(CoreDisplayFixture.Count(shot, all, Color.Yellow) > 0);
            t.Time = 451;
            shot = fx.Shoot(delegate { ps.Update(); ps.Draw(); });
            Assert.Equal(0, CoreDisplayFixture.Count(shot, all, Color.Yellow));
            // The test expects a particle with a Time of 1 to outlive one Update and be dead after
            // the next.
            ImageParticle moving = new ImageParticle(fx.Renderer, new Interpolator(t, 10));
            moving.Time = 1;
            moving.Alpha.Value = 255;
            moving.VA = -100;
            moving.Update();
            Assert.False(moving.IsDead());
            moving.Update();
            Assert.True(moving.IsDead());
        }
    }
}
