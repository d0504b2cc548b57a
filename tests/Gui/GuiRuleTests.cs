using System;
using System.Drawing;
using System.Linq;
using TalteLin.Halfling;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Input;
using TalteLin.Tests.Game;
using Xunit;
using Keys = System.Windows.Forms.Keys;
using static TalteLin.Tests.Gui.ScriptScreen;

namespace TalteLin.Tests.Gui
{
    /// <summary>
    /// The rules the Gui jobs rest on: modes and states, selection limits, scrolling bounds,
    /// form constraints.
    /// </summary>
    [Collection("Gui")]
    public class GuiRuleTests
    {
        private readonly ScriptScreen s;

        public GuiRuleTests(PlayFixture fx)
        {
            s = new ScriptScreen(fx);
        }

        // A mouse click and a hotkey press each click an active button only; an invisible one is
        // not there.
        [Theory]
        [InlineData(Mode.Active, 2)]
        [InlineData(Mode.Invisible, 0)]
        public void OnlyAnActiveButtonClicks(Mode mode, int clicks)
        {
            Button b = s.Add(new Button(s.Gs), 50, 50, 250, 100);
            b.Hotkey = Key.B;
            b.Mode = mode;
            int n = 0;
            b.Clicked += delegate { n++; };
            s.Run(s.Click(In(b, 20, 20)), s.Key(Keys.B, true), s.Key(Keys.B, false), Do(delegate { }));
            Assert.Equal(clicks, n);
            Assert.Equal(mode == Mode.Active ? State.Over : State.Disabled, b.State);
        }

        [Fact]
        public void ChildrenOfAFrameWithDisabledChildrenDoNotClick()
        {
            Frame f = s.Add(new Frame(s.Gs), 50, 50, 500, 500);
            Button b = new Button(s.Gs);
            b.Position = new RectF(100, 100, 500, 300);
            f.AddChild(b);
            f.ChildrenMode = Mode.Disabled;
            int n = 0;
            b.Clicked += delegate { n++; };
            s.Run(s.Click(In(b, 20, 20)), Do(delegate
                {
                    Assert.Equal(0, n);
                    Assert.Equal(State.Disabled, b.State);
                    f.ChildrenMode = Mode.Active;
                }), s.Press(), s.Release(), Do(() => Assert.Equal(1, n)));
        }

        // At the limit the oldest selection goes, and an item selected again is held once; a
        // limit of zero selects nothing, yet every call reports a change.
        [Theory]
        [InlineData(2, new int[] { 1, 2 })]
        [InlineData(0, new int[0])]
        public void ListBoxKeepsItsSelectionToTheLimit(int max, int[] left)
        {
            ListBox list = new ListBox(s.Gs);
            ListItem[] items = { new ListItem(s.Gs), new ListItem(s.Gs), new ListItem(s.Gs) };
            list.AddItems(items);
            list.MaxSelectedItems = max;
            int changes = 0;
            list.SelectionChanged += delegate { changes++; };
            foreach (ListItem i in items) i.Select();
            items[2].Select();
            Assert.Equal(left.Select(i => (IItem)items[i]).ToArray(), list.SelectedItems);
            Assert.Equal(4, changes);
            Assert.Throws<HalflingException>(() => list.MaxSelectedItems = -1);
        }

        [Fact]
        public void ListHotkeysStopAtTheEndsOfTheList()
        {
            ListBox list = s.Add(new ListBox(s.Gs), 50, 50, 300, 300);
            list.NextItemHotkey = Key.N;
            list.PrevItemHotkey = Key.P;
            ListItem first = new ListItem(s.Gs), last = new ListItem(s.Gs);
            list.AddItems(first, last);
            last.Select();
            int changes = 0;
            list.SelectionChanged += delegate { changes++; };
            s.Run(s.Key(Keys.N, true), s.Key(Keys.N, false), Do(() => Assert.Equal(0, changes)),
                s.Key(Keys.P, true), s.Key(Keys.P, false), s.Key(Keys.P, true), s.Key(Keys.P, false), Do(delegate
                {
                    Assert.True(first.Selected);
                    Assert.Equal(1, changes);
                }));
        }

        // A shrinking list keeps to the width of its items when it is scrolled down.
        [Fact]
        public void ShrinkingListKeepsItsWidthWhenScrolled()
        {
            ListBox list = s.Add(new ListBox(s.Gs), 50, 50, 700, 300);
            list.Stretch = false;
            list.AutoShrink = true;
            ListItem[] items = new ListItem[10];
            for (int i = 0; i < items.Length; i++) list.AddItem(items[i] = new ListItem(s.Gs));
            int width = 0;
            s.Run(Do(delegate { width = list.AbsolutePosition.Width; items[9].Select(); }), Do(() => list.AutoShrink = true), Do(delegate { }));
            Assert.False(list.ItemIsShown(items[0]));
            Assert.Equal(width, list.AbsolutePosition.Width);
        }

