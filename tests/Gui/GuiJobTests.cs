/*
 * Tests of the Gui controls running on a ScriptScreen over the shared PlayFixture, with real
 * window input and drawing. Each test places controls on the 1000-unit scale and gives Run a
 * script of steps, one per frame. Each step runs at the end of a frame, and any input it posts is
 * handled in the next frame, so a check comes one step after the input it depends on. Results are
 * read from control state or from a screenshot, whose pixels are compared by grey level with the
 * pictures Gui.xml names.
 */
using System;
using System.Drawing;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Input;
using TalteLin.Tests.Game;
using Xunit;
using Keys = System.Windows.Forms.Keys;
using static TalteLin.Tests.Gui.ScriptScreen;

namespace TalteLin.Tests.Gui
{
    /// <summary>
    /// Job 22: the Gui on a menu screen run by the controller, with the settings the game reads
    /// from Data/Gui.xml and input through the window.
    /// </summary>
    [Collection("Gui")]
    public class GuiJobTests
    {
        /// <summary>
        /// The fixture holds the program that all tests share, and this class reaches its settings
        /// through it.
        /// </summary>
        private readonly PlayFixture fx;
        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so every test starts with
        /// a fresh, empty script screen.
        /// </summary>
        private readonly ScriptScreen s;

        public GuiJobTests(PlayFixture fx)
        {
            this.fx = fx;
            s = new ScriptScreen(fx);
        }

        /// <summary>
        /// The window is 800 x 600 pixels, so a control at (50, 50) on the 1000 scale starts at
        /// pixel (40, 30). Each pixel checked below lies inside one control.
        /// </summary>
        [Fact]
        public void MenuScreenDrawsItsControlsWithThePicturesOfGuiXml()
        {
            Button button = s.Add(new Button(s.Gs), 50, 50, 250, 100);
            CheckButton check = s.Add(new CheckButton(s.Gs), 50, 200, 250, 100);
            Label label = s.Add(new Label(s.Gs), 50, 350, 250, 100);
            // Without text the label would draw no dark pixels, and the scan further down would
            // find nothing.
            label.TextRenderer.Text = "Label";
            ListDropper dropper = s.Add(new ListDropper(s.Gs), 350, 50, 250, 100);
            ListBox list = new ListBox(s.Gs);
            list.AutoShrink = true;
            // The list gets no position of its own; it shows only as the dropper's drop-down list.
            s.AddGui(list);
            ListItem first = new ListItem(s.Gs), second = new ListItem(s.Gs);
            list.AddItems(first, second);
            dropper.TargetListBox = list;
            // The first item is selected before the list is shown, so its highlight tile can be
            // told apart from the second item's face.
            first.Select();
            dropper.Show = true;
            HorizontalScrollbar bar = s.Add(new HorizontalScrollbar(s.Gs), 350, 350, 300, 80);
            bar.MaxValue = 10;
            Form form = s.Add(new Form(s.Gs), 50, 500, 400, 300);
            Bitmap shot = null;
            // There is a single step, so the shot is taken at the end of the first drawn frame,
            // and then the loop ends.
            s.Run(new Action(delegate { shot = s.Shot(); }));

            IPicture[,] tile = s.Gs.TilePicture;
            // (41, 31) is one pixel inside the button's corner at (40, 30), which is the border
            // tile; (46, 36) lies far enough in to fall on the face tile.
            Assert.Equal(Grey(tile[0, 0]), Grey(shot, 41, 31));                             // button border
            Assert.Equal(Grey(tile[0, 4]), Grey(shot, 46, 36));                             // button face
            Assert.Equal(Grey(s.Gs.CheckButtonDeselectedPicture[0]), Grey(shot, 60, 150));  // check box, not checked
            // The label's text is not at a known pixel, so the whole label area (40..240,
            // 210..270) is scanned for any pixel with a red value below 0x60.
            bool text = false;
            for (int x = 40; x < 240; x++)
                for (int y = 210; y < 270; y++) text |= shot.GetPixel(x, y).R < 0x60;
            Assert.True(text);                          // label text
            Assert.Equal(Grey(s.Gs.ListDropperButtonHidePicture[0]), Grey(shot, 450, 60));  // dropper's hide picture
            Assert.Equal(Grey(tile[2, 4]), Grey(shot, 300, 100));                           // selected list item
            Assert.Equal(Grey(tile[0, 4]), Grey(shot, 300, 135));                           // other list item
            Assert.Equal(Grey(s.Gs.HorizontalScrollbarPaddlePicture[0]), Grey(shot, 333, 234)); // scrollbar paddle
            Assert.Equal(Grey(tile[0, 4]), Grey(shot, 450, 234));                           // scrollbar track
            Assert.Equal(Grey(s.Gs.WindowTitleBarPicture[0]), Grey(shot, 60, 310));        // form title bar
            Assert.Equal(Grey(tile[0, 4]), Grey(shot, 100, 400));                           // form client
        }

