/*
 * Adapts a WinForms Control to the abstract Window API by forwarding control and form events to
 * the base invoke methods and mapping properties onto the control. When the control is also a
 * Form, the form features become available: closing, activation, caption, border-based fullscreen
 * and window state. For a plain control, those members return defaults and their setters do
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Windows
{
	using Control = System.Windows.Forms.Control;
	public class Win32ControlWindow : Win32BaseWindow
	{
		#region State
		private Control control = null;
		private Form form = null;
		/// <summary>
		/// Records whether a minimize has already been reported, so that Resize events raise
		/// invokeMinimized and invokeRestored once per transition rather than on every resize.
		/// </summary>
		private bool formMinimized = false;
		private bool suppressPaint = false;
		#endregion
		#region Constructor
		public Win32ControlWindow(Control control)
		{
			this.control = control;
			if(control is Form)
				form = (Form)control;
			
			// hook control events
			control.Resize += new EventHandler(onControlResized);
			// SizeChanged drives the sizing notification and the repaint, while Resize drives the
			// minimize and restore tracking.
			control.SizeChanged += new EventHandler(onControlSizing);
			control.Paint += new PaintEventHandler(onControlPaint);
			
			// hook form events
			if(form != null)
			{
				form.Closing += new CancelEventHandler(onFormClosing);
				form.Closed += new EventHandler(onFormClosed);
				form.Activated += new EventHandler(onFormActivated);
				form.Deactivate += new EventHandler(onFormDeactivated);
			}
		}
		#endregion
		#region Methods
		public override void DoEvents()
		{
			Application.DoEvents();
		}
		public override void Close()
		{
			if(form != null)
				form.Close();
		}
		public override void MessageBox(string message)
		{
			System.Windows.Forms.MessageBox.Show(control, message);
		}
		#endregion
		#region BaseWindow Methods
		public override Point ClientToScreen(Point p)
		{
			return control.PointToScreen(p);
		}
		#endregion
		#region Properties
		#region Subclass Properties
		public override bool Windowed
		{
			// Fullscreen is signalled by a borderless form; a plain control is always windowed.
			get{return (form==null || form.FormBorderStyle!=FormBorderStyle.None);}
			set
			{
				if(form != null)
				{
					if(value == false)
						form.FormBorderStyle = FormBorderStyle.None;
					else
					{
						// Leaving fullscreen restores a fixed border and clears TopMost; entering
						// fullscreen only removes the border and leaves TopMost and the size as
						// they were.
						form.FormBorderStyle = FormBorderStyle.FixedSingle;
						form.TopMost = false;
					}
				}
			}
		}
		public override Size Size
		{
			get{return control.Size;}
			set{control.Size = value;}
		}
		public override Point Location
		{
			get{return control.Location;}
			set{control.Location = value;}
		}
		public override string Caption
		{
			get{return (form==null?"":form.Text);}
			set{if(form!=null)form.Text=value;}
		}
		public override bool Maximized
		{
			get{return (form!=null && form.WindowState==FormWindowState.Maximized);}
			set
			{
				if(form != null)
				{
					if(value == true)
						form.WindowState = FormWindowState.Maximized;
					else
						form.WindowState = FormWindowState.Normal;
				}
			}
		}
		public override IntPtr Handle
		{
			get{return control.Handle;}
		}
		public Form Form
		{
			get{return form;}
		}
		public override Control Control
		{
			get{return control;}
		}
		public override System.Windows.Forms.FormWindowState WindowState
		{
			get{return form==null?FormWindowState.Normal:form.WindowState;}
			set{if(form!=null)form.WindowState=value;}
		}
		public override bool SuppressPaint
		{
			get{return suppressPaint;}
			set{suppressPaint = value;}
		}
		#endregion
		#region BaseWindow Properties
		public override string DebugText
		{
			get
			{
				string s = "";
				s += this.GetType().Name+"\n";
				s += "  position: "+new Rect(control.Location, control.Size)+"\n";
				s += "  client size: "+control.ClientSize+"\n";
				s += "  control type: "+control.GetType().Name+"\n";
				return s;
			}
		}
		#endregion
		#endregion
		#region Event Handlers
		private void onControlResized(object sender, EventArgs e)
		{
			// Example: minimizing a form raises Resize with state Minimized, so invokeMinimized
			// fires once and invokeResized is skipped; the next Resize out of Minimized fires
			// invokeRestored and then invokeResized.
			if(form!=null && form.WindowState==FormWindowState.Minimized && !formMinimized)
			{
				formMinimized = true;
				invokeMinimized();
			}
			else if(formMinimized && form.WindowState!=FormWindowState.Minimized)
			{
				// formMinimized is only set when form is non-null, so reading form.WindowState in
				// this branch is guarded by that flag.
				formMinimized = false;
				invokeRestored();
			}
			
			if(!formMinimized)
				invokeResized();
		}
		private void onFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The result of invokeClosing becomes Cancel, so a true result keeps the form open.
			e.Cancel = invokeClosing();
		}
		private void onFormClosed(object sender, EventArgs e)
		{
			invokeClosed();
		}
		private void onFormActivated(object sender, EventArgs e)
		{
			// Activation changes that arrive while the form is minimized are not reported.
			if(!formMinimized)
				invokeActivated();
		}
		private void onFormDeactivated(object sender, EventArgs e)
		{
			if(!formMinimized)
				invokeDeactivated();
		}
		private void onControlSizing(object sender, EventArgs e)
		{
			invokeSizing();
			// Invalidating after every size change forces a repaint, which reaches onControlPaint.
			control.Invalidate();
		}
		private void onControlPaint(object sender, PaintEventArgs e)
		{
			// While SuppressPaint is set, Paint events are dropped and invokePainting is not
			// called; only the SuppressPaint setter changes this flag.
			if(!suppressPaint)
				invokePainting(e.ClipRectangle);
		}
		#endregion
	}
}
