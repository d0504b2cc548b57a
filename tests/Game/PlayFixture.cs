using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Input;
using TalteLin.Tetrik;
using Xunit;

namespace TalteLin.Tests.Game
{
    /// <summary>
    /// One program for all the play tests, started in the folder that holds Settings.xml and Data
    /// (copied beside the tests from the game's project). The game reads its files from Data, the
    /// working directory, while it runs, so the tests keep that directory until they end.
    /// </summary>
    [CollectionDefinition("Tetrik", DisableParallelization = true)]
    public class PlayCollection : ICollectionFixture<PlayFixture> { }

    public class PlayFixture : IDisposable
    {
        internal readonly App App;
        private readonly string cwd = Directory.GetCurrentDirectory();
        private TalteLin.Tetrik.Game last;

        public PlayFixture()
        {
            Directory.SetCurrentDirectory(Path.GetDirectoryName(new Uri(typeof(PlayFixture).Assembly.CodeBase).LocalPath));
            App = new App();
        }

        /// <summary>A new game; the last one's music is stopped, as only one plays at a time.</summary>
        internal TalteLin.Tetrik.Game NewGame(int columns, int rows, int rounds, int pace)
        {
            if (last != null) last.PlayList.Stop();
            return last = new TalteLin.Tetrik.Game(App, columns, rows, rounds, pace);
        }

        public void Dispose()
        {
            if (last != null) last.PlayList.Stop();
            App.Controller.Exit();
            App.Window.Close();
            Directory.SetCurrentDirectory(cwd);
        }
    }

    /// <summary>Helpers that reach the game's own state and drive it as the controller does.</summary>
    internal static class Play
    {
        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        public static Player[] Players(TalteLin.Tetrik.Game game)
        {
            return (Player[])((ArrayList)Field(game.PlayerManager, "players")).ToArray(typeof(Player));
        }

        /// <summary>Polled input, input, then update through the game's call set, n times.</summary>
        public static void Frames(TalteLin.Tetrik.Game game, int n)
        {
            CallSet cs = game.GetCallSet();
            for (int i = 0; i < n; i++)
            {
                game.App.Keyboard.Poll();
                game.App.Mouse.Poll();
                cs.InvokeInput(game.App.Controller);
                cs.InvokeUpdate(game.App.Controller);
            }
        }

        /// <summary>One drawn frame, as the controller draws it.</summary>
        public static void Draw(TalteLin.Tetrik.Game game)
        {
            game.App.Display.BeginFrame();
            game.GetCallSet().InvokeDraw(game.App.Controller);
            game.App.Renderer.Flush();
            game.App.Display.EndFrame();
        }

        public static Patch Add(TalteLin.Tetrik.Game game, Player owner, int shape, int rot, int column, float y, float force)
        {
            Patch p = new Patch(game, game.PatchManager, owner, game.Rules.Shapes[shape], rot, column, y, force, null);
            game.PatchManager.AddPatch(p);
            return p;
        }

        public static HumanPlayer Human(TalteLin.Tetrik.Game game, Color color, Team team)
        {
            return new HumanPlayer(game, color, team, 0, new TalteLin.Tetrik.Keyboard(game));
        }
    }

    /// <summary>A keyboard whose keys the test holds down and lets go; Next moves to a new frame.</summary>
    internal class HeldKeyboard : TalteLin.Halfling.Input.Keyboard
    {
        public ArrayList Down = new ArrayList();
        private ArrayList wasDown = new ArrayList();

        public void Next() { wasDown = new ArrayList(Down); }
        public override void Poll() { }
        public override bool KeysDown(params Key[] keys) { foreach (Key k in keys) if (!Down.Contains(k)) return false; return true; }
        public override bool KeysWereDown(params Key[] keys) { foreach (Key k in keys) if (!wasDown.Contains(k)) return false; return true; }
        public override bool KeysPressed(params Key[] keys) { return KeysDown(keys) && !KeysWereDown(keys); }
        public override bool KeysReleased(params Key[] keys) { return !KeysDown(keys) && KeysWereDown(keys); }
        public override Key[] KeyDownSet { get { return (Key[])Down.ToArray(typeof(Key)); } }
        public override Key[] KeyWasDownSet { get { return (Key[])wasDown.ToArray(typeof(Key)); } }
        public override string DebugText { get { return ""; } }
    }

    /// <summary>A mouse moved and clicked by the test; Next moves to a new frame.</summary>
    internal class HeldMouse : TalteLin.Halfling.Input.Mouse
    {
        public ArrayList Down = new ArrayList();
        public int MoveX;
        private ArrayList wasDown = new ArrayList();

        public void Next() { wasDown = new ArrayList(Down); MoveX = 0; }
        public override void Poll() { }
        public override bool ButtonDown(MouseButton b) { return Down.Contains(b); }
        public override bool ButtonWasDown(MouseButton b) { return wasDown.Contains(b); }
        public override bool ButtonPressed(MouseButton b) { return ButtonDown(b) && !ButtonWasDown(b); }
        public override bool ButtonReleased(MouseButton b) { return !ButtonDown(b) && ButtonWasDown(b); }
        public override Point Location { get { return Point.Empty; } set { } }
        public override Point ScreenLocation { get { return Point.Empty; } set { } }
        public override Point RelativePos { get { return new Point(MoveX, 0); } }
        public override int RelativeWheelPos { get { return 0; } }
        public override bool HideCursor { get { return false; } set { } }
        public override void Trap() { }
        public override void Trap(TalteLin.Halfling.Geometry.Rect area) { }
        public override void Untrap() { }
        public override string DebugText { get { return ""; } }
    }
}
