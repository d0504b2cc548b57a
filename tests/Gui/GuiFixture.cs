using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Templates;
using TalteLin.Halfling.Windows;
using Xunit;
using Keys = System.Windows.Forms.Keys;
using SWCursor = System.Windows.Forms.Cursor;

namespace TalteLin.Tests.Gui
{
    /// <summary>
    /// The engine as StandardApplication builds it in the game's folder: its Settings.xml,
    /// Data/Fonts.xml and Data/Gui.xml, the window, the display, the Win32DI mouse and keyboard
    /// and the controller.
    /// </summary>
    public class GuiApp : StandardApplication
    {
        internal static string Folder;
        public GuiSettings Form, Scrollbar, ModeList;

        protected override void createAppPath()
        {
            AppPath = Folder;
        }

        protected override string getDataPath()
        {
            return "Data";
        }

        /// <summary>The game's three variants: clones with a section of Gui.xml laid over.</summary>
        protected override void createGuiSettings()
        {
            base.createGuiSettings();
            Form = GuiSettings.Clone();
            GuiSettingsFile.FillObject("GuiSettings/Form", Form, false, false);
            Scrollbar = GuiSettings.Clone();
            GuiSettingsFile.FillObject("GuiSettings/Scrollbar", Scrollbar, false, false);
            ModeList = GuiSettings.Clone();
            GuiSettingsFile.FillObject("GuiSettings/ModeList", ModeList, false, false);
        }
    }

    /// <summary>
    /// The window input (cursor, posted messages) is the whole program's, so these tests run
    /// alone.
    /// </summary>
    [CollectionDefinition("Gui", DisableParallelization = true)]
    public class GuiCollection : ICollectionFixture<GuiFixture> { }

    public class GuiFixture : IDisposable
    {
        public readonly GuiApp App;

        public GuiFixture()
        {
            string cwd = Directory.GetCurrentDirectory();
            string bin = Path.GetDirectoryName(new Uri(typeof(GuiFixture).Assembly.CodeBase).LocalPath);
            GuiApp.Folder = Path.GetFullPath(Path.Combine(bin, "../../../005_TalteLinTetrik"));
            try { App = new GuiApp(); }
            finally { Directory.SetCurrentDirectory(cwd); }
        }

        public void Dispose()
        {
            App.Window.Close();
        }
    }

    /// <summary>
    /// A menu screen on a white screen whose frames run a script: at the end of each frame the
    /// next step runs (it checks what the frame did and gives the input for the next frame), and
    /// the controller's loop ends after the last step.
    /// </summary>
    public class ScriptScreen : MenuScreen
    {
        private readonly GuiApp app;
        private readonly Queue steps = new Queue();
        private const int LButtonDown = 0x201, LButtonUp = 0x202, KeyDown = 0x100, KeyUp = 0x101;
        private static readonly Type msg = typeof(Keys).Assembly.GetType("System.Windows.Forms.Msg");
        private static readonly MethodInfo post = typeof(Keys).Assembly.GetType("System.Windows.Forms.XplatUI")
            .GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);

        public ScriptScreen(GuiFixture fx) : base(fx.App.Controller, fx.App.GuiSettings)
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
            post.Invoke(null, new object[] { ((Win32BaseWindow)app.Window).Handle, Enum.ToObject(msg, m), (IntPtr)wParam, IntPtr.Zero });
        }

        public Action Press() { return delegate { Post(LButtonDown, 1); }; }

        public Action Release() { return delegate { Post(LButtonUp, 0); }; }

        public Action Key(Keys k, bool down) { return delegate { Post(down ? KeyDown : KeyUp, (int)k); }; }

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

        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }
    }
}