        /// <summary>
        /// A key-down alone does not click, and the click comes with the key-up. The cursor is
        /// moved away from the button first, so that only the hotkey can cause the second click.
        /// </summary>
        [Fact]
        public void ButtonClicksByMouseAndByItsHotkey()
        {
            Button b = s.Add(new Button(s.Gs), 50, 50, 250, 100);
            b.Hotkey = Key.B;
            int clicks = 0;
            b.Clicked += delegate { clicks++; };
            // Each Do step runs one frame after the release before it, so the release has already
            // been handled when the count is checked.
            s.Run(s.Click(In(b, 20, 20)), Do(() => Assert.Equal(1, clicks)),
                s.At(new Point(590, 430)), s.Key(Keys.B, true), Do(() => Assert.Equal(1, clicks)),
                s.Key(Keys.B, false), Do(() => Assert.Equal(2, clicks)));
        }

        /// <summary>
        /// A second click on a check button clears it. Once the two buttons are in a group,
        /// selecting one clears the other, and selecting an item that is already selected does not
        /// add it a second time.
        /// </summary>
        [Fact]
        public void CheckButtonTogglesAndAnItemGroupKeepsOneSelected()
        {
            CheckButton one = s.Add(new CheckButton(s.Gs), 50, 50, 250, 100);
            CheckButton two = s.Add(new CheckButton(s.Gs), 50, 200, 250, 100);
            Bitmap shot = null;
            // The shot is taken while the first box is checked; the button at (50, 50) covers
            // pixel (60, 60).
            s.Run(s.Click(In(one, 80, 20)), Do(() => { Assert.True(one.Selected); shot = s.Shot(); }),
                s.Click(In(one, 80, 20)), Do(() => Assert.False(one.Selected)));
            Assert.Equal(Grey(s.Gs.CheckButtonSelectedPicture[0]), Grey(shot, 60, 60));    // the box shows the check

            ItemGroup group = new ItemGroup();
            group.AddItem(one);
            group.AddItem(two);
            // The second Run empties the call-set stack and restarts the loop. The empty last step
            // gives one more frame, so the final release is handled before the loop ends.
            s.Run(s.Click(In(one, 80, 20)), s.Click(In(two, 80, 20)), Do(delegate { }));
            Assert.Equal(new IItem[] { two }, group.SelectedItems);
            Assert.False(one.Selected);
            group.MaxSelectedItems = 2;
            // The limit is raised to 2 and two is selected again, yet it is listed only once.
            group.SelectItem(two);
            Assert.Equal(new IItem[] { two }, group.SelectedItems);
        }

        /// <summary>
        /// The list has no selection at first, so choosing Beta gives exactly one SelectionChanged.
        /// </summary>
        [Fact]
        public void ListDropperShowsTheItemChosenFromItsList()
        {
            ListDropper dropper = s.Add(new ListDropper(s.Gs), 350, 50, 250, 100);
            ListBox list = new ListBox(s.Gs);
            s.AddGui(list);
            ListItem alpha = new ListItem(s.Gs), beta = new ListItem(s.Gs);
            alpha.Text = "Alpha";
            beta.Text = "Beta";
            list.AddItems(alpha, beta);
            dropper.TargetListBox = list;
            int changes = 0;
            list.SelectionChanged += delegate { changes++; };
            // The cursor is moved inside a Do step because In reads beta's position only when the
            // step runs, and beta has a place only once the list has been shown.
            s.Run(s.Click(In(dropper, 20, 20)), Do(() => Assert.True(dropper.Show)),
                Do(() => s.Move(In(beta, 20, 10))), s.Press(), s.Release(), Do(delegate
                {
                    Assert.Equal(1, changes);
                    Assert.True(beta.Selected);
                    Assert.Equal("Beta", dropper.Text);
                    Assert.False(dropper.Show);
                }));
        }

