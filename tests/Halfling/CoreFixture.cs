using System;
using System.Drawing;
using System.IO;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Windows;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    /// <summary>
    /// One 320 x 240 window with its Direct3D display, the AutoBatcher over it and a font, as
    /// StandardApplication joins them.
    /// </summary>
    public class CoreDisplayFixture : IDisposable
    {
        public readonly Win32Window Window;
        public readonly Win32D3DDisplay Display;
        public readonly AutoBatcher Renderer;
        public readonly FontRenderer Font;

        public CoreDisplayFixture()
        {
            Window = Open(out Display);
            Renderer = new AutoBatcher(Display);
            // The renderer's state is the display's default only from its first flush on, as
            // after the controller's first frame.
            Renderer.Flush();
            Font = new FontRenderer(new Font("DejaVu Sans", 12), Renderer, true);
        }

        public static Win32Window Open(out Win32D3DDisplay display)
        {
            Win32Window win = new Win32Window("Core", new Point(0, 0), new Size(320, 240), false, false, "");
            Screen s = new Screen();
            s.Windowed = true;
            display = new Win32D3DDisplay(win, s, 0, false);
            return win;
        }

        /// <summary>
        /// Draws one frame over black and returns the screenshot the display saves of it.
        /// </summary>
        public Bitmap Shoot(Action draw)
        {
            Display.BeginFrame();
            Renderer.Clear();
            draw();
            Renderer.Flush();
            Display.EndFrame();
            string fn = Display.SaveScreenShot(Path.Combine(Path.GetTempPath(), "CoreShot" + Guid.NewGuid().ToString("N")));
            Bitmap shot;
            using (Bitmap file = new Bitmap(fn))
                shot = new Bitmap(file);
            File.Delete(fn);
            return shot;
        }

        /// <summary>
        /// Counts the pixels of the shot within area that are near the color c.
        /// </summary>
        public static int Count(Bitmap shot, Rectangle area, Color c)
        {
            int n = 0;
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    Color p = shot.GetPixel(x, y);
                    if (Math.Abs(p.R - c.R) < 40 && Math.Abs(p.G - c.G) < 40 && Math.Abs(p.B - c.B) < 40)
                        n++;
                }
            return n;
        }

        public void Dispose()
        {
            Window.Close();
        }
    }

    [CollectionDefinition("Core display", DisableParallelization = true)]
    public class CoreDisplayCollection : ICollectionFixture<CoreDisplayFixture>
    {
    }
}
