/*
 * Hosts the engine in a Windows Forms form and turns the form's events into the engine's window
 * events. The constructor builds and shows the form before hooking its events, so anything the
 * form raises while being shown is not forwarded. Resize handling tracks minimizing, so Minimized
 * and Restored fire once each, and Resized, Activated and Deactivated are held back while the
 * window is minimized. Each window also installs a message filter that drops the system's
 * screensaver and monitor power-off commands when they reach the application's message loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using HRect = TalteLin.Halfling.Geometry.Rect;

namespace TalteLin.Halfling.Windows {
    using Control = System.Windows.Forms.Control;
    public class Win32Window : Win32BaseWindow {
        private bool resizable;
        private Form form = null;
        private bool formMinimized = false;
        private bool suppressPaint = false;

        public Win32Window(string caption, Point location, Size size, bool maximized, bool resizable,
                           string iconFile) : base() {
            this.resizable = resizable;

            form = new Form();
            // Manual placement makes the form use the given location instead of a system default.
            form.StartPosition = FormStartPosition.Manual;
            form.Text = caption;
            form.Location = location;
            // ClientSize is set rather than Size, so size is the drawable area without the border
            // and caption.
            form.ClientSize = size;
            form.FormBorderStyle = resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            form.MaximizeBox = resizable;
            form.AutoScale = false;
            // A fixed-size window never starts maximized, even when asked to.
            form.WindowState = (maximized && resizable)?FormWindowState.Maximized:FormWindowState.Normal;
            // An empty file name leaves the form's default icon in place.
            if (iconFile != "") {
                form.Icon = new Icon(iconFile);
            }
            form.Show();

            form.Resize += new EventHandler(onFormResized);
            form.Closing += new CancelEventHandler(onFormClosing);
            form.Closed += new EventHandler(onFormClosed);
            form.Activated += new EventHandler(onFormActivated);
            form.Deactivate += new EventHandler(onFormDeactivated);
            form.SizeChanged += new EventHandler(onFormSizing);
            form.Paint += new PaintEventHandler(onFormPainting);

            // The filter sees the messages of the whole application, not only those for this form.
            Application.AddMessageFilter(new ScreensaverFilter());
        }

        ~Win32Window() {
            // The finalizer runs on its own thread, so the close is posted to the form's thread,
            // and only while the form still has its handle.
            if (form.IsHandleCreated) form.BeginInvoke(new MethodInvoker(form.Close));
        }

        public override void DoEvents() {
            Application.DoEvents();
        }

        public override void Close() {
            form.Close();
        }

        public override void MessageBox(string message) {
            System.Windows.Forms.MessageBox.Show(message);
        }

        public override Point ClientToScreen(Point p) {
            return form.PointToScreen(p);
        }

        /// <summary>
        /// Windowed means the form has a border; no border counts as not windowed. Turning it back
        /// on restores the border that matches the resizable setting and clears TopMost.
        /// </summary>
        public override bool Windowed {

            get {
                if (form.FormBorderStyle == FormBorderStyle.None) return false;
                else return true;
            }
            set {
                if (value == false) {
                    form.FormBorderStyle = FormBorderStyle.None;
                }
                else {
                    if (resizable) form.FormBorderStyle = FormBorderStyle.Sizable;
                    else form.FormBorderStyle = FormBorderStyle.FixedSingle;
                    form.TopMost = false;
                }
            }
        }
        public override Size Size {
            get {
                return form.ClientSize;
            }
            set{
                form.ClientSize = value;
            }
        }
        public override Point Location {
            get {
                return form.Location;
            }
            set {
                form.Location = value;
            }
        }
        public override string Caption {
            get {
                return form.Text;
            }
            set {
                form.Text = value;
            }
        }
        public override bool Maximized {
            get {
                if (form.WindowState == FormWindowState.Maximized) return true;
                else return false;
            }
            // False sets Normal, which also restores a minimized window.
            set {
                if (value) form.WindowState = FormWindowState.Maximized;
                else form.WindowState = FormWindowState.Normal;
            }
        }

        public override IntPtr Handle {
            get {
                return form.Handle;
            }
        }
        public Form Form {
            get {
                return form;
            }
        }
        public override Control Control {
            get {
                return form;
            }
        }

        public override FormWindowState WindowState {
            get {
                return form.WindowState;
            }
            set {
                form.WindowState = value;
            }
        }

        /// <summary>
        /// While this is set, paint messages still arrive but Painting is not raised.
        /// </summary>
        public override bool SuppressPaint {
            get {
                return suppressPaint;
            }
            set {
                suppressPaint = value;
            }
        }

        public override string DebugText {
            get {
                string ret = "";
                ret += this.GetType().Name + "\n";
                ret += "  position: " + new HRect(form.Location,form.Size) + "\n";
                ret += "  client size: " + form.ClientSize + "\n";
                return ret;
            }
        }

        private void onFormResized(object sender, EventArgs e) {
            // The flag makes the minimized event fire once. Once flagged, the first Resize that
            // finds the form no longer minimized is reported as a restore.
            if (form.WindowState == FormWindowState.Minimized && !formMinimized) {
                formMinimized = true;
                invokeMinimized();
            }
            else if (formMinimized && form.WindowState != FormWindowState.Minimized) {
                formMinimized = false;
                invokeRestored();
            }
            // Resized is not raised while minimized. A restore is followed by Resized in the same
            // call.
            if (!formMinimized) {
                invokeResized();
            }
        }

        private void onFormClosing(object sender, CancelEventArgs e) {
            // If any Closing handler returns true, the form's close is cancelled.
            e.Cancel = invokeClosing();
        }

        private void onFormClosed(object sender, EventArgs e) {
            invokeClosed();
        }

        private void onFormActivated(object sender, EventArgs e) {
            // Focus changes while minimized are dropped.
            if (!formMinimized) invokeActivated();
        }

        private void onFormDeactivated(object sender, EventArgs e) {
            if (!formMinimized) invokeDeactivated();
        }

        private void onFormSizing(object sender, EventArgs e) {
            invokeSizing();
            // Invalidating the whole form makes it repaint after every size step, and that repaint
            // raises Painting.
            form.Invalidate();
        }

        private void onFormPainting(object sender, PaintEventArgs e) {
            if (!suppressPaint) invokePainting(e.ClipRectangle);
        }
    }

    /// <summary>
    /// Message filter that each Win32Window adds through Application.AddMessageFilter.
    /// </summary>
    internal class ScreensaverFilter : IMessageFilter {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_SCREENSAVE = 0xF140;
        private const int SC_MONITORPOWER = 0xF170;

        /// <summary>
        /// Returning true removes the message before it is dispatched, so a screensaver or monitor
        /// power-off request is dropped. Every other message passes through.
        /// </summary>
        public bool PreFilterMessage(ref Message m) {
            if (m.Msg == WM_SYSCOMMAND) {
                // The low four bits of the command are the system's own, so they are masked off.
                int command = m.WParam.ToInt32() & 0xFFF0;
                if (command == SC_SCREENSAVE || command == SC_MONITORPOWER) {
                    return true;
                }
            }
            return false;
        }
    }

}