        /// <summary>
        /// The range is 2..8 and the value starts at 4. The callback shows the value times four.
        /// </summary>
        [Fact]
        public void ScrollbarButtonsStepTheValueShownByTheCallback()
        {
            HorizontalScrollbar bar = s.Add(new HorizontalScrollbar(s.Gs), 350, 350, 300, 80);
            bar.MinValue = 2;
            bar.MaxValue = 8;
            bar.Value = 4;
            bar.DrawValueText = true;
            bar.DisplayTextCallback += v => (v * 4).ToString();
            Rect r = bar.AbsolutePosition;
            // The value text is read from the bar's private "tr" field, and only the first of its
            // text renderers is used.
            Func<string> text = () => ((TalteLin.Halfling.Text.TextRenderer[])Play.Field(bar, "tr"))[0].Text;
            // A click near the right end steps the value up, 4 to 5, and the text shows 5 * 4 =
            // "20". Two clicks near the left end then step it down, 5 to 3, and the text shows
            // "12".
            s.Run(s.Click(new Point(r.Right - 10, r.Top + 10)), Do(delegate
                {
                    Assert.Equal(5, bar.Value);
                    Assert.Equal("20", text());
                }),
                s.Click(new Point(r.Left + 10, r.Top + 10)), s.Press(), s.Release(), Do(delegate
                {
                    Assert.Equal(3, bar.Value);
                    Assert.Equal("12", text());
                }));
        }

        /// <summary>
        /// While the popup's call set is on top, a second click on the open button does not reach
        /// it, so opened stays 1. Clicking close pops the popup's call set, and the screen's call
        /// set is on top again.
        /// </summary>
        [Fact]
        public void PopupPushesACallSetThatTakesTheInputAndHidingPopsIt()
        {
            Button open = s.Add(new Button(s.Gs), 50, 50, 250, 100);
            Frame popup = new Frame(s.Gs);
            popup.Position = new RectF(400, 400, 400, 300);
            Button close = new Button(s.Gs);
            close.Position = new RectF(100, 100, 800, 400);
            popup.AddChild(close);
            int opened = 0;
            open.Clicked += delegate { opened++; popup.ShowPopup(s.Con); };
            close.Clicked += delegate { popup.HidePopup(s.Con); };
            CallSet screen = null;
            // The first step records the screen's own call set before any popup is pushed.
            s.Run(Do(() => screen = s.Con.PeekCallSet()), s.Click(In(open, 20, 20)),
                Do(() => Assert.NotSame(screen, s.Con.PeekCallSet())), s.Click(In(open, 20, 20)),
                s.Click(In(close, 20, 20)), Do(delegate
                {
                    Assert.Equal(1, opened);
                    Assert.Same(screen, s.Con.PeekCallSet());
                }));
        }

        /// <summary>
        /// Dragging the title bar moves the form by as much as the cursor moved. Dragging the right
        /// edge changes only its width.
        /// </summary>
        [Fact]
        public void FormMovesResizesAndCloses()
        {
            Form form = s.Add(new Form(s.Gs), 100, 300, 400, 300);
            form.Movable = true;
            form.Sizable = true;
            Rect r = form.AbsolutePosition;
            int moved = 0, resized = 0, closed = 0;
            form.Moved += delegate { moved++; };
            form.Resized += delegate { resized++; };
            form.Closing += f => true;
            form.Closed += delegate { closed++; };
            // The drag from (30, 10) to (70, 40) moves the cursor by (40, 30), which the form's
            // new corner must match.
            s.Run(s.At(new Point(r.Left + 30, r.Top + 10)), s.Press(), s.At(new Point(r.Left + 70, r.Top + 40)),
                s.Release(), Do(delegate
                {
                    Assert.Equal(new Point(r.Left + 40, r.Top + 30), form.AbsolutePosition.Location);
                    Assert.Equal(r.Size, form.AbsolutePosition.Size);
                    Assert.Equal(0, resized);
                    // r is a captured variable, so the later step that moves to r.Right + 48 reads
                    // this updated value. From Right - 2 that is a drag of 50 pixels, which the
                    // one-pixel range allows for.
                    r = form.AbsolutePosition;
                    s.Move(new Point(r.Right - 2, r.Top + 60));
                }), s.Press(), Do(() => s.Move(new Point(r.Right + 48, r.Top + 90))), s.Release(), Do(delegate
                {
                    Assert.Equal(r.Location, form.AbsolutePosition.Location);
                    Assert.InRange(form.AbsolutePosition.Width, r.Width + 49, r.Width + 51);
                    Assert.True(resized > 0);
                    // The close button is a private field of the form, read through Play.Field.
                    // The Closing handler returns true, so the close goes through.
                    s.Move(In((IItem)Play.Field(form, "buttonClose"), 5, 5));
                }), s.Press(), s.Release(), Do(delegate { }));
            Assert.True(moved > 0);
            Assert.Equal(1, closed);
            Assert.Equal(Mode.Invisible, form.Mode);
        }

