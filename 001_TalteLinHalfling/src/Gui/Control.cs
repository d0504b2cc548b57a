using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using TalteLin.Halfling.Cursors;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Defines a basic GUI control.
	/// </summary>
	public class Control : IGui, IRenderable {
		/// <summary>
		/// Fires when the control reacted to mouse input.
		/// </summary>
		public event GuiDelegate Reacted;

		/// <summary>
		/// Fires after control recalculated it's position.
		/// </summary>
		public event GuiDelegate AfterRecalculate;

		#region fields
		#region protected gui fields
		/// <summary>
		/// GuiSettings.
		/// </summary>
		protected GuiSettings gs;

		/// <summary>
		/// Parent control.
		/// </summary>
		protected IParent parent = null;

		/// <summary>
		/// Parent's control list.
		/// </summary>
		protected IList parentList = null;

		/// <summary>
		/// Whether control needs recalculation.
		/// </summary>
		protected bool needCalc;
		#endregion

		#region protected positioning fields
		/// <summary>
		/// Whether control uses absolute coordinates (always in pixels), rather than local coordinates (control size).
		/// </summary>
		protected bool useAbsoluteCoordinates = false;

		/// <summary>
		/// Whether control uses absolute border size (in pixels), rather than local border size (parent size).
		/// </summary>
		protected bool useAbsoluteBorderSize = false;

		/// <summary>
		/// Position.
		/// </summary>
		protected RectF pos;

		/// <summary>
		/// Absolute outside position, including borders.
		/// </summary>
		protected Rect absOuterPos;

		/// <summary>
		/// Absolute inside position, exluding borders.
		/// </summary>
		protected Rect absInnerPos;

		/// <summary>
		/// Client area.
		/// </summary>
		protected Rect clientPos;

		/// <summary>
		/// Parent's client area.
		/// </summary>
		protected Rect parentPos;
		#endregion

		#region protected state fields
		/// <summary>
		/// Tile Drawing flags.
		/// </summary>
		protected DrawFlags drawFlags = DrawFlags.All;

		/// <summary>
		/// Control mode.
		/// </summary>
		protected Mode mode = Mode.Active;

		/// <summary>
		/// Whether to draw control statically.
		/// </summary>
		protected bool drawStatic = false;

		/// <summary>
		/// Whether control can be used while being held down.
		/// </summary>
		protected bool holdable = false;

		/// <summary>
		/// Control state.
		/// </summary>
		protected State state = State.None;

		/// <summary>
		/// Control's last state.
		/// </summary>
		protected State lastState = State.None;

		/// <summary>
		/// Index of the state to be used when drawing control.
		/// </summary>
		protected int stateIndex = 0;
		#endregion
		#region protected misc control fields

		protected Ticker ticker;

		/// <summary>
		/// Whether mouse input passes through to lower layers.
		/// </summary>
		protected bool inputTransparent = false;
		#endregion
		#region protected rendering objects
		/// <summary>
		/// Pictures to be drawn (one per state).
		/// </summary>
		protected IPicture[] picture = new IPicture[] {
			new Picture(),
			new Picture(),
			new Picture(),
			new Picture()
		};

		/// <summary>
		/// Text to be drawn with the control (one per state).
		/// </summary>
		protected TextRenderer[] tr = new TextRenderer[4];
		#endregion
		#endregion

		#region public methods
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="gs">GuiSettings.</param>
		public Control(GuiSettings gs) {
			this.gs = gs;
			ticker = new Ticker(gs.Timer, gs.HoldIntervalInit, gs.HoldIntervalNorm);
			// A control without a parent listens for display resets itself, so its layout is
			// recalculated when the screen changes.
			gs.Renderer.Display.AfterReset += onNeedCalc;
			needCalc = true;
		}

		/// <summary>
		/// Processes input.
		/// </summary>
		public virtual void Input() {
			// Layout is updated lazily, so input is always hit-tested against current rectangles.
			if (needCalc) {
				Calc();
			}

			invokeBeforeInput();

			inputElements();

			invokeAfterInput();
		}

		/// <summary>
		/// Draws control.
		/// </summary>
		public virtual void Draw() {
			if (mode == Mode.Invisible) {
				return;
			}

			if (needCalc) {
				Calc();
			}

			// skip drawing when outside of the clipping area
			Rect c = gs.Renderer.State.Clipper;
			// Rect.Empty is treated as "no clipping", so nothing is skipped when the clipper is
			// empty.
			if (c != Rect.Empty && !c.IntersectsWith(absOuterPos)) {
				return;
			}

			// Only a top-level control sets up the orthogonal screen projection, and it restores
			// the renderer state afterwards, so children draw inside their parent's state.
			if (parent == null) {
				gs.Renderer.PushState();
				gs.Renderer.State.Projection = Matrix.ProjectionOrthogonal(gs.Renderer.Display);
				gs.Renderer.State.View = Matrix.Identity;
			}

			invokeBeforeDraw();

			drawElements();

			invokeAfterDraw();

			if (parent == null) {
				gs.Renderer.PopState();
			}
		}

		/// <summary>
		/// Recalculates control.
		/// </summary>
		public virtual void Calc() {
			// The flag is cleared before the hooks run, so a hook that sets needCalc again leaves
			// a new recalculation pending instead of having it wiped out.
			needCalc = false;

			invokeBeforeRecalculate();

			calcElements();

			invokeAfterRecalculate();
		}

		/// <summary>
		/// Fills itself from Xml.
		/// </summary>
		/// <param name="reader">XmlDataReader.</param>
		/// <param name="node">XmlNode.</param>
		public virtual void FillFromXml(XmlDataReader reader, XmlNode node) {
			TalteLin.Utilities.Xml.XmlDataReader.FillObject(node, this, false, false, reader);
		}

		/// <summary>
		/// Stores itself to Xml.
		/// </summary>
		/// <param name="writer">XmlDataWriter.</param>
		/// <param name="node">XmlNode.</param>
		public virtual void ToXml(XmlDataWriter writer, XmlNode node) {
			TalteLin.Utilities.Xml.XmlDataWriter.DumpObject(node, this, true, writer);
		}
		#endregion

		#region public properties
		/// <summary>
		/// Parent control.
		/// </summary>
		public virtual IParent Parent {
			get {
				return parent;
			}
			set {
				// The reset handler is detached only if it was attached, meaning no parent until
				// now, and attached again only if the control ends up with no parent, so it is
				// never subscribed twice.
				if (parent == null) {
					gs.Renderer.Display.AfterReset -= onNeedCalc;
				}
				parent = value;
				needCalc = true;
				if (parent == null) {
					gs.Renderer.Display.AfterReset += onNeedCalc;
				}
				invokeParentChanged();
			}
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Creates a text renderer used in every state.
		/// </summary>
		protected virtual void createTextRenderers() {
			// There are four entries, one per state, matching the stateIndex values 0 to 3.
			for (int i = 0; i < 4; i++) {
				tr[i] = new TextRenderer(gs.Renderer, null);
				tr[i].Font = gs.TextFont[i];
				// The text starts out as the type name, so a control with no text set still shows
				// something visible.
				tr[i].Text = GetType().Name;
				tr[i].Depth = 0.0f;
				tr[i].Color = gs.TextColor[i];
				tr[i].BackColor = gs.TextBackColor[i];
				tr[i].XScale = gs.TextXScale[i];
				tr[i].YScale = gs.TextYScale[i];
				tr[i].HAlignment = gs.TextHAlignment[i];
				tr[i].VAlignment = gs.TextVAlignment[i];
				tr[i].Clip = true;
				tr[i].Wrap = gs.TextWrap;
				tr[i].Italics = gs.TextItalics[i];
				tr[i].Underlined = gs.TextUnderlined[i];
				tr[i].AutoScale = gs.TextAutoScale;
				tr[i].XYRatio = gs.TextXYRatio[i];
				tr[i].UseOrthogonalTransforms = true;
			}
		}
		#endregion

		#region protected input methods

		/// <summary>
		/// Reads input.
		/// </summary>
		protected virtual void inputElements() {
			inputStateChange();
			inputStateIndex();
		}

		/// <summary>
		/// Changes the control's state depending on mouse input and/or parent state.
		/// </summary>
		protected virtual void inputStateChange() {
			// lastState has to be saved before state is changed, because the enter, leave and
			// click tests below compare the two.
			lastState = state;

			// The branches are checked in priority order: first the control's own mode, then the
			// state it inherits from its parent, then the mouse.
			if (mode != Mode.Active) {
				state = State.Disabled;
				if (mode == Mode.Disabled && absOuterPos.Contains(gs.Mouse.Location) && !inputTransparent) {
					invokeReacted();
				}
			} else if (parent != null && parent.InheritableState == State.None) {
				state = State.None;
				if (absOuterPos.Contains(gs.Mouse.Location) && !inputTransparent) {
					invokeReacted();
				}
			} else if (parent != null && parent.InheritableState == State.Disabled) {
				state = State.Disabled;
				if (absOuterPos.Contains(gs.Mouse.Location) && !inputTransparent) {
					invokeReacted();
				}
			} else if (gs.Mouse.ButtonDown(MouseButton.Left) && (lastState == State.None || lastState == State.Disabled)) {
				state = State.None;
				if (absOuterPos.Contains(gs.Mouse.Location) && !inputTransparent) {
					invokeReacted();
				}
			} else if (absOuterPos.Contains(gs.Mouse.Location)) {
				if (gs.Mouse.ButtonDown(MouseButton.Left)) {
					state = State.Down;
				} else {
					state = State.Over;
				}
				if (!inputTransparent) {
					invokeReacted();
				}
			} else {
				state = State.None;
			}

			// Only controls whose state changed mark their area for redraw.
			if (state != lastState && gs.Refresher != null) {
				gs.Refresher.AddArea(absOuterPos);
			}

			if (state == State.Over) {
				invokeMouseOver();
			}

			if (state == State.None || state == State.Disabled) {
				invokeMouseNotOver();
			}

			if (state == State.Over && lastState == State.None) {
				invokeMouseEnter();
			}

			if (state == State.None && lastState == State.Over) {
				invokeMouseLeave();
			}

			if (state == State.Down) {
				invokeMouseDown();
			}

			// A holdable control repeats clicks at the ticker's interval while it is held down.
			// Any other control clicks on release, when the state goes from Down to Over.
			if (holdable) {
				if (state == State.Down) {
					if (ticker.Tick()) {
						invokeMouseClick();
					}
				} else {
					ticker.Reset();
				}
			} else if (state == State.Over && lastState == State.Down) {
				invokeMouseClick();
			}
		}

		/// <summary>
		/// Chooses the state index to use when drawing control.
		/// </summary>
		protected virtual void inputStateIndex() {
			// A static control only ever uses picture 0, or picture 3 when disabled.
			if (drawStatic) {
				if (state == State.Disabled) {
					stateIndex = 3;
				} else {
					stateIndex = 0;
				}
			} else {
				// The state value is used directly as an index, so State values must stay within 0
				// to 3.
				stateIndex = (int)state;
			}
		}
		#endregion

		#region protected drawing methods
		/// <summary>
		/// Draws control.
		/// </summary>
		protected virtual void drawElements() {
			drawTiles();
		}

		/// <summary>
		/// Draws textures (which are called tiles).
		/// </summary>
		protected virtual void drawTiles() {
			// Tiles are laid out as a 3x3 grid, numbered 0 to 8 in rows from top-left. A corner is
			// drawn only when both of the edges next to it are drawn.
			if (drawFlags.HasFlag(DrawFlags.Left) && drawFlags.HasFlag(DrawFlags.Top)) {
				drawTile(new RectF(absOuterPos.Left, absOuterPos.Top, absInnerPos.Left - absOuterPos.Left, absInnerPos.Top - absOuterPos.Top), 0);
			}

			if (drawFlags.HasFlag(DrawFlags.Top)) {
				drawTile(new RectF(absInnerPos.Left, absOuterPos.Top, absInnerPos.Width, absInnerPos.Top - absOuterPos.Top), 1);
			}

			if (drawFlags.HasFlag(DrawFlags.Right) && drawFlags.HasFlag(DrawFlags.Top)) {
				drawTile(new RectF(absInnerPos.Right, absOuterPos.Top, absOuterPos.Right - absInnerPos.Right, absInnerPos.Top - absOuterPos.Top), 2);
			}

			if (drawFlags.HasFlag(DrawFlags.Left)) {
				drawTile(new RectF(absOuterPos.Left, absInnerPos.Top, absInnerPos.Left - absOuterPos.Left, absInnerPos.Height), 3);
			}

			if (drawFlags.HasFlag(DrawFlags.Center)) {
				drawCenterTile();
			}

			if (drawFlags.HasFlag(DrawFlags.Right)) {
				drawTile(new RectF(absInnerPos.Right, absInnerPos.Top, absOuterPos.Right - absInnerPos.Right, absInnerPos.Height), 5);
			}

			if (drawFlags.HasFlag(DrawFlags.Left) && drawFlags.HasFlag(DrawFlags.Bottom)) {
				drawTile(new RectF(absOuterPos.Left, absInnerPos.Bottom, absInnerPos.Left - absOuterPos.Left, absOuterPos.Bottom - absInnerPos.Bottom), 6);
			}

			if (drawFlags.HasFlag(DrawFlags.Bottom)) {
				drawTile(new RectF(absInnerPos.Left, absInnerPos.Bottom, absInnerPos.Width, absOuterPos.Bottom - absInnerPos.Bottom), 7);
			}

			if (drawFlags.HasFlag(DrawFlags.Right) && drawFlags.HasFlag(DrawFlags.Bottom)) {
				drawTile(new RectF(absInnerPos.Right, absInnerPos.Bottom, absOuterPos.Right - absInnerPos.Right, absOuterPos.Bottom - absInnerPos.Bottom), 8);
			}
		}

		/// <summary>
		/// Draws center tile.
		/// </summary>
		protected virtual void drawCenterTile() {
			// The center tile covers clientPos rather than absInnerPos, so subclasses that shrink
			// the client area also shrink the center tile.
			drawTile(clientPos, TileLocation.Center);
		}

		/// <summary>
		/// Draws tile with specified index.
		/// </summary>
		/// <param name="pos">Tile position.</param>
		/// <param name="index">Tile index.</param>
		protected virtual void drawTile(RectF pos, int index) {
			gs.Renderer.DrawQuad(pos, gs.TilePicture[stateIndex, index]);
		}

		/// <summary>
		/// Draws picture.
		/// </summary>
		protected virtual void drawPicture() {
			gs.Renderer.DrawQuad(clientPos, 0, 0, 0, 0.0f, new PointF(0.5f, 0.5f),
				picture[stateIndex].Color, picture[stateIndex].Image, picture[stateIndex].Source);
		}

		/// <summary>
		/// Draws text.
		/// </summary>
		protected virtual void drawText() {
			tr[stateIndex].Draw();
		}
		#endregion

		#region protected calculation methods
		/// <summary>
		/// Calculates all positions.
		/// </summary>
		protected virtual void calcElements() {
			calcPositions();
		}

		/// <summary>
		/// Calculates all positions.
		/// </summary>
		protected virtual void calcPositions() {
			// The order matters: each step reads the rectangle worked out by the step before it.
			calcParentPos();
			calcAbsOuterPos();
			calcAbsInnerPos();
			calcClientPos();
		}

		/// <summary>
		/// Calculates parent's client position.
		/// </summary>
		protected virtual void calcParentPos() {
			if (parent != null) {
				parentPos = parent.ClientPosition;
			} else {
				parentPos.Location = new Point(0, 0);
				parentPos.Size = gs.Renderer.Display.ScreenSize;
			}
		}

		/// <summary>
		/// Calculates absolute outside position.
		/// </summary>
		protected virtual void calcAbsOuterPos() {
			if (useAbsoluteCoordinates) {
				absOuterPos.X = parentPos.X + (int)pos.X;
				absOuterPos.Y = parentPos.Y + (int)pos.Y;
				absOuterPos.Width = (int)pos.Width;
				absOuterPos.Height = (int)pos.Height;
			} else {
				// Local coordinates are scaled from gs.Scale units to the parent's size. For
				// example, with Scale width 100, parent width 800 and Left 25, Left becomes parent
				// X + 200.
				absOuterPos.Left = parentPos.X + (int)(pos.Left / gs.Scale.Width * parentPos.Width);
				absOuterPos.Right = parentPos.X + (int)(pos.Right / gs.Scale.Width * parentPos.Width);
				absOuterPos.Top = parentPos.Y + (int)(pos.Top / gs.Scale.Height * parentPos.Height);
				absOuterPos.Bottom = parentPos.Y + (int)(pos.Bottom / gs.Scale.Height * parentPos.Height);
			}
		}

		/// <summary>
		/// Calculates absolute inside position.
		/// </summary>
		protected virtual void calcAbsInnerPos() {
			if (useAbsoluteBorderSize) {
				if (drawFlags.HasFlag(DrawFlags.Left)) {
					absInnerPos.Left = absOuterPos.Left + (int)gs.BorderSizeLeft;
				} else {
					absInnerPos.Left = absOuterPos.Left;
				}

				if (drawFlags.HasFlag(DrawFlags.Top)) {
					absInnerPos.Top = absOuterPos.Top + (int)gs.BorderSizeTop;
				} else {
					absInnerPos.Top = absOuterPos.Top;
				}

				if (drawFlags.HasFlag(DrawFlags.Right)) {
					absInnerPos.Right = absOuterPos.Right - (int)gs.BorderSizeRight;
				} else {
					absInnerPos.Right = absOuterPos.Right;
				}

				if (drawFlags.HasFlag(DrawFlags.Bottom)) {
					absInnerPos.Bottom = absOuterPos.Bottom - (int)gs.BorderSizeBottom;
				} else {
					absInnerPos.Bottom = absOuterPos.Bottom;
				}
			} else {
				if (drawFlags.HasFlag(DrawFlags.Left)) {
					// A relative border scales with the parent's size, not with this control's
					// size.
					absInnerPos.Left = absOuterPos.Left + (int)(gs.BorderSizeLeft / gs.Scale.Width * parentPos.Width);
				} else {
					absInnerPos.Left = absOuterPos.Left;
				}

				if (drawFlags.HasFlag(DrawFlags.Right)) {
					absInnerPos.Right = absOuterPos.Right - (int)(gs.BorderSizeRight / gs.Scale.Width * parentPos.Width);
				} else {
					absInnerPos.Right = absOuterPos.Right;
				}

				if (drawFlags.HasFlag(DrawFlags.Top)) {
					absInnerPos.Top = absOuterPos.Top + (int)(gs.BorderSizeTop / gs.Scale.Height * parentPos.Height);
				} else {
					absInnerPos.Top = absOuterPos.Top;
				}

				if (drawFlags.HasFlag(DrawFlags.Bottom)) {
					absInnerPos.Bottom = absOuterPos.Bottom - (int)(gs.BorderSizeBottom / gs.Scale.Height * parentPos.Height);
				} else {
					absInnerPos.Bottom = absOuterPos.Bottom;
				}
			}
		}

		/// <summary>
		/// Calculates client position.
		/// </summary>
		protected virtual void calcClientPos() {
			clientPos = absInnerPos;
		}

		/// <summary>
		/// Calculates text position.
		/// </summary>
		protected virtual void calcTextPos() {
			for (int i = 0; i < 4; i++) {
				tr[i].Position = clientPos;
			}
		}

		/// <summary>
		/// Forces itself to be inside some rectangle.
		/// </summary>
		/// <param name="r">Rectangle.</param>
		protected virtual void shrink(Rect r) {
			// Each edge is moved so the client edge lands on r, and the border thickness is kept
			// the same.
			if (clientPos.Left < r.Left) {
				absOuterPos.Left = r.Left - (clientPos.Left - absOuterPos.Left);
			}
			if (clientPos.Right > r.Right) {
				absOuterPos.Right = r.Right + (absOuterPos.Right - clientPos.Right);
			}
			if (clientPos.Top < r.Top) {
				absOuterPos.Top = r.Top - (clientPos.Top - absOuterPos.Top);
			}
			if (clientPos.Bottom > r.Bottom) {
				absOuterPos.Bottom = r.Bottom + (absOuterPos.Bottom - clientPos.Bottom);
			}
			// The inner and client rectangles are derived from the outer one, so they must be
			// recalculated after it changes.
			calcAbsInnerPos();
			calcClientPos();
		}
		#endregion

		#region protected event methods
		/// <summary>
		/// Sets needCalc.
		/// </summary>
		protected virtual void setNeedCalc() {
			needCalc = true;
		}

		/// <summary>
		/// Sets needCalc.
		/// </summary>
		/// <param name="gui">Gui.</param>
		protected virtual void onNeedCalc(IGui gui) {
			setNeedCalc();
		}

		/// <summary>
		/// Sets needCalc.
		/// </summary>
		/// <param name="dis">Display.</param>
		protected virtual void onNeedCalc(Display dis) {
			setNeedCalc();
		}

		/// <summary>
		/// Sets mouse cursor.
		/// </summary>
		/// <param name="c">Cursor.</param>
		protected virtual void setCursor(Cursor c) {
			if (c != null) {
				gs.CursorManager.Cursor = c;
			}
		}
		#region invoke methods

		/// <summary>
		/// Invokes Reacted.
		/// </summary>
		protected virtual void invokeReacted() {
			if (Reacted != null) {
				Reacted(this);
			}
		}

		/// <summary>
		/// Called before input.
		/// </summary>
		protected virtual void invokeBeforeInput() { }

		/// <summary>
		/// Called after input.
		/// </summary>
		protected virtual void invokeAfterInput() { }

		/// <summary>
		/// Called before drawing.
		/// </summary>
		protected virtual void invokeBeforeDraw() { }

		/// <summary>
		/// Called after drawing.
		/// </summary>
		protected virtual void invokeAfterDraw() { }

		/// <summary>
		/// Called before recalculation.
		/// </summary>
		protected virtual void invokeBeforeRecalculate() { }

		/// <summary>
		/// Invokes AfterRecalculate.
		/// </summary>
		protected virtual void invokeAfterRecalculate() {
			if (AfterRecalculate != null) {
				AfterRecalculate(this);
			}
		}

		/// <summary>
		/// Called after parent changed.
		/// </summary>
		protected virtual void invokeParentChanged() { }

		/// <summary>
		/// Called after parent list changed.
		/// </summary>
		protected virtual void invokeParentListChanged() { }

		/// <summary>
		/// Called when mouse is over control.
		/// </summary>
		protected virtual void invokeMouseOver() { }

		/// <summary>
		/// Called when mouse is outside of control.
		/// </summary>
		protected virtual void invokeMouseNotOver() { }

		/// <summary>
		/// Called when mouse enters control.
		/// </summary>
		protected virtual void invokeMouseEnter() { }

		/// <summary>
		/// Called when mouse leaves control.
		/// </summary>
		protected virtual void invokeMouseLeave() { }

		/// <summary>
		/// Called when mouse pushes control's button down.
		/// </summary>
		protected virtual void invokeMouseDown() { }

		/// <summary>
		/// Called when mouse presses control's button.
		/// </summary>
		protected virtual void invokeMouseClick() { }
		#endregion
		#endregion
	}
}
