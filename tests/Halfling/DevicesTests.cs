/*
 * Tests that host the engine in a real Windows Forms form on the Win32 platform. The first builds
 * a display, batcher and mouse through the device creator inside a panel, then checks a
 * screenshot, a reset on resize and a cursor reading. The second shows error boxes and closes them
 * from a timer. Both belong to the "Engine extras" collection, so xUnit never runs them in
 * parallel with its other members, and each test closes what it opened in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TalteLin.Halfling;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Utilities;
using TalteLin.Halfling.Windows;
using TalteLin.Utilities;
using Xunit;
using HScreen = TalteLin.Halfling.Graphics.Screen;

namespace TalteLin.Tests.Halfling
{
    [Collection("Engine extras")]
    public class DevicesTests
    {
        // Job 25: the device creator hosts the engine in a panel of a form: its display draws into
        // the panel at the panel's size and resets when the panel is resized, its mouse reads places
        // within the panel; another platform makes nothing.
        [Fact]
        public void CreatorHostsTheEngineInAPanel()
        {
            // The panel sits at (50, 40) in a 400 x 300 client area, so a passing result must come
            // from the panel's own size and origin, not the form's.
            Form host = new Form();
            host.ClientSize = new Size(400, 300);
            Panel panel = new Panel();
            panel.Location = new Point(50, 40);
            panel.Size = new Size(200, 150);
            host.Controls.Add(panel);
            // Showing the form creates the panel's window handle before the display is created on
            // it.
            host.Show();
            DeviceCreator dc = new DeviceCreator(Platform.Win32);
            try
            {
                Win32ControlWindow cw = new Win32ControlWindow(panel);
                HScreen s = new HScreen();
                s.Windowed = true;
                Display dis = dc.CreateDisplay(cw, s, 0, false);
                AutoBatcher ren = new AutoBatcher(dis);
                ren.Flush();
                dis.BeginFrame();
                ren.Clear();
                ren.DrawQuad(new RectF(10, 10, 50, 40), null, Color.Red);
                ren.Flush();
                dis.EndFrame();
                // SaveScreenShot returns the file name it actually wrote, and the test opens that
                // name rather than assuming an extension.
                string fn = dis.SaveScreenShot(Path.Combine(Path.GetTempPath(), "DevicesShot" + Guid.NewGuid().ToString("N")));
                using (Bitmap shot = new Bitmap(fn))
                {
                    Assert.Equal(new Size(200, 150), shot.Size);
                    // The 50 x 40 red quad lies wholly inside the 200 x 150 shot, so exactly 2000
                    // pixels match.
                    Assert.Equal(2000, CoreDisplayFixture.Count(shot, new Rectangle(0, 0, 200, 150), Color.Red));
                }
                File.Delete(fn);
                int resets = 0;
                // Subscribed only now, so resets from the earlier setup are not counted; the
                // resize then yields exactly one reset on the next frame.
                dis.AfterReset += delegate { resets++; };
                panel.Size = new Size(240, 160);
                dis.BeginFrame();
                dis.EndFrame();
                Assert.Equal(1, resets);
                TalteLin.Halfling.Input.Mouse m = dc.CreateMouse(cw, false);
                // Panel point (30, 20) is form client point (80, 60) plus the form's screen
                // origin, yet the mouse must report it relative to the panel.
                System.Windows.Forms.Cursor.Position = panel.PointToScreen(new Point(30, 20));
                // Pumping messages lets the window see the move before Poll reads it.
                cw.DoEvents();
                m.Poll();
                Assert.Equal(new Point(30, 20), m.Location);
                // An integer cast to Platform for which CreateKeyboard throws a HalflingException
                // instead of returning a device.
                dc.Platform = (Platform)5;
                Assert.Throws<HalflingException>(() => dc.CreateKeyboard());
            }
            finally
            {
                // This runs even when an assertion fails, and DoEvents then processes the close so
                // the form does not outlive the test.
                host.Close();
                Application.DoEvents();
            }
        }

        // The error box shows the exception's message and its whole text with Windows line ends,
        // and its OK button closes it; a plain message is shown the same way.
        [Fact]
        public void ErrorBoxShowsTheExceptionUntilOk()
        {
            // There is one slot per expected box; each tick writes the title and the text box
            // contents, joined by a bar.
            string[] seen = new string[2];
            int shown = 0;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            // ShowErrorBox blocks in a modal loop, and this Windows Forms timer ticks on the same
            // thread inside that loop, so the timer is what reads and dismisses each box.
            closer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is ErrorBox)
                    {
                        foreach (System.Windows.Forms.Control c in f.Controls)
                            if (c is TextBox)
                                seen[shown] = f.Text + "|" + c.Text;
                        shown++;
                        ((IButtonControl)f.AcceptButton).PerformClick();
                        // Each tick handles one box; the click closes it, so a later tick finds
                        // the next box.
                        return;
                    }
            };
            closer.Start();
            try
            {
                DeviceCreator.ShowErrorBox(new InvalidOperationException("Bad\nthing"), Platform.Win32);
                new DeviceCreator(Platform.Win32).ShowErrorBox("plain message");
            }
            finally
            {
                // Disposed even if a show call throws, so the timer stops ticking after the test.
                closer.Dispose();
            }
            // Two means each call showed a box and returned only after the timer clicked its OK
            // button.
            Assert.Equal(2, shown);
            Assert.StartsWith("Error!|System.InvalidOperationException: Bad\r\nthing", seen[0]);
            Assert.Contains("plain message", seen[1]);
        }
    }
}
