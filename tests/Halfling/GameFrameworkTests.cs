using System;
using System.Drawing;
using System.Windows.Forms;
using TalteLin.Halfling.Game;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Time;
using TalteLin.Halfling.Windows;
using TalteLin.Utilities;
using Xunit;
using HKeyboard = TalteLin.Halfling.Input.Keyboard;
using HMouse = TalteLin.Halfling.Input.Mouse;

namespace TalteLin.Tests.Halfling
{
    /// <summary>The game's settings, handed to its tiles, units and view.</summary>
    internal class GameSettings : ITileSettingsProvider, IUnitSettingsProvider, IViewSettingsProvider
    {
        public IRenderer Ren;
        public TileType[] Types;
        public ManualTimer Clock = new ManualTimer();
        public Interpolator Terp;
        public Rand Dice = new Rand(5);
        public HKeyboard Board;
        public HMouse Pointer;
        public SizeF TileSize { get { return new SizeF(16, 16); } }
        public TileType[] TileTypes { get { return Types; } }
        public Rand Rand { get { return Dice; } }
        public IRenderer Renderer { get { return Ren; } }
        public Interpolator Interpolator { get { return Terp; } }
        public TalteLin.Halfling.Time.Timer Timer { get { return Clock; } }
        public SizeF LargestUnitSize { get { return new SizeF(20, 20); } }
        public HMouse Mouse { get { return Pointer; } }
        public HKeyboard Keyboard { get { return Board; } }
        public Vector2D ScrollSpeed { get { return new Vector2D(150, 70); } }
        public float ZoomSpeed { get { return 0.1f; } }
    }

    [Collection("Engine extras")]
    public class GameFrameworkTests
    {
        private readonly CoreDisplayFixture fx;
        private readonly GameSettings gs = new GameSettings();
        private readonly View2D view;

        /// <summary>
        /// The window's keyboard and mouse, and a view panned by the arrow keys and zoomed by Page
        /// Up/Down and the wheel between 0.5 and 4; the interpolator has seen five 33 ms frames,
        /// so a frame's pan is the whole scroll speed.
        /// </summary>
        public GameFrameworkTests(CoreDisplayFixture fx)
        {
            this.fx = fx;
            gs.Ren = fx.Renderer;
            gs.Board = new Win32DIKeyboard();
            gs.Pointer = new Win32DIMouse(fx.Window, false);
            gs.Terp = new Interpolator(gs.Clock, 33);
            for (int i = 1; i <= 12; i++)
            {
                gs.Clock.Time = i * 33;
                gs.Terp.Sync();
                gs.Terp.Sync();
            }
            view = new View2D(gs);
            view.MinZoom = 0.5f;
            view.MaxZoom = 4;
            view.PanLeftKey = Key.LeftArrow;
            view.PanRightKey = Key.RightArrow;
            view.PanUpKey = Key.UpArrow;
            view.PanDownKey = Key.DownArrow;
            view.ZoomInKey = Key.PageUp;
            view.ZoomOutKey = Key.PageDown;
            view.UseMouseWheelZoom = true;
            frame();
            view.SetTransform();
        }

        /// <summary>One frame's input, as the controller reads it, then the view's.</summary>
        private void frame()
        {
            fx.Window.DoEvents();
            gs.Board.Poll();
            gs.Pointer.Poll();
            view.Input();
        }

        private static Color typeColor(int i)
        {
            return Color.FromArgb(255, i * 30, 250 - i * 30, i % 2 * 200);
        }

