using System.Drawing;
using System.Windows.Forms;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Windows;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    [Collection("Core display")]
    public class PlatformWindowTests
    {
        // Job 25: a Win32Window and a Win32ControlWindow over a panel forward their control's
        // size changes and paints as engine events (the window's size sets its client area); a
        // closing refused by a handler keeps the form open, and the control window never closes
        // its host.
        [Fact]
        public void WindowsForwardTheirControlsEvents()
        {
            Win32Window win = new Win32Window("Events", new Point(20, 20), new Size(200, 100), false, true, "");
            Form host = new Form();
            Panel panel = new Panel();
            host.Controls.Add(panel);
            host.Show();
            Win32ControlWindow cw = new Win32ControlWindow(panel);
            string seen = "";
            Rect painted = Rect.Empty;
            bool refuse = true;
            int panelPaints = 0;
            win.Resized += delegate(Window w) { seen += "R"; };
            win.Sizing += delegate(Window w) { seen += "S"; };
            win.Painting += delegate(Window w, Rect r) { painted = r; };
            win.Closing += delegate(Window w) { seen += "?"; return refuse; };
            win.Closed += delegate(Window w) { seen += "C"; };
            cw.Resized += delegate(Window w) { seen += "r"; };
            cw.Painting += delegate(Window w, Rect r) { panelPaints++; };
            try
            {
                win.Size = new Size(300, 150);
                cw.Size = new Size(80, 60);
                win.DoEvents();
                Assert.Equal(new Rect(0, 0, 300, 150), painted);
                win.Close();
                win.DoEvents();
                Assert.True(win.Form.Visible);
                refuse = false;
                cw.Close();
                win.Close();
                win.DoEvents();
                Assert.Equal("RSr??C", seen);
                Assert.True(panelPaints > 0);
                Assert.True(host.Visible);
            }
            finally
            {
                win.Close();
                host.Close();
                win.DoEvents();
            }
        }
    }
}
