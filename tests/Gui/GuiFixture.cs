using System;
using System.Collections;
using System.Drawing;
using System.IO;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Windows;
using TalteLin.Tests.Game;
using TalteLin.Tests.Halfling;
using TalteLin.Tetrik;
using Xunit;
using Keys = System.Windows.Forms.Keys;
using SWCursor = System.Windows.Forms.Cursor;

namespace TalteLin.Tests.Gui
{
    /// <summary>
    /// The game's own program (its Settings.xml, Data/Fonts.xml and Data/Gui.xml, window,
    /// display, mouse, keyboard and controller), started as the play tests start it. The window
    /// input (cursor, posted messages) is the whole program's, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Gui", DisableParallelization = true)]
    public class GuiCollection : ICollectionFixture<PlayFixture> { }

    /// <summary>
    /// A menu screen on a white screen whose frames run a script: at the end of each frame the
    /// next step runs (it checks what the frame did and gives the input for the next frame), and
    /// the controller's loop ends after the last step.
    /// </summary>
    public class ScriptScreen : MenuScreen
    {
        private readonly App app;
        private readonly Queue steps = new Queue();

        public ScriptScreen(PlayFixture fx) : base(fx.App.Controller, fx.App.GuiSettings)
        {
            app = fx.App;
        }

        public GuiSettings Gs { get { return app.GuiSettings; } }

        public Controller Con { get { return app.Controller; } }

        public override CallSet GetCallSet()
        {
            CallSet c = base.GetCallSet();
            c.EndFrame += endFrame;
            return c;
        }

        protected override void draw(Controller con)
        {
            app.Renderer.Clear(Color.White, 1f);
            base.draw(con);
        }

        private void endFrame(Controller con)
        {
            if (steps.Count > 0) ((Action)steps.Dequeue())();
            if (steps.Count == 0) con.Exit();
        }

        /// <summary>Runs the steps (Actions or arrays of them), one per frame, with the cursor first
        /// away from the controls.</summary>
        public void Run(params object[] script)
        {
            try { while (true) Con.PopCallSet(); }
            catch (InvalidOperationException) { }
            steps.Clear();
            foreach (object o in script)
                foreach (Action a in o as Action[] ?? new Action[] { (Action)o }) steps.Enqueue(a);
            Move(new Point(590, 430));
            Activate();
            Con.Run();
        }

        /// <summary>Moves the cursor to a point of the window.</summary>
        public void Move(Point p)
        {
            SWCursor.Position = ((Win32BaseWindow)app.Window).ClientToScreen(p);
        }

        public void Post(int m, int wParam)
        {
            PlatformMessages.Post((Win32BaseWindow)app.Window, m, wParam);
        }

        public Action Press() { return delegate { Post(PlatformMessages.LButtonDown, 1); }; }

        public Action Release() { return delegate { Post(PlatformMessages.LButtonUp, 0); }; }

        public Action Key(Keys k, bool down) { return delegate { Post(down ? PlatformMessages.KeyDown : PlatformMessages.KeyUp, (int)k); }; }

        public Action At(Point p) { return delegate { Move(p); }; }

        /// <summary>Hover, press, release: the control clicks in the frame after the last step.</summary>
        public Action[] Click(Point p)
        {
            return new Action[] { At(p), Press(), Release() };
        }

        /// <summary>A point a few pixels inside the control's top left corner.</summary>
        public static Point In(IItem gui, int dx, int dy)
        {
            Rect r = gui.AbsolutePosition;
            return new Point(r.Left + dx, r.Top + dy);
        }

        /// <summary>The window's picture as last shown.</summary>
        public Bitmap Shot()
        {
            string file = app.Display.SaveScreenShot(Path.Combine(Path.GetTempPath(), "gui" + Guid.NewGuid().ToString("N")));
            try
            {
                using (Bitmap b = new Bitmap(file)) return new Bitmap(b);
            }
            finally { File.Delete(file); }
        }

        /// <summary>Places a control on the screen (in the 1000 x 1000 scale).</summary>
        public T Add<T>(T gui, float x, float y, float w, float h) where T : ControlEx
        {
            gui.Position = new RectF(x, y, w, h);
            AddGui(gui);
            return gui;
        }

        public static Action Do(Action a)
        {
            return a;
        }

        /// <summary>The grey of a pixel of the shot, or -1 when it is not grey.</summary>
        public static int Grey(Bitmap b, int x, int y)
        {
            Color c = b.GetPixel(x, y);
            return c.R == c.G && c.G == c.B ? c.R : -1;
        }

        /// <summary>The grey of the picture's (plain) image file, read from the game's Data.</summary>
        public static int Grey(IPicture p)
        {
            using (Bitmap b = new Bitmap(p.Image.Filename)) return Grey(b, 0, 0);
        }
    }
}