        /// <summary>
        /// The form, scrollbar and mode-list settings are clones of the main settings. Each takes
        /// its own pictures, item size and text colour from its section of Gui.xml and keeps
        /// everything else, down to the same renderer and font objects.
        /// </summary>
        [Fact]
        public void GuiSettingsClonesTakeTheSectionsOfGuiXmlOverTheDefaults()
        {
            GuiSettings form = fx.App.GuiFormSettings;
            Assert.EndsWith("gui panel.bmp", form.TilePicture[0, 4].Image.Filename);
            Assert.EndsWith("gui face.bmp", s.Gs.TilePicture[0, 4].Image.Filename);
            Assert.EndsWith("gui track.bmp", fx.App.GuiScrollbarSettings.TilePicture[0, 4].Image.Filename);
            Assert.Equal(new SizeF(200, 30), fx.App.GuiModeListSettings.ListBoxItemSize);
            Assert.Equal(new SizeF(300, 50), s.Gs.ListBoxItemSize);
            Assert.Equal(Color.White, form.TextColor[0]);
            Assert.Equal(Color.Black, s.Gs.TextColor[0]);
            Assert.Equal(s.Gs.WindowTitleBarHeight, form.WindowTitleBarHeight);
            Assert.Same(s.Gs.Renderer, form.Renderer);
            Assert.Same(s.Gs.TextFont[0], form.TextFont[0]);
            // An image written with a colour key other than magenta reads back with that key.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml("<I/>");
            fx.App.XmlDataWriter.WriteObject(doc.DocumentElement, fx.App.ResourceController.CreateImage(form.TilePicture[0, 4].Image.Filename, Color.Lime));
            Assert.Equal(Color.Lime.ToArgb(), ((TalteLin.Halfling.Graphics.Image)fx.App.XmlDataReader.ReadObject(doc.DocumentElement, typeof(TalteLin.Halfling.Graphics.Image))).ColorKey.ToArgb());
        }
        /// <summary>
        /// With room for only part of the ten items, the list must scroll. Each change made in a
        /// step is checked in the next step, after a frame has laid the list out again.
        /// </summary>
        [Fact]
        public void ListBoxSelectsScrollsAndArrangesItsItems()
        {
            ListBox list = s.Add(new ListBox(s.Gs), 50, 50, 700, 300);
            list.NextItemHotkey = Key.Down;
            ListItem[] items = new ListItem[10];
            for (int i = 0; i < items.Length; i++) list.AddItem(items[i] = new ListItem(s.Gs));
            int changes = 0, top = 0;
            list.SelectionChanged += delegate { changes++; };
            s.Run(Do(() => s.Move(In(items[1], 20, 10))), s.Press(), s.Release(), Do(() => Assert.True(items[1].Selected)),
                s.Key(Keys.Down, true), s.Key(Keys.Down, false), Do(delegate
                {
                    Assert.True(items[2].Selected);
                    Assert.False(items[1].Selected);
                    // Going from item 1 to item 2 counts as one change, so there are two changes
                    // in all.
                    Assert.Equal(2, changes);
                    items[9].Select();
                }), Do(delegate
                {
                    Assert.True(list.ItemIsShown(items[9]));
                    Assert.False(list.ItemIsShown(items[0]));
                    top = items[9].AbsolutePosition.Top;
                    // 0x20A is the Win32 mouse-wheel message, and 120 in the high word of wParam
                    // is one notch away from the user.
                    s.Post(0x20A, 120 << 16);
                }), Do(delegate
                {
                    // One notch scrolls 20 units: 20 / 1000 of the 600-pixel height is 12 pixels,
                    // so item 9 moves down by that much.
                    Assert.Equal(top + 12, items[9].AbsolutePosition.Top);   // 20 of 1000 of 600 pixels
                    list.ArrangeMode = ArrangeMode.Horizontal;
                }), Do(delegate
                {
                    // In the horizontal arrangement, the second item sits to the right of the
                    // first and the third starts the next row under the first.
                    Rect a = items[0].AbsolutePosition, b = items[1].AbsolutePosition, c = items[2].AbsolutePosition;
                    Assert.Equal(new Point(a.Right, a.Top), b.Location);
                    Assert.Equal(new Point(a.Left, a.Bottom), c.Location);
                }));
        }

