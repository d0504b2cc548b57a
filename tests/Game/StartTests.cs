using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Templates;
using TalteLin.Halfling.Windows;
using TalteLin.Tests.Halfling;
using TalteLin.Tetrik;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace TalteLin.Tests.Game
{
    /// <summary>
    /// The program as Main builds it, started in a copy of its folder (Settings.xml, Data,
    /// Screenshots) and run by its own loop. At the end of each frame the next step of a script
    /// runs; input goes through window messages and the real cursor, as a user's would. An empty
    /// script stops the loop (StoppedByScript), so a job that should end the program keeps a last,
    /// empty step for the frame in which the program ends it.
    /// </summary>
    internal class ScriptedApp : App
    {
        public readonly string Folder;
        public bool StoppedByScript;
        private bool again;
        private readonly Queue steps = new Queue();
        private readonly string cwd;

        private ScriptedApp(string folder, string cwd)
        {
            Folder = folder;
            this.cwd = cwd;
        }

        /// <summary>Copies the game's folder beside the tests and starts the program in it.</summary>
        public static ScriptedApp Start()
        {
            string bin = Path.GetDirectoryName(new Uri(typeof(ScriptedApp).Assembly.CodeBase).LocalPath);
            string folder = Path.Combine(Path.GetTempPath(), "Tetrik" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            Directory.CreateDirectory(Path.Combine(folder, "Screenshots"));
            File.Copy(Path.Combine(bin, "Settings.xml"), Path.Combine(folder, "Settings.xml"));
            foreach (string f in Directory.GetFiles(Path.Combine(bin, "Data")))
                File.Copy(f, Path.Combine(folder, "Data", Path.GetFileName(f)));
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try { return new ScriptedApp(folder, cwd); }
            catch { Directory.SetCurrentDirectory(cwd); throw; }
        }

        public ScriptedApp Then(Action<ScriptedApp> step)
        {
            steps.Enqueue(step);
            return this;
        }

        /// <summary>Frames go by until the check holds (at most 100).</summary>
        public ScriptedApp Until(Func<ScriptedApp, bool> check)
        {
            int n = 0;
            return Then(a =>
            {
                if (!check(a)) again = true;
                Assert.True(++n < 100, "The program never got there.");
            });
        }

        /// <summary>A key pressed in one frame and let go in the next.</summary>
        public ScriptedApp Key(Keys k)
        {
            return Then(a => a.Post(0x100, (int)k)).Then(a => a.Post(0x101, (int)k));
        }

        /// <summary>A left click at a point of the menus' 1000 x 1000 space.</summary>
        public ScriptedApp Click(float x, float y)
        {
            return Then(a => a.Mouse.Location = new Point((int)(x * a.Display.ScreenSize.Width / 1000),
                    (int)(y * a.Display.ScreenSize.Height / 1000)))
                .Then(a => a.Post(0x201, 1)).Then(a => a.Post(0x202, 0));
        }

        public void Post(int message, int wParam)
        {
            PlatformMessages.Post((Win32BaseWindow)Window, message, wParam);
        }

        /// <summary>
        /// The program's loop, as Main runs it, until it ends (a watchdog ends it after 30 s); the
        /// folder is removed afterwards.
        /// </summary>
        public void Run()
        {
            using (new Timer(o => Controller.Exit(), null, 30000, Timeout.Infinite))
            {
                try { typeof(StandardApplication).GetMethod("run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                finally
                {
                    Directory.SetCurrentDirectory(cwd);
                    // Programs in one process share the first one's sounds (the default XML
                    // reader keeps its resource readers), so a game left running keeps its music
                    // playing into the next program's: it is stopped here.
                    foreach (CallSet c in (Stack)Play.Field(Controller, "callSetStack"))
                        if (c.Update != null && c.Update.Target is Runner)
                            ((TalteLin.Tetrik.Game)Play.Field(c.Update.Target, "game")).PlayList.Stop();
                }
            }
        }

        public void Delete()
        {
            Directory.Delete(Folder, true);
        }

        public XmlDocument SavedSettings()
        {
            XmlDocument d = new XmlDocument();
            d.Load(Path.Combine(Folder, "Settings.xml"));
            return d;
        }

        /// <summary>The object that takes the input of the top call set (menu, popup or runner).</summary>
        public object Top
        {
            get { return Controller.PeekCallSet().Input.Target; }
        }

        protected override CallSet createCallSet()
        {
            CallSet c = base.createCallSet();
            c.EndFrame += step;
            return c;
        }

        private void step(Controller con)
        {
            if (steps.Count == 0)
            {
                StoppedByScript = true;
                con.Exit();
                return;
            }
            ((Action<ScriptedApp>)steps.Peek())(this);
            if (!again) steps.Dequeue();
            again = false;
            // The script follows whatever call set the program (or the step) puts on top.
            CallSet top = con.PeekCallSet();
            if (top.EndFrame == null || Array.IndexOf(top.EndFrame.GetInvocationList(), new ControllerDelegate(step)) < 0)
                top.EndFrame += step;
        }
    }

    /// <summary>Jobs 1 and 2: the program starts in the main menu and ends through Exit.</summary>
    [CollectionDefinition("Tetrik program", DisableParallelization = true)]
    public class TetrikProgramCollection { }

    [Collection("Tetrik program")]
    public class StartTests
    {
        [Fact]
        public void StartOpensTheWindowFromSettingsWithTheMainMenu()
        {
            ScriptedApp app = ScriptedApp.Start();
            Bitmap shot = null;
            try
            {
                Assert.Equal("Tetrik", app.Window.Caption);
                Assert.Equal(new Point(40, 40), app.Window.Location);
                Assert.Equal(new Size(800, 600), app.Window.Size);
                app.Then(a => a.Mouse.Location = new Point(600, 450)).Then(a =>
                {
                    Assert.IsType<MainMenu>(a.Top);
                    Assert.Same(a.CursorArrow, a.CursorManager.Cursor);
                    string fn = a.Display.SaveScreenShot(Path.Combine(a.Folder, "shot.bmp"));
                    using (Bitmap b = new Bitmap(fn)) shot = new Bitmap(b);
                });
                app.Run();
            }
            finally { app.Delete(); }
            // The (blank, white) logo, the arrow (black and white) at the mouse, the background behind.
            Assert.True(Near(shot, 315, 80, Color.White));
            Assert.True(Near(shot, 604, 458, Color.White) && Near(shot, 604, 458, Color.Black));
            Assert.False(Near(shot, 20, 300, Color.Black));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartUpFailureShowsTheErrorBox(bool brokenStrings)
        {
            // A folder without Data, or one whose Strings.xml (read once the window is open) is cut
            // short: Main cannot build the program and reports why until the box is closed.
            string folder = Path.Combine(Path.GetTempPath(), "Tetrik" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            if (brokenStrings)
            {
                string bin = Path.GetDirectoryName(new Uri(typeof(App).Assembly.CodeBase).LocalPath);
                Directory.CreateDirectory(Path.Combine(folder, "Data"));
                File.Copy(Path.Combine(bin, "Settings.xml"), Path.Combine(folder, "Settings.xml"));
                foreach (string f in Directory.GetFiles(Path.Combine(bin, "Data")))
                    File.Copy(f, Path.Combine(folder, "Data", Path.GetFileName(f)));
                File.WriteAllText(Path.Combine(folder, "Data", "Strings.xml"), "<Strings>");
            }
            string cwd = Directory.GetCurrentDirectory();
            string shown = null;
            int ticks = 0;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                // The box is closed (as by OK) once it has stayed up for a second.
                foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                    if (f is TalteLin.Utilities.ErrorBox && ++ticks == 10) { shown = f.Text; f.BeginInvoke(new Action(f.Close)); }
            };
            t.Start();
            try
            {
                Directory.SetCurrentDirectory(folder);
                typeof(App).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            finally
            {
                t.Dispose();
                // The window Main left open (the program's process would have ended) is closed.
                foreach (System.Windows.Forms.Form f in new ArrayList(System.Windows.Forms.Application.OpenForms))
                    if (f.Text == "Tetrik") f.Close();
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(folder, true);
            }
            Assert.NotNull(shown);
        }

        [Theory]
        [InlineData("button")]
        [InlineData("hotkey")]
        [InlineData("window")]
        public void ExitEndsTheLoopAndWritesTheSettingsBack(string way)
        {
            ScriptedApp app = ScriptedApp.Start();
            XmlDocument saved;
            try
            {
                app.Then(a => { a.Window.Location = new Point(60, 70); a.Controller.DebugMode = DebugMode.Full; });
                if (way == "button") app.Click(500, 700);
                else if (way == "hotkey") app.Key(Keys.Y);
                else app.Then(a => a.Post(0x10, 0));
                app.Then(a => { });
                app.Run();
                saved = app.SavedSettings();
            }
            finally { app.Delete(); }
            Assert.False(app.StoppedByScript);
            Assert.Equal("60", saved.SelectSingleNode("Settings/Window/Location/X").InnerText);
            Assert.Equal("70", saved.SelectSingleNode("Settings/Window/Location/Y").InnerText);
            Assert.Equal("800", saved.SelectSingleNode("Settings/Window/Size/Width").InnerText);
            Assert.Equal("True", saved.SelectSingleNode("Settings/Screen/Windowed").InnerText);
            Assert.Equal("1024", saved.SelectSingleNode("Settings/Screen/FullscreenMode/Size/Width").InnerText);
            Assert.Equal("Full", saved.SelectSingleNode("Settings/Controller/DebugMode").InnerText);
        }

        private static bool Near(Bitmap b, int x, int y, Color c)
        {
            for (int i = -12; i <= 12; i++)
                for (int j = -12; j <= 12; j++)
                {
                    Color p = b.GetPixel(x + i, y + j);
                    if (Math.Abs(p.R - c.R) + Math.Abs(p.G - c.G) + Math.Abs(p.B - c.B) < 40) return true;
                }
            return false;
        }
    }
}