        // Job 24: tile types and a unit type read through their XML readers; a random 40 x 30 map
        // of eight types (so some cells of the map's tree lack a type) and units drawn under a view
        // that the arrow keys panned by (-150, -70): every visible point shows its own tile's
        // colour, and the unit in view is drawn where the view puts it and found there through the
        // partition tree.
        [Fact]
        public void TilesAndUnitsDrawWhatTheViewShows()
        {
            XmlOnlyApplication app = new XmlOnlyApplication();
            app.XmlDataReader.AddObjectReader(TileType.GetXmlObjectReader(gs));
            app.XmlDataReader.AddObjectReader(UnitType.GetXmlObjectReader(gs));
            string types = "";
            for (int i = 0; i < 8; i++)
                types += "<i" + i + "><Picture><Color><A>255</A><R>" + typeColor(i).R + "</R><G>" + typeColor(i).G + "</G><B>"
                    + typeColor(i).B + "</B></Color></Picture></i" + i + ">";
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml("<Map><Types>" + types + "</Types><Unit><Animation><Interval>100</Interval><Frames><i0><Color>White</Color></i0>"
                + "</Frames></Animation></Unit></Map>");
            gs.Types = (TileType[])app.XmlDataReader.ReadObject(doc, "Map/Types", typeof(TileType[]));
            UnitType ut = (UnitType)app.XmlDataReader.ReadObject(doc, "Map/Unit", typeof(UnitType));
            TileMap map = TileMap.CreateRandom(gs, 40, 30, new SizeF(64, 64));
            int[,] kind = new int[40, 30];
            Rand r = new Rand(5);
            for (int x = 0; x < 40; x++)
                for (int y = 0; y < 30; y++)
                    kind[x, y] = r.Roll(0, 7);
            UnitManager units = new UnitManager(gs, new RectF(0, 0, 640, 480), new SizeF(64, 64));
            foreach (RectF at in new RectF[] { new RectF(10, 10, 20, 20), new RectF(160, 80, 20, 20), new RectF(480, 300, 20, 20) })
                units.AddUnit(new Unit(gs, at, ut));
            units.Update();
            Assert.Single(units.FindInRect(new RectF(150, 70, 320, 240)));
            try
            {
                PlatformMessages.Keys(fx.Window, PlatformMessages.KeyDown, Keys.Right, Keys.Down);
                frame();
            }
            finally
            {
                PlatformMessages.Keys(fx.Window, PlatformMessages.KeyUp, Keys.Right, Keys.Down);
                fx.Window.DoEvents();
            }
            Assert.Equal(new Vector2D(-150, -70), view.ViewOffset);
            Bitmap shot = fx.Shoot(delegate { view.SetTransform(); map.Draw(); });
            int wrong = 0;
            for (int x = 0; x < 320; x += 4)
                for (int y = 0; y < 240; y += 4)
                {
                    Color want = typeColor(kind[(x + 150) / 16, (y + 70) / 16]);
                    Color p = shot.GetPixel(x, y);
                    if (Math.Abs(p.R - want.R) > 10 || Math.Abs(p.G - want.G) > 10 || Math.Abs(p.B - want.B) > 10)
                        wrong++;
                }
            Assert.Equal(0, wrong);
            shot = fx.Shoot(delegate { view.SetTransform(); units.Draw(); });
            Assert.Equal(400, CoreDisplayFixture.Count(shot, new Rectangle(10, 10, 20, 20), Color.White));
            Assert.Equal(400, CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 320, 240), Color.White));
        }

        // The wheel zooms by three zoom steps about the map point under the cursor, which stays
        // under it; the zoom keys zoom about the screen centre; zoom stays within its bounds, and
        // F1 resets the view.
        [Fact]
        public void WheelZoomKeepsThePointUnderTheCursor()
        {
            Cursor.Position = fx.Window.ClientToScreen(new Point(100, 60));
            frame();
            view.SetTransform();
            Vector2D under = view.UntransformedCursorLoc;
            try
            {
                PlatformMessages.Post(fx.Window, PlatformMessages.MouseWheel, 120 << 16);
                frame();
                view.SetTransform();
                Assert.Equal(1.3f, view.Zoom, 4);
                Vector3D onScreen = fx.Renderer.State.View.GetMatrix().TransformVector(new Vector3D(under.X, under.Y, 0));
                Assert.Equal(100f, onScreen.X, 3);
                Assert.Equal(60f, onScreen.Y, 3);
                PointF centre = view.UntransformedScreenRect.Center;
                PlatformMessages.Keys(fx.Window, PlatformMessages.KeyDown, Keys.Next);
                frame();
                view.SetTransform();
                Assert.Equal(1.2f, view.Zoom, 4);
                Assert.Equal(centre.X, view.UntransformedScreenRect.Center.X, 3);
                Assert.Equal(centre.Y, view.UntransformedScreenRect.Center.Y, 3);
                for (int i = 0; i < 10; i++)
                {
                    PlatformMessages.Post(fx.Window, PlatformMessages.MouseWheel, -120 << 16);
                    frame();
                }
                Assert.Equal(0.5f, view.Zoom);
                PlatformMessages.Keys(fx.Window, PlatformMessages.KeyUp, Keys.Next);
                PlatformMessages.Keys(fx.Window, PlatformMessages.KeyDown, Keys.F1);
                frame();
                Assert.Equal(1f, view.Zoom);
                Assert.Equal(new Vector2D(0, 0), view.ViewOffset);
            }
            finally
            {
                PlatformMessages.Keys(fx.Window, PlatformMessages.KeyUp, Keys.Next, Keys.F1);
                fx.Window.DoEvents();
            }
        }

        private class Spot : IUnit
        {
            public RectF At;
            public UnitManager Owner;
            public Spot(float x, float y, float w, float h) { At = new RectF(x, y, w, h); }
            public RectF Position { get { return At; } }
            public void Update() { if (Owner != null) Owner.KillUnit(this); }
            public void Draw() { }
        }

        // The partition tree finds objects that sit in a half, straddle a dividing line or lie
        // outside its region, by equal place, being within, containing, overlapping and centre
        // distance; a unit killed during the manager's update leaves at its end.
        [Fact]
        public void TreeFindsObjectsAndKilledUnitsLeave()
        {
            UnitManager units = new UnitManager(gs, new RectF(0, 0, 256, 128), new SizeF(32, 32));
            Spot a = new Spot(1, 1, 10, 10), b = new Spot(120, 60, 20, 20), c = new Spot(200, 100, 10, 10);
            Spot whole = new Spot(0, 0, 256, 128), outside = new Spot(300, 300, 5, 5);
            BspTree tree = new BspTree(new RectF(0, 0, 256, 128), new SizeF(32, 32));
            foreach (Spot s in new Spot[] { a, b, c, whole, outside })
            {
                tree.AddObject(s);
                units.AddUnit(s);
            }
            Assert.Equal(new IBspObject[] { b }, tree.FindAt(new RectF(120, 60, 20, 20)));
            Assert.Equal(new IBspObject[] { a, b }, tree.FindWithin(new RectF(0, 0, 150, 100)));
            Assert.Equal(new IBspObject[] { b, whole }, tree.FindContains(new RectF(125, 65, 5, 5)));
            Assert.Equal(new IBspObject[] { c, b, whole }, tree.FindIntersectsWith(new RectF(100, 50, 110, 55)));
            Assert.Equal(new IBspObject[] { c, b, whole }, tree.FindInRange(new Vector2D(130, 70), 100));
            Assert.True(tree.Contains(outside));
            tree.RemoveObject(b);
            Assert.False(tree.Contains(b));
            b.Owner = units;
            units.Update();
            Assert.False(units.Contains(b));
            Assert.Equal(4, units.Units.Length);
        }
    }
}
