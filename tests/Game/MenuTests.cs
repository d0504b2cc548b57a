/*
 * Tests of the Tetrik program driven through ScriptedApp. Each test chains key presses with checks
 * (Then, Until), runs the chain with app.Run, deletes the app in a finally block and then asserts
 * StoppedByScript. The steps read private state through Play.Field and fill locals that later
 * steps and the final asserts compare. StartGame and the Shot and White helpers are shared by the
 * tests.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Gui;
using TalteLin.Tetrik;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace TalteLin.Tests.Game
{
    /// <summary>Jobs 7 to 10: the pause menu, display and game options, screenshots.</summary>
    [Collection("Tetrik program")]
    public class MenuTests
    {
        private static int Depth(ScriptedApp a)
        {
            // Counts the controller's private callSetStack; the exit check uses it to tell a
            // replaced top from one pushed above the game.
            return ((Stack)Play.Field(a.Controller, "callSetStack")).Count;
        }

        /// <summary>Hotseat, then Start: the default game of two computer players.</summary>
        private static ScriptedApp StartGame(ScriptedApp app)
        {
            // The Then asserts a Runner is on top, so callers' later steps can cast a.Top to
            // Runner.
            return app.Key(Keys.Add).Key(Keys.Add).Then(a => Assert.IsType<Runner>(a.Top));
        }

        [Fact]
        public void PauseMenuFreezesTheGameOpensTheOptionsReturnsAndExits()
        {
            ScriptedApp app = ScriptedApp.Start();
            // These locals are filled by one step and read by later steps, since all of them run
            // only inside app.Run.
            Runner runner = null;
            TalteLin.Tetrik.Game game = null;
            int frame = 0;
            try
            {
                StartGame(app).Then(a =>
                {
                    runner = (Runner)a.Top;
                    game = (TalteLin.Tetrik.Game)Play.Field(runner, "game");
                }).Key(Keys.Escape).Then(a =>
                {
                    Assert.IsType<GameMenu>(a.Top);
                    Assert.True(a.CursorManager.Show);
                    Assert.False((bool)Play.Field(game.PlayList, "playing"));
                    // The paused frame number; after the options and display menus are closed it
                    // must be unchanged, which shows the runner did not advance while paused.
                    frame = runner.Frame;
                })
                .Key(Keys.G).Then(a => Assert.IsType<GameOptionsMenu>(a.Top)).Key(Keys.Escape)
                .Key(Keys.D).Then(a => Assert.IsType<DisplayMenu>(a.Top)).Key(Keys.C)
                .Then(a => { Assert.IsType<GameMenu>(a.Top); Assert.Equal(frame, runner.Frame); })
                .Key(Keys.R).Then(a =>
                {
                    // Resume gives back the same runner, hides the cursor and restarts the play
                    // list; the following Until waits for a new frame before the exit keys are
                    // sent.
                    Assert.Same(runner, a.Top);
                    Assert.False(a.CursorManager.Show);
                    Assert.True((bool)Play.Field(game.PlayList, "playing"));
                }).Until(a => runner.Frame > frame)
                .Key(Keys.Escape).Key(Keys.E).Then(a =>
                {
                    // The main menu takes the game's place, not a place above it.
                    Assert.IsType<MainMenu>(a.Top);
                    // A depth of 1 means the game's entry was replaced rather than left under the
                    // menu.
                    Assert.Equal(1, Depth(a));
                    Assert.True(a.CursorManager.Show);
                    Assert.Null(game.PlayList.CurrentTrack);
                });
                app.Run();
            }
            finally { app.Delete(); }
            // Checked outside the try, after Delete, so cleanup happens even when this fails.
            Assert.True(app.StoppedByScript);
        }

        [Fact]
        public void DisplayOptionsApplyThroughAResetAndCancelLeavesThem()
        {
            ScriptedApp app = ScriptedApp.Start();
            int resets = 0;
            ScreenMode mode = new ScreenMode();
            try
            {
                // The handler is added before any key, so resets counts every reset the following
                // keys cause; the count stays 1 after the cancelled second pass.
                app.Then(a => a.Display.AfterReset += d => resets++)
                    .Key(Keys.OemPipe).Key(Keys.W).Key(Keys.Down).Key(Keys.Return).Then(a =>
                    {
                        ListBox modes = (ListBox)Play.Field(a.Top, "displayModeList");
                        // The last mode in the list is picked and its ScreenMode kept, so the
                        // screen, display size and window size can be compared with it after O
                        // applies.
                        ModeItem last = (ModeItem)modes[modes.NumItems - 1];
                        last.Select();
                        mode = last.ScreenMode;
                    }).Key(Keys.V).Key(Keys.O).Then(a => { })
                    .Then(a =>
                    {
                        Assert.IsType<MainMenu>(a.Top);
                        Assert.Equal(1, resets);
                        Assert.False(a.Display.Screen.Windowed);
                        Assert.True(a.Display.Screen.VerticalSync);
                        Assert.Equal(mode, a.Display.Screen.FullscreenMode);
                        Assert.Equal(mode.Size, a.Display.ScreenSize);
                        Assert.Equal(mode.Size, a.Window.Size);
                    })
                    .Key(Keys.OemPipe).Then(a => ((ListItem)Play.Field(a.Top, "windowModeWindowedItem")).Select())
                    .Key(Keys.V).Key(Keys.C).Then(a => { })
                    .Then(a =>
                    {
                        Assert.IsType<MainMenu>(a.Top);
                        Assert.Equal(1, resets);
                        Assert.False(a.Display.Screen.Windowed);
                        Assert.True(a.Display.Screen.VerticalSync);
                    });
                app.Run();
            }
            finally { app.Delete(); }
            Assert.True(app.StoppedByScript);
        }

        [Fact]
        public void GameOptionsApplyTheDebugModeAtOnceAndScaleTheGameView()
        {
            ScriptedApp app = ScriptedApp.Start();
            Bitmap corner = null, none = null;
            // The Draw handler overwrites view on every drawn frame, so after app.Run it holds the
            // projection of a frame drawn after Scale View was turned on; unscaled keeps the first
            // one.
            Matrix view = new Matrix(), unscaled = new Matrix();
            try
            {
                // The arrow is kept away from the corner.
                app.Then(a => a.Mouse.Location = new Point(600, 450)).Key(Keys.Divide).Then(a =>
                {
                    ((ListItem)Play.Field(a.Top, "debugModeCornerItem")).Select();
                    // Selecting the item sets the controller's debug mode at once, before the menu
                    // is closed.
                    Assert.Equal(DebugMode.Corner, a.Controller.DebugMode);
                }).Then(a => corner = Shot(a)).Key(Keys.Escape)
                .Then(a => { Assert.Equal(DebugMode.None, a.Controller.DebugMode); none = Shot(a); })
                // A small map fits the window, so only Scale View stretches it; the projection is
                // taken as the game draws.
                .Then(a => new TalteLin.Tetrik.Game(a, 8, 12, 99, 33).Activate())
                .Then(a => a.Controller.PeekCallSet().Draw += c => view = (Matrix)a.Renderer.State.Projection)
                .Then(a => { unscaled = view; Assert.Equal(Matrix.ProjectionOrthogonal(a.Display), view); })
                .Key(Keys.Escape).Key(Keys.G).Key(Keys.Add).Key(Keys.Return).Key(Keys.R).Then(a => { })
                .Then(a =>
                {
                    Assert.True(a.Settings.ScaleView);
                    // The setting is also checked in the settings file, not only in memory.
                    Assert.True(a.SettingsFile.ReadBool("Settings/GameOptions/ScaleView"));
                });
                app.Run();
            }
            finally { app.Delete(); }
            Assert.True(app.StoppedByScript);
            // The frame rate in the corner, white on the dimmed screen, then gone.
            Assert.True(White(corner) > 20);
            // With the debug mode back to None, no white pixel is left in the corner.
            Assert.Equal(0, White(none));
            Assert.NotEqual(unscaled, view);
        }

        [Fact]
        public void YInAGameSavesTheNextNumberedScreenshot()
        {
            ScriptedApp app = ScriptedApp.Start();
            string dir = Path.Combine(app.Folder, "Screenshots");
            Size size = new Size();
            Bitmap shot = null;
            try
            {
                StartGame(app).Key(Keys.Y).Then(a => Assert.True(File.Exists(Path.Combine(dir, "Screen000.bmp"))))
                    .Key(Keys.Y).Then(a =>
                    {
                        // The bitmap is copied and the one read from the file disposed, so the
                        // file is released before app.Delete runs.
                        using (Bitmap b = new Bitmap(Path.Combine(dir, "Screen001.bmp"))) shot = new Bitmap(b);
                        size = a.Display.ScreenSize;
                    });
                app.Run();
            }
            finally { app.Delete(); }
            Assert.True(app.StoppedByScript);
            Assert.Equal(size, shot.Size);
            // The game's field in the middle, the background at the side.
            Assert.NotEqual(shot.GetPixel(400, 300), shot.GetPixel(20, 300));
            // The side pixel must not be pure black, so the background was drawn there.
            Assert.NotEqual(Color.FromArgb(0, 0, 0).ToArgb(), shot.GetPixel(20, 300).ToArgb());
        }

        private static Bitmap Shot(ScriptedApp a)
        {
            // The file is read at the name SaveScreenShot returns; the tick count gives each shot
            // its own name.
            string fn = a.Display.SaveScreenShot(Path.Combine(a.Folder, "shot" + Environment.TickCount + ".bmp"));
            using (Bitmap b = new Bitmap(fn)) return new Bitmap(b);
        }

        /// <summary>White pixels in the top left corner, where the frame rate is written.</summary>
        private static int White(Bitmap b)
        {
            // Scans the 120 by 16 pixel corner and counts pixels whose red, green and blue are all
            // above 240.
            int n = 0;
            for (int x = 0; x < 120; x++)
                for (int y = 0; y < 16; y++)
                    if (b.GetPixel(x, y).R > 240 && b.GetPixel(x, y).G > 240 && b.GetPixel(x, y).B > 240) n++;
            return n;
        }
    }
}