        // Items that fit start at the list's top left corner with no scrollbar, whichever way
        // they are arranged.
        [Theory]
        [InlineData(ArrangeMode.Vertical)]
        [InlineData(ArrangeMode.Horizontal)]
        public void ListBoxItemsThatFitStartAtItsCorner(ArrangeMode arrange)
        {
            ListBox list = s.Add(new ListBox(s.Gs), 50, 50, 700, 600);
            list.ArrangeMode = arrange;
            ListItem first = new ListItem(s.Gs);
            list.AddItems(first, new ListItem(s.Gs));
            s.Run(Do(delegate { }));
            Assert.Equal(In(list, 3, 2), first.AbsolutePosition.Location);
            Assert.Equal(Mode.Invisible, ((Scrollbar)Play.Field(list, "scrollbar")).Mode);
        }

        // Values are held to the range whether set, stepped or left outside by a new bound;
        // only a real change is reported; a reversed bar keeps its value.
        [Fact]
        public void ScrollbarKeepsItsValueInItsRange()
        {
            HorizontalScrollbar bar = s.Add(new HorizontalScrollbar(s.Gs), 350, 350, 300, 80);
            bar.MinValue = 2;
            bar.MaxValue = 8;
            int changes = 0;
            bar.ValueChanged += delegate { changes++; };
            bar.Value = 100;
            Assert.Equal(8, bar.Value);
            bar.Value = -5;
            Assert.Equal(2, bar.Value);
            Rect r = bar.AbsolutePosition;
            s.Run(s.Click(new Point(r.Left + 10, r.Top + 10)), Do(delegate { }));
            Assert.Equal(2, bar.Value);
            Assert.Equal(2, changes);
            bar.Value = 8;
            bar.MaxValue = 5;
            Assert.Equal(5, bar.Value);
            Assert.Equal(4, changes);
            bar.ReverseDirection = true;
            Assert.Equal(5, bar.Value);
            Assert.Throws<HalflingException>(() => bar.PaddleSize = 0);
            Assert.Throws<HalflingException>(() => bar.IncrementCount = 0);
        }

        // Each orientation draws its own paddle picture from the settings; on a bar shorter
        // than its two buttons they share its length.
        [Fact]
        public void ScrollbarsDrawThePaddlePictureOfTheirOrientation()
        {
            GuiSettings gs = s.Gs.Clone();
            gs.HorizontalScrollbarPaddlePicture = s.Gs.CheckButtonSelectedPicture;
            s.Add(new HorizontalScrollbar(gs), 350, 350, 300, 80).MaxValue = 10;
            s.Add(new VerticalScrollbar(gs), 50, 50, 80, 600).MaxValue = 10;
            VerticalScrollbar low = s.Add(new VerticalScrollbar(gs), 850, 50, 80, 60);
            Bitmap shot = null;
            s.Run(Do(() => shot = s.Shot()));
            Rect less = ((IItem)Play.Field(low, "buttonLess")).AbsolutePosition, more = ((IItem)Play.Field(low, "buttonMore")).AbsolutePosition;
            Assert.Equal(less.Bottom, more.Top);
            Assert.InRange(less.Bottom, less.Top + 1, more.Bottom - 1);
            Assert.InRange(more.Bottom, less.Top, low.AbsolutePosition.Bottom);
            Assert.Equal(Grey(gs.HorizontalScrollbarPaddlePicture[0]), Grey(shot, 333, 234));
            Assert.Equal(Grey(gs.VerticalScrollbarPaddlePicture[0]), Grey(shot, 70, 95));
        }

        // A refused close leaves the form open; closing reports once; moving and sizing keep
        // to the bounds and the minimum size, and a maximum size of width 0 leaves the width free.
        [Fact]
        public void FormKeepsToItsBoundsSizeAndClosingAnswer()
        {
            Form form = s.Add(new Form(s.Gs), 100, 300, 400, 300);
            form.Movable = true;
            form.Sizable = true;
            form.Bounds = new RectF(50, 0, 950, 1000);
            form.MinSize = new SizeF(300, 200);
            form.MaxSize = new SizeF(0, 800);
            bool allow = false;
            int closed = 0;
            form.Closing += f => allow;
            form.Closed += delegate { closed++; };
            Rect r = form.AbsolutePosition;
            Func<Point> close = () => In((IItem)Play.Field(form, "buttonClose"), 5, 5);
            s.Run(s.At(new Point(r.Left + 30, r.Top + 10)), s.Press(), s.At(new Point(r.Left - 100, r.Top + 10)),
                s.Release(), Do(delegate
                {
                    Assert.Equal(40, form.AbsolutePosition.Left);   // 50 of 1000 of 800 pixels
                    r = form.AbsolutePosition;
                    s.Move(new Point(r.Right - 2, r.Top + 60));
                }), s.Press(), Do(() => s.Move(new Point(r.Left + 10, r.Top + 60))), s.Release(), Do(delegate
                {
                    Assert.InRange(form.AbsolutePosition.Width, 239, 241);   // 300 of 1000 of 800
                    s.Move(close());
                }), s.Press(), s.Release(), Do(delegate
                {
                    Assert.Equal(Mode.Active, form.Mode);
                    allow = true;
                }), s.Press(), s.Release(), Do(delegate { }));
            Assert.Equal(Mode.Invisible, form.Mode);
            form.Close();
            Assert.Equal(1, closed);
        }
    }
}