        [Fact]
        public void EnumColorAndModeItemsListTheirValues()
        {
            // Enum items follow the names in declaration order. Mode items follow the display's
            // screen modes one for one.
            EnumItem[] e = EnumItem.GenerateEnumItems(s.Gs, typeof(ArrangeMode));
            Assert.Equal(Enum.GetNames(typeof(ArrangeMode)), Array.ConvertAll(e, i => i.Text));
            Assert.Equal(e[1].Text, e[1].EnumValue.ToString());
            ModeItem[] m = ModeItem.GenerateModeItems(s.Gs, fx.App.Display);
            Assert.Equal(fx.App.Display.ScreenModes.Length, m.Length);
            Assert.Equal(fx.App.Display.ScreenModes[0], m[0].ScreenMode);
            Assert.Equal(m[0].ScreenMode.ToString(), m[0].Text);

            ColorListDropper dropper = s.Add(new ColorListDropper(s.Gs), 350, 50, 250, 100);
            ListBox list = new ListBox(s.Gs);
            s.AddGui(list);
            list.AddItems(ColorItem.GenerateColorItems(s.Gs, Color.Red, Color.Blue));
            dropper.TargetListBox = list;
            ColorItem.SelectColor(list, Color.Blue);
            Bitmap shot = null;
            s.Run(Do(() => shot = s.Shot()));
            Assert.Equal("Blue", dropper.Text);
            bool blue = false;
            // The dropper spans pixels 280..480. The swatch of the chosen colour has to show
            // somewhere on row 60 between x = 290 and x = 420.
            for (int x = 290; x < 420; x++) blue |= shot.GetPixel(x, 60).ToArgb() == Color.Blue.ToArgb();
            Assert.True(blue);
        }

        /// <summary>
        /// The background is added after the button, yet it ends up at index 0, so it is drawn
        /// under the frame's other children. Pixel (400, 300) is inside the frame but outside the
        /// button; pixel (50, 40) is on the button.
        /// </summary>
        [Fact]
        public void PictureBoxBackgroundAndDelegatorTakeTheirPlaceInTheFrames()
        {
            Frame frame = s.Add(new Frame(s.Gs), 50, 50, 500, 500);
            Button button = new Button(s.Gs);
            button.Position = new RectF(0, 0, 500, 500);
            frame.AddChild(button);
            Background back = new Background(s.Gs);
            back.Picture = s.Gs.CheckButtonSelectedPicture[0];
            frame.AddChild(back);
            PictureBox box = s.Add(new PictureBox(s.Gs), 600, 50, 200, 200);
            box.Picture = s.Gs.WindowTitleBarPicture[0];
            Delegator del = new Delegator();
            int inputs = 0, draws = 0, reacted = 0;
            // OnInput returns true each time. The two steps give two frames, and every counter is
            // expected to reach 2.
            del.OnInput += d => ++inputs > 0;
            del.OnDraw += d => draws++;
            del.Reacted += g => reacted++;
            s.AddGui(del);
            Bitmap shot = null;
            s.Run(Do(delegate { }), Do(() => shot = s.Shot()));
            Assert.Equal(0, frame.GetIndexOfChild(back));
            Assert.Equal(Grey(back.Picture), Grey(shot, 400, 300));    // background, under the frame's children
            Assert.Equal(Grey(s.Gs.TilePicture[0, 4]), Grey(shot, 50, 40));   // button over it
            Assert.Equal(Grey(box.Picture), Grey(shot, 560, 90));     // picture box
            Assert.Equal(new int[] { 2, 2, 2 }, new int[] { inputs, draws, reacted });
        }
    }
}
