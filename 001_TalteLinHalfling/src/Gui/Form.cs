/*
 * Implements a movable, resizable window with a title bar, title text and a close button, on top
 * of Frame's child handling. Each input pass first runs inputMoveResize, where the five edge
 * methods each keep a moving flag and the grab offset in movePoint across frames. The move methods
 * change pos and set needCalc, and calcPositions then derives the title bar, button, client and
 * text rectangles in a fixed order and raises Resized or Moved. Closing goes from the button's
 * Clicked through onClose, the Closing veto and Close.
 */
using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {

	/// <summary>
	/// Represents a form. A form is a window that can be moved around, resized, and close. It's useful for defining
	/// GUIs that are bounded by the window.
	/// </summary>
	public class Form : Frame {

		#region Members

		/// <summary>
		/// Title bar area in absolute pixels; it sits at the top of the inner area, and the client
		/// area starts below it.
		/// </summary>
		protected Rect titlePos;
		protected Rect textPos;
		protected bool movable;
		protected bool sizable;
		protected bool clickAnywhere;
		protected bool enableDrawTitleBar;
		protected bool autoActivate;
		protected RectF bounds;
		protected SizeF minSize;
		protected SizeF maxSize;
		/// <summary>
		/// Mouse offset from the grabbed edge (or from the top-left corner for a move), recorded on
		/// the press so that a drag does not jump the form to the cursor.
		/// </summary>
		protected Point movePoint;

		/// <summary>
		/// Each moving flag stays set from the press until the left button is released, so a drag
		/// continues even after the mouse leaves the hit area.
		/// </summary>
		protected bool movingXY;
		protected bool movingLeft;
		protected bool movingRight;
		protected bool movingTop;
		protected bool movingBottom;

		protected enum CursorVal { None, Move, Left, Right, Top, Bottom, TL, TR, BL, BR }
		/// <summary>
		/// Rebuilt on every input pass; moveTop and moveBottom merge it with a Left or Right value
		/// that an earlier call set, to get the corner cursors.
		/// </summary>
		protected CursorVal cursor;

		protected PictureButton buttonClose;

		/// <summary>
		/// True only while the close button is taking input (see inputButtons).
		/// </summary>
		protected bool inputtingButtons;

		#endregion
		#region Properties

		public override State InheritableState {
			get {
				// The close button sits in the title bar, above the client area, where the base
				// getter would report None, so during its input the form's own state is reported
				// instead.
				if (inputtingButtons) return this.State;
				else return base.InheritableState;
			}
		}
		/// <summary>
		/// The actual in-game area used by the title bar.
		/// </summary>
		public RectF TitleBarPosition {
			get { return titlePos; }
		}
		/// <summary>
		/// Whether or not to draw the title bar for window. If this is false, the entire window effectively becomes client area.
		/// </summary>
		public bool DrawTitleBar {
			get { return enableDrawTitleBar; }
			set { enableDrawTitleBar = value; needCalc = true; }
		}
		public string Text {
			get { return tr[0].Text; }
			// One text renderer per state index; all four get the same text, and drawText picks
			// the one for the current stateIndex.
			set { for (int i = 0; i < 4; i++) tr[i].Text = value; }
		}
		/// <summary>
		/// Whether the form can be dragged around to move it.
		/// </summary>
		public bool Movable {
			get { return movable; }
			set { movable = value; }
		}
		/// <summary>
		/// Whether the form can be dragged around to resize it.
		/// </summary>
		public bool Sizable {
			get { return sizable; }
			set { sizable = value; }
		}
		/// <summary>
		/// Whether the form can be dragged around to move and resize with any part of it.
		/// </summary>
		public bool ClickAnywhere {
			get { return clickAnywhere; }
			set { clickAnywhere = value; }
		}
		/// <summary>
		/// If true, when a mouse down occurs on the form, it will automatically bring to the top.
		/// </summary>
		public bool AutoActivate {
			get { return autoActivate; }
			set { autoActivate = value; }
		}
		/// <summary>
		/// Defines the layout bounds of the form. Forms are only allowed to be moved and resized within those bounds.
		/// If the rect is empty, the form can move anywhere.
		/// </summary>
		public RectF Bounds {
			get { return bounds; }
			set { bounds = value; }
		}
		/// <summary>
		/// The minimum size constraints of the form. If the Width or Height is 0 or less, no constraint will be applied.
		/// </summary>
		public SizeF MinSize {
			get { return minSize; }
			set { minSize = value; }
		}
		/// <summary>
		/// The maximum size constraints of the form. If the Width or Height is 0 or less, no constraint will be applied.
		/// </summary>
		public SizeF MaxSize {
			get { return maxSize; }
			set { maxSize = value; }
		}
		/// <summary>
		/// Whether or not the close button is enabled.
		/// </summary>
		public bool EnableCloseButton {
			get {
				if (buttonClose.Mode != Mode.Invisible) return true;
				else return false;
			}
			set {
				// Visibility also decides in calcTextPos whether the title text stops at the
				// button's left edge.
				if (value) buttonClose.Mode = Mode.Active;
				else buttonClose.Mode = Mode.Invisible;
			}
		}
		/// <summary>
		/// The key combination that can activate the close button to close the form.
		/// </summary>
		public Key[] CloseButtonHotkeyCombo {
			get { return buttonClose.HotkeyCombo; }
			set { buttonClose.HotkeyCombo = value; }
		}
		public Key CloseButtonHotkey {
			set { buttonClose.Hotkey = value; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Creates a form with a title bar and a close button made from the window close settings.
		/// </summary>
		/// <param name="gs">The settings to use.</param>
		public Form(GuiSettings gs) : base(gs) {
			enableDrawTitleBar = true;
			buttonClose = new PictureButton(gs.WindowCloseGuiSettings);
			buttonClose.Picture = gs.WindowClosePicture;
			buttonClose.Text = gs.WindowCloseText;
			buttonClose.DrawFlags = gs.WindowCloseDrawFlags;
			// Its position is set relative to the client area, in pixels, by calcButtonPositions.
			buttonClose.UseAbsoluteCoordinates = true;
			buttonClose.Parent = this;
			buttonClose.Clicked += new ButtonDelegate(onClose);
			createTextRenderers();
		}

		public override void Input() {
			// This runs before base input, so childReacted still holds what inputChildren recorded
			// on the previous pass.
			inputMoveResize();
			base.Input();
		}

		public virtual void Close() {
			Mode oldMode = mode;
			mode = Mode.Invisible;
			// Close only raises Closed when the form was visible, so repeated calls raise it once.
			if (oldMode != Mode.Invisible) invokeClosed();
		}

		#endregion
		#region Protected Methods

		protected override void inputElements() {
			// Auto-activate runs first so the form can be raised before its children and the close
			// button take input.
			inputAutoActivate();
			base.inputElements();
			inputButtons();
		}
		
		protected virtual void inputMoveResize() {
			if (mode == Mode.Active) {
				cursor = CursorVal.None;
				// Left and right must run before top and bottom, which read the cursor they set to
				// form corner values.
				if (movable) moveXY();
				if (sizable) {
					if (movable) {
						moveLeft(); moveRight(); moveTop(); moveBottom();
					}
					else {
						// Without movement only the right and bottom edges can be dragged, because
						// dragging the left or top edge would shift the form's origin.
						moveRight(); moveBottom();
					}
				}
				// A cursor is set only when a manager exists and the chosen cursor is non-null;
				// with None, nothing is set.
				if (gs.CursorManager != null) {
					if (cursor == CursorVal.Move && gs.WindowMoveCursor != null) setCursor(gs.WindowMoveCursor);
					else if (cursor == CursorVal.Left && gs.WindowSizeLeftCursor != null) setCursor(gs.WindowSizeLeftCursor);
					else if (cursor == CursorVal.Right && gs.WindowSizeRightCursor != null) setCursor(gs.WindowSizeRightCursor);
					else if (cursor == CursorVal.Top && gs.WindowSizeTopCursor != null) setCursor(gs.WindowSizeTopCursor);
					else if (cursor == CursorVal.Bottom && gs.WindowSizeBottomCursor != null) setCursor(gs.WindowSizeBottomCursor);
					else if (cursor == CursorVal.TL && gs.WindowSizeTLCursor != null) setCursor(gs.WindowSizeTLCursor);
					else if (cursor == CursorVal.TR && gs.WindowSizeTRCursor != null) setCursor(gs.WindowSizeTRCursor);
					else if (cursor == CursorVal.BL && gs.WindowSizeBLCursor != null) setCursor(gs.WindowSizeBLCursor);
					else if (cursor == CursorVal.BR && gs.WindowSizeBRCursor != null) setCursor(gs.WindowSizeBRCursor);
				}
			}
		}

		protected virtual void inputAutoActivate() {
			if (autoActivate && state == State.Down) Raise();
		}

		protected virtual void inputButtons() {
			inputtingButtons = true;
			buttonClose.Input();
			inputtingButtons = false;
		}
		protected override void drawElements() {
			base.drawElements();
			drawTitleBar();
			drawText();
			drawButtons();
		}
		
		protected virtual void drawTitleBar() {
			if (enableDrawTitleBar) gs.Renderer.DrawQuad(titlePos, gs.WindowTitleBarPicture[stateIndex]);
		}
		
		protected override void drawText() {
			if (enableDrawTitleBar) {
				tr[stateIndex].Draw();
			}
		}

		protected virtual void drawButtons() {
			buttonClose.Draw();
		}

		protected virtual void moveXY() {
			if (movingXY) {
				if (gs.Mouse.ButtonDown(MouseButton.Left)) {
					movingXY = true;
					// The mouse minus the grab offset gives the new absolute top-left, which is
					// converted into pos units.
					pos.X = absToPosX(gs.Mouse.Location.X - movePoint.X);
					pos.Y = absToPosY(gs.Mouse.Location.Y - movePoint.Y);
					// Keeps the whole rectangle inside bounds, and the left and top tests win.
					// Example: bounds 0..800, width 200, X 650 gives Right 850, so X becomes 600.
					if (!bounds.IsEmpty) {	//Appy bounds.
						if (pos.Left < bounds.Left) pos.X = bounds.Left;
						else if (pos.Right > bounds.Right) pos.X = bounds.Right - pos.Width;
						if (pos.Top < bounds.Top) pos.Y = bounds.Top;
						else if (pos.Bottom > bounds.Bottom) pos.Y = bounds.Bottom - pos.Height;
					}
					needCalc = true;
				}
				else { movingXY = false; }
				// The Move cursor is still shown on the pass where the release ends the drag.
				cursor = CursorVal.Move;
			}
			else {
				RectF area = new RectF();
				// When resizing is also on, the area is only the client columns from the title top
				// down, which leaves the border strips to the edge handlers. Otherwise it is the
				// whole outer rectangle, or only the title bar.
				if (clickAnywhere) {
					if (sizable) {
						area.Left = clientPos.Left;
						area.Right = clientPos.Right;
						area.Top = titlePos.Top;
						area.Bottom = clientPos.Bottom;
					}
					else area = absOuterPos;
				}
				else area = titlePos;
				if (area.Contains(gs.Mouse.Location) && !childReacted) {
					// The drag starts only if no parent exists or the parent reports Down or Over,
					// so a covered form does not react. A hover without a press only sets the
					// cursor.
					if (parent == null || parent.InheritableState == State.Down || parent.InheritableState == State.Over) {
						if (gs.Mouse.ButtonPressed(MouseButton.Left)) {
							movingXY = true;
							movePoint.X = gs.Mouse.Location.X - absOuterPos.Left;
							movePoint.Y = gs.Mouse.Location.Y - absOuterPos.Top;
						}
						cursor = CursorVal.Move;
						return;
					}
				}
				movingXY = false;
			}
		}

		protected virtual void moveLeft() {
			if (movingLeft) {
				if (gs.Mouse.ButtonDown(MouseButton.Left)) {
					movingLeft = true;
					int absLoc = gs.Mouse.Location.X - movePoint.X;
					// Stops the left edge before the text area's width would turn negative.
					// Example: outer left 100, text 104..300 (offset 4), absLoc 310 gives 314 >
					// 300, so absLoc becomes 296.
					if (absLoc + (textPos.Left - absOuterPos.Left) > textPos.Right) {	//Prevent the form from entirely desecrating itself.
						absLoc = textPos.Right - (textPos.Left - absOuterPos.Left);
					}
					pos.Left = absToPosX(absLoc);
					// Size limits move the dragged edge relative to the fixed right edge, and
					// bounds are applied last, so they take priority over the minimum size.
					if (!minSize.IsEmpty && pos.Width < minSize.Width) pos.Left = pos.Right - minSize.Width;	//Reapply constraint.
					if (maxSize.Width > 0 && pos.Width > maxSize.Width) pos.Left = pos.Right - maxSize.Width;	//Reapply constraint.
					if (!bounds.IsEmpty && pos.Left < bounds.Left) pos.Left = bounds.Left;					//Restrain.
					needCalc = true;
				}
				else { movingLeft = false; }
				cursor = CursorVal.Left;
			}
			else {
				RectF area = new RectF();
				// The hit area is the left border strip, between the outer left edge and the
				// client left edge, over the full height.
				area.Left = absOuterPos.Left;
				area.Right = clientPos.Left;
				area.Top = absOuterPos.Top;
				area.Bottom = absOuterPos.Bottom;
				if (area.Contains(gs.Mouse.Location)) {
					if (parent == null || parent.InheritableState == State.Down || parent.InheritableState == State.Over) {
						if (gs.Mouse.ButtonPressed(MouseButton.Left)) {
							movingLeft = true;
							movePoint.X = gs.Mouse.Location.X - absOuterPos.Left;
						}
						cursor = CursorVal.Left;
						return;
					}
				}
				movingLeft = false;
			}
		}

		protected virtual void moveRight() {
			if (movingRight) {
				if (gs.Mouse.ButtonDown(MouseButton.Left)) {
					movingRight = true;
					int absLoc = gs.Mouse.Location.X - movePoint.X;
					// Mirror of moveLeft: the right edge stops where the text area's width would
					// become negative.
					if (absLoc - (absOuterPos.Right - textPos.Right) < textPos.Left) {	//Prevent the form from entirely desecrating itself.
						absLoc = textPos.Left + (absOuterPos.Right - textPos.Right);
					}
					pos.Right = absToPosX(absLoc);
					if (!minSize.IsEmpty && pos.Width < minSize.Width) pos.Right = pos.Left + minSize.Width;	//Reapply constraint.
					if (maxSize.Width > 0 && pos.Width > maxSize.Width) pos.Right = pos.Left + maxSize.Width;	//Reapply constraint.
					if (!bounds.IsEmpty && pos.Right > bounds.Right) pos.Right = bounds.Right;					//Restrain.
					needCalc = true;
				}
				else { movingRight = false; }
				cursor = CursorVal.Right;
			}
			else {
				RectF area = new RectF();
				area.Left = clientPos.Right;
				area.Right = absOuterPos.Right;
				area.Top = absOuterPos.Top;
				area.Bottom = absOuterPos.Bottom;
				if (area.Contains(gs.Mouse.Location)) {
					if (parent == null || parent.InheritableState == State.Down || parent.InheritableState == State.Over) {
						if (gs.Mouse.ButtonPressed(MouseButton.Left)) {
							movingRight = true;
							// Measured from the outer right edge, so the offset is usually zero or
							// negative.
							movePoint.X = gs.Mouse.Location.X - absOuterPos.Right;
						}
						cursor = CursorVal.Right;
						return;
					}
				}
				movingRight = false;
			}
		}

		protected virtual void moveTop() {
			if (movingTop) {
				if (gs.Mouse.ButtonDown(MouseButton.Left)) {
					movingTop = true;
					int absLoc = gs.Mouse.Location.Y - movePoint.Y;
					// The top edge stops where the title bar's bottom would pass the client
					// bottom, so client height never becomes negative.
					if (absLoc + (titlePos.Bottom - absOuterPos.Top) > clientPos.Bottom) {	//Prevent the form from entirely desecrating itself.
						absLoc = clientPos.Bottom - (titlePos.Bottom - absOuterPos.Top);
					}
					pos.Top = absToPosY(absLoc);
					if (!minSize.IsEmpty && pos.Height < minSize.Height) pos.Top = pos.Bottom - minSize.Height;	//Reapply constraint.
					if (maxSize.Height > 0 && pos.Height > maxSize.Height) pos.Top = pos.Bottom - maxSize.Height;	//Reapply constraint.
					if (!bounds.IsEmpty && pos.Top < bounds.Top) pos.Top = bounds.Top;						//Restrain.
					needCalc = true;
				}
				else { movingTop = false; }
				// A corner cursor results when a left or right drag on this pass already set the
				// cursor.
				if (cursor == CursorVal.Left) cursor = CursorVal.TL;
				else if (cursor == CursorVal.Right) cursor = CursorVal.TR;
				else cursor = CursorVal.Top;
			}
			else {
				RectF area = new RectF();
				area.Left = absOuterPos.Left;
				area.Right = absOuterPos.Right;
				area.Top = absOuterPos.Top;
				// The hit area is the top border, from the outer top down to the title bar top.
				area.Bottom = titlePos.Top;
				if (area.Contains(gs.Mouse.Location)) {
					if (parent == null || parent.InheritableState == State.Down || parent.InheritableState == State.Over) {
						if (gs.Mouse.ButtonPressed(MouseButton.Left)) {
							movingTop = true;
							movePoint.Y = gs.Mouse.Location.Y - absOuterPos.Top;
						}
						if (cursor == CursorVal.Left) cursor = CursorVal.TL;
						else if (cursor == CursorVal.Right) cursor = CursorVal.TR;
						else cursor = CursorVal.Top;
						return;
					}
				}
				movingTop = false;
			}
		}

		protected virtual void moveBottom() {
			if (movingBottom) {
				if (gs.Mouse.ButtonDown(MouseButton.Left)) {
					movingBottom = true;
					int absLoc = gs.Mouse.Location.Y - movePoint.Y;
					// The bottom edge stops where the client bottom would rise above the title bar
					// bottom.
					if (absLoc -  (absOuterPos.Bottom - clientPos.Bottom) < titlePos.Bottom) {	//Prevent the form from entirely desecrating itself.
						absLoc = titlePos.Bottom + (absOuterPos.Bottom - clientPos.Bottom);
					}
					pos.Bottom = absToPosY(absLoc);
					if (!minSize.IsEmpty && pos.Height < minSize.Height) pos.Bottom = pos.Top + minSize.Height;	//Reapply constraint.
					if (maxSize.Height > 0 && pos.Height > maxSize.Height) pos.Bottom = pos.Top + maxSize.Height;	//Reapply constraint.
					if (!bounds.IsEmpty && pos.Bottom > bounds.Bottom) pos.Bottom = bounds.Bottom;				//Restrain.
					needCalc = true;
				}
				else { movingBottom = false; }
				if (cursor == CursorVal.Left) cursor = CursorVal.BL;
				else if (cursor == CursorVal.Right) cursor = CursorVal.BR;
				else cursor = CursorVal.Bottom;
			}
			else {
				RectF area = new RectF();
				area.Left = absOuterPos.Left;
				area.Right = absOuterPos.Right;
				area.Top = clientPos.Bottom;
				area.Bottom = absOuterPos.Bottom;
				if (area.Contains(gs.Mouse.Location)) {
					if (parent == null || parent.InheritableState == State.Down || parent.InheritableState == State.Over) {
						if (gs.Mouse.ButtonPressed(MouseButton.Left)) {
							movingBottom = true;
							movePoint.Y = gs.Mouse.Location.Y - absOuterPos.Bottom;
						}
						if (cursor == CursorVal.Left) cursor = CursorVal.BL;
						else if (cursor == CursorVal.Right) cursor = CursorVal.BR;
						else cursor = CursorVal.Bottom;
						return;
					}
				}
				movingBottom = false;
			}
		}

		protected override void calcPositions() {
			// The old outer rectangle is kept so that Resized and Moved are raised only when size
			// or location actually changed.
			RectF oldAbsOuterPos = absOuterPos;
			calcParentPos();
			calcAbsOuterPos();
			calcAbsInnerPos();
			// The order matters: the title bar shrinks absInnerPos, the client area and button
			// derive from the title bar, and the text area reads the button's position.
			calcTitleBarPos();
			calcButtonPositions();
			calcClientPos();
			calcTextPos();
			if (oldAbsOuterPos.Size != absOuterPos.Size) invokeResized();
			if (oldAbsOuterPos.Location != absOuterPos.Location) invokeMoved();
		}
		protected virtual void calcTitleBarPos() {
			if (enableDrawTitleBar) {
				if (UseAbsoluteCoordinates || UseAbsoluteBorderSize) {
					titlePos = new Rect();
					titlePos.X = absInnerPos.X;
					titlePos.Y = absInnerPos.Y;
					titlePos.Width = absInnerPos.Width;
					titlePos.Height = (int)gs.WindowTitleBarHeight;
				}
				else {
					titlePos = new Rect();
					titlePos.X = absInnerPos.X;
					titlePos.Y = absInnerPos.Y;
					titlePos.Width = absInnerPos.Width;
					// The title bar height scales with the parent. Example: height 20, scale
					// height 600, parent 1200 px gives 40 px; the cast truncates.
					titlePos.Height = (int)(gs.WindowTitleBarHeight / gs.Scale.Height * parentPos.Size.Height);
				}
				// Moving the inner top below the title bar keeps the title bar out of the inner
				// area.
				absInnerPos.Top = titlePos.Bottom;
			}
			else {
				titlePos = new Rect();
				titlePos.X = absInnerPos.X;
				titlePos.Y = absInnerPos.Y;
				titlePos.Width = absInnerPos.Width;
				// With the title bar off, it collapses to zero height at the inner top, so
				// title-relative code still gets valid coordinates.
				titlePos.Height = 0;
			}
		}

		protected virtual void calcButtonPositions() {
			// A square as tall as the title bar, right-aligned in it, relative to the client area.
			// Example: title 10..210, height 20 gives X 180, Y -20, size 20x20.
			buttonClose.Position = new RectF(titlePos.Right - titlePos.Height - titlePos.Left, -titlePos.Height, titlePos.Height, titlePos.Height);
		}

		protected override void calcClientPos() {
			clientPos = absInnerPos;
			// The client area is the inner area below the title bar.
			clientPos.Top = titlePos.Bottom;
		}
		protected override void calcTextPos() {
			textPos.Left = titlePos.Left;
			if (EnableCloseButton) textPos.Right = buttonClose.AbsolutePosition.Left;
			else textPos.Right = titlePos.Right;
			textPos.Top = titlePos.Top;
			textPos.Bottom = titlePos.Bottom;
			// All four state renderers share the same rectangle, as they share the text.
			for (int i = 0; i < 4; i++) { tr[i].Position = textPos; }
		}

		protected virtual float absToPosX(int x) {
			// Scaled mode maps the offset in pixels from the parent into gs.Scale units, measured
			// from the pixel's centre. Example: parent X 0, width 1200, scale 600, x 300 gives
			// 150.25.
			if (UseAbsoluteCoordinates) return x - parentPos.X;
			else return (x - parentPos.X + 0.5f) / parentPos.Size.Width * gs.Scale.Width;
		}
		
		protected virtual float absToPosY(int y) {
			if (UseAbsoluteCoordinates) return y - parentPos.Y;
			else return (y - parentPos.Y + 0.5f) / parentPos.Size.Height * gs.Scale.Height;
		}

		protected virtual void onClose(Button button) {
			// Closing handlers can veto the close that the button requested.
			if (invokeClosing()) Close();
		}

		#endregion
		#region My Events

		protected bool invokeClosing() {
			// With no handler the close goes ahead. With several multicast handlers, only the last
			// handler's return value counts.
			if (Closing == null || Closing(this)) return true;
			return false;
		}
		protected void invokeClosed() {
			if (Closed != null) Closed(this);
		}
		protected void invokeResized() {
			if (Resized != null) Resized(this);
		}
		protected void invokeMoved() {
			if (Moved != null) Moved(this);
		}

		#endregion

		#region Events

		public event FormRetBoolDelegate Closing;
		public event FormDelegate Closed;
		public event FormDelegate Resized;
		public event FormDelegate Moved;
		
		#endregion

	}

}
