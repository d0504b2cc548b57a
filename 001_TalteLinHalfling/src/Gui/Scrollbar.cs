/*
 * Implements shared scrollbar behaviour on top of ControlEx: an integer value clamped to
 * MinValue..MaxValue, two PictureButtons that step it by IncrementCount, and a paddle that can be
 * dragged with the left mouse button. Subclasses supply the axis through the abstract hooks, which
 * give the track's offset, length and ends and the mouse coordinate. Setters only change fields
 * and set needPaddleCalc. The paddle rectangle and its four text renderers are then recomputed
 * lazily during input or draw, or in full in calcElements. ValueChanged fires only when the
 * internal value actually changes.
 */
using System;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {
	public abstract class Scrollbar : ControlEx, IParent, IGui {

		#region Events
		public event ScrollbarDelegate ValueChanged;
		public event Gui.TextCallbackDelegate DisplayTextCallback;
		#endregion

		#region Members
		// Geometry
		protected int minVal = 0;
		protected int maxVal = 0;
		/// <summary>
		/// Size of the paddle counted in value steps; a larger size widens the paddle and shortens
		/// the drag range.
		/// </summary>
		protected int paddleSize = 1;
		protected Rect paddlePos;
		/// <summary>
		/// When set, the public Value is mirrored inside the range while val keeps the unmirrored
		/// position that places the paddle.
		/// </summary>
		protected bool reverseDirection;

		// Functionality
		protected bool drawStaticPaddle = false;
		/// <summary>
		/// Indexes both the four text renderers and the paddle picture arrays.
		/// </summary>
		protected int paddleStateIndex = 0;
		protected State paddleState = State.None;
		protected State lastPaddleState = State.None;
		protected PictureButton buttonLess, buttonMore;
		protected int incrementCount = 1;
		protected int lastVal = 0;
		protected int val = 0;
		protected bool drawValueText = false;
		protected string valueTextFormat = "{0}";
		/// <summary>
		/// Set by every change that can move the paddle, and cleared by calcPaddlePosition.
		/// </summary>
		protected bool needPaddleCalc = false;
		#endregion

		#region Constructor
		public Scrollbar(GuiSettings gs)
			: base(gs) {

			// createButtons is the subclass override and runs before the subclass constructor
			// body; the buttons must exist before the setup below.
			createButtons();

			// Set up the buttons
			buttonLess.UseAbsoluteCoordinates = true;
			// The buttons take the ControlEx holdable value as it is at this point; later changes
			// go through the Holdable property, which updates both buttons.
			buttonLess.Holdable = this.holdable;
			buttonLess.Clicked += onLess;
			buttonLess.Parent = this;

			buttonMore.UseAbsoluteCoordinates = true;
			buttonMore.Holdable = this.holdable;
			buttonMore.Clicked += onMore;
			buttonMore.Parent = this;

			createTextRenderers();

			// The scrollbar can draw itself entirely static, therefor force it.
			this.DrawStatic = true;

			// With more handlers added, the multicast call in calcPaddlePosition uses the return
			// value of the last one.
			this.DisplayTextCallback += new TextCallbackDelegate(getDisplayText);
		}
		#endregion

		#region Properties

		public virtual State InheritableState {
			get {
				return this.state;
			}
		}

		public virtual int MinValue {
			get {
				return minVal;
			}
			set {
				// Whether the event fires depends on whether clamping moved the internal value:
				// raising the minimum from 0 to 5 with val 3 fires it, but with val 7 it does not.
				int previousVal = this.val;
				minVal = value;
				boundValue();
				needPaddleCalc = true;
				if (previousVal != this.val) {
					invokeValueChanged();
				}
			}
		}

		public virtual int MaxValue {
			get {
				return maxVal;
			}
			set {
				int previousVal = this.val;
				maxVal = value;
				boundValue();
				needPaddleCalc = true;
				if (previousVal != this.val) {
					invokeValueChanged();
				}
			}
		}

		public virtual int PaddleSize {
			get {
				return paddleSize;
			}
			set {
				if (value < 1) {
					throw new HalflingException(this, "PaddleSize must be at least 1.");
				}
				paddleSize = value;
				needPaddleCalc = true;
			}
		}

		public virtual int Value {
			get {
				if (this.reverseDirection) {
					// Mirrors inside the range: with min 1, max 10, internal 3 reads as 8, and with
					// min 0 and max 10, internal 0 reads as 10.
					return maxVal - val + minVal;
				} else {
					return val;
				}
			}
			set {
				int oldVal = val;
				if (this.reverseDirection) {
					val = maxVal - value + minVal;
				} else {
					val = value;
				}
				boundValue();
				needPaddleCalc = true;
				if (oldVal != val) {
					invokeValueChanged();
				}
			}
		}

		public virtual bool ReverseDirection {
			get {
				return this.reverseDirection;
			}
			set {
				// Value is read before the flip and written back after it, so the visible value
				// stays put while val is mirrored: with range 0 to 10 and val 3, val becomes 7,
				// and ValueChanged fires because val changed.
				int userVal = this.Value;
				this.reverseDirection = value;
				this.Value = userVal;

				needPaddleCalc = true;
			}
		}

		public virtual bool DrawStaticPaddle {
			get {
				return this.drawStaticPaddle;
			}
			set {
				this.drawStaticPaddle = value;
			}
		}

		public virtual int IncrementCount {
			get {
				return this.incrementCount;
			}
			set {
				if (value < 1) {
					throw new HalflingException(this, "The IncrementCount must be at least 1.");
				}
				incrementCount = value;
			}
		}

		public virtual bool Holdable {
			get {
				return this.holdable;
			}
			set {
				this.holdable = value;
				// Each button keeps its own copy of the flag, so both are updated here.
				this.buttonLess.Holdable = value;
				this.buttonMore.Holdable = value;
			}
		}

		public virtual bool DrawValueText {
			get {
				return this.drawValueText;
			}
			set {
				this.drawValueText = value;
			}
		}

		public virtual string ValueTextFormat {
			get {
				return this.valueTextFormat;
			}
			set {
				valueTextFormat = value;
			}
		}


		public virtual Input.Key[] ButtonLessHotkeyCombo {
			get {
				return this.buttonLess.HotkeyCombo;
			}
			set {
				buttonLess.HotkeyCombo = value;
			}
		}

		public virtual Input.Key ButtonLessHotkey {
			set {
				this.buttonLess.Hotkey = value;
			}
		}

		public virtual Input.Key[] ButtonMoreHotkeyCombo {
			get {
				return this.buttonMore.HotkeyCombo;
			}
			set {
				buttonMore.HotkeyCombo = value;
			}
		}

		public virtual Input.Key ButtonMoreHotkey {
			set {
				this.buttonMore.Hotkey = value;
			}
		}
		#endregion

		#region IControl Members
		protected override void createTextRenderers() {
			for (int i = 0; i < 4; i++) {
				// One renderer per index 0 to 3, styled from the matching GuiSettings entries; the
				// text starts as the type name and is replaced by the formatted value in
				// calcPaddlePosition.
				this.tr[i] = new TextRenderer(gs.Renderer);
				tr[i].Font = gs.TextFont[i];
				tr[i].Text = this.GetType().Name;
				tr[i].Depth = 0.0f;
				tr[i].Color = gs.TextColor[i];
				tr[i].BackColor = gs.TextBackColor[i];
				tr[i].XScale = gs.TextXScale[i];
				tr[i].YScale = gs.TextYScale[i];
				tr[i].HAlignment = gs.TextHAlignment[i];
				tr[i].VAlignment = gs.TextVAlignment[i];
				tr[i].Clip = false;
				tr[i].Wrap = gs.TextWrap;
				tr[i].Italics = gs.TextItalics[i];
				tr[i].Underlined = gs.TextUnderlined[i];
				tr[i].AutoScale = gs.TextAutoScale;
				tr[i].XYRatio = gs.TextXYRatio[i];
			}
		}

		protected override void inputElements() {
			base.inputElements();
			inputButtons();
			inputPaddle();
		}

		protected virtual void inputButtons() {
			buttonLess.Input();
			buttonMore.Input();
		}

		protected virtual void inputPaddle() {
			// The paddle and track positions are brought up to date before the mouse is tested
			// against them.
			if (needPaddleCalc) {
				calcPaddlePosition();
			}

			// The state from the previous pass decides whether a drag continues: on an enabled
			// scrollbar that was Down, the drag goes on while the left button stays held, even if
			// the mouse leaves clientPos.
			this.lastPaddleState = this.paddleState;

			// Save the current value before input.
			lastVal = val;

			// Check to see if the paddle has changed state.
			if (state != State.Disabled
				&& (state != State.None
				&& clientPos.Contains(gs.Mouse.Location)
				&& lastPaddleState == State.Over || lastPaddleState == State.Down)
				&& gs.Mouse.ButtonDown(MouseButton.Left)) {
				paddleState = State.Down;

				// Calculate the new value when the paddle is being held down:
				float sectionLength = getSectionLength();

				// The imaginary top and length of the scrollbar
				int scrollbarLower = getScrollOffset() + (int)(sectionLength * (paddleSize - 1) / 2.0f);
				// The drag range is trimmed by (paddleSize - 1) / 2 sections at each end; with
				// paddleSize 1 it is the whole track.
				int scrollbarLength = getScrollLength() - (int)(sectionLength * (paddleSize - 1));

				// Maps the mouse into the range with truncation and then clamps: with a track 100
				// long at offset 0, range 0 to 9 and paddleSize 1, mouse X 55 gives 5.5 and so
				// value 5.
				val = (int)((float)(getMousePosition() - scrollbarLower) / (float)scrollbarLength * (maxVal - minVal + 1)) + minVal;
				boundValue();
				needPaddleCalc = true;
			}
			// See if the paddle can be moused over:
			else if (state != State.Disabled
				&& state != State.None
				&& clientPos.Contains(gs.Mouse.Location)
				&& !gs.Mouse.ButtonDown(MouseButton.Left)) {
				paddleState = State.Over;
			} else if (state == State.Disabled) {
				paddleState = State.Disabled;
			} else {
				paddleState = State.None;
			}

			if (paddleState == State.Down || paddleState == State.Over) {
				// The cursor is chosen by runtime type, so any subclass of HorizontalScrollbar
				// gets the horizontal cursor.
				setCursor(this is HorizontalScrollbar ? gs.HorizontalScrollbarPaddleCursor : gs.VerticalScrollbarPaddleCursor);
			}

			// A static paddle uses index 0, or 3 when disabled; otherwise the index is the numeric
			// value of the paddle state.
			if (drawStaticPaddle) {
				if (state == State.Disabled) {
					paddleStateIndex = 3;
				} else {
					paddleStateIndex = 0;
				}
			} else {
				paddleStateIndex = (int)paddleState;
			}

			// Comparing with the value saved at the start fires ValueChanged at most once per
			// input pass, however far the paddle was dragged.
			if (lastVal != val) {
				needPaddleCalc = true;
				invokeValueChanged();
			}
		}

		protected override void drawElements() {
			base.drawElements();
			drawButtons();
			drawPaddle();
		}

		protected virtual void drawButtons() {
			buttonLess.Draw();
			buttonMore.Draw();
		}

		protected virtual void drawPaddle() {
			// Check to see if we need to calculate the paddle position.
			if (needPaddleCalc) {
				calcPaddlePosition();
			}

			// The picture array is picked by runtime type, as in inputPaddle, and the entry by the
			// paddleStateIndex set in the last input pass.
			gs.Renderer.DrawQuad(paddlePos, (this is HorizontalScrollbar ? gs.HorizontalScrollbarPaddlePicture : gs.VerticalScrollbarPaddlePicture)[paddleStateIndex]);

			if (drawValueText) {
				// Draw the text
				this.tr[paddleStateIndex].Draw();
			}
		}

		protected override void calcElements() {
			// calcPaddlePosition reads the track ends from clientPos, so calcClientPos must run
			// before it.
			base.calcElements();
			calcButtonPositions();
			calcClientPos();
			calcPaddlePosition();
		}

		protected virtual void calcPaddlePosition() {

			float sectionLength = getSectionLength();

			// The lower end steps forward from the track start and the upper end steps back from
			// the track end, so the paddle covers paddleSize sections: a track of 100, range 0 to
			// 9 and paddleSize 1 give 10 per section, and val 3 spans 30 to 40.
			int paddleLower = getScrollLower() + (int)(sectionLength * (val - minVal));
			int paddleUpper = getScrollUpper() - (int)(sectionLength * (maxVal - minVal - (val - minVal)));

			setPaddlePosition(paddleLower, paddleUpper);

			// Set up the text
			for (int i = 0; i < 4; i++) {
				this.tr[i].Position = paddlePos;
				// The text uses the public Value, so a reversed scrollbar shows the mirrored
				// number.
				this.tr[i].Text = this.DisplayTextCallback(this.Value);
			}

			needPaddleCalc = false;
		}

		protected virtual float getSectionLength() {
			// The track is split into one section per value plus paddleSize - 1 extra sections for
			// the paddle: length 100, range 0 to 9 and paddleSize 3 give 100/12, about 8.33 each.
			return (float)getScrollLength() / (float)(maxVal - minVal + paddleSize);
		}

		protected virtual void boundValue() {
			// The lower bound is tested first.
			if (val < minVal) {
				val = minVal;
			} else if (val > maxVal) {
				val = maxVal;
			}
		}

		protected virtual void onLess(Button button) {
			// Save the current value before input.
			int oldVal = val;
			// The buttons step the internal val, so on a reversed scrollbar the less button raises
			// Value.
			val -= incrementCount;
			boundValue();
			needPaddleCalc = true;
			if (oldVal != val) {
				invokeValueChanged();
			}
		}

		protected virtual void onMore(Button button) {
			// Save the current value before input.
			int oldVal = val;
			val += incrementCount;
			boundValue();
			needPaddleCalc = true;
			if (oldVal != val) {
				invokeValueChanged();
			}
		}

		protected virtual string getDisplayText(int val) {
			// Formats with valueTextFormat, whose default of {0} gives the plain number.
			return String.Format(valueTextFormat, val);
		}
		#endregion

		#region Abstract, Private, and Protected Methods
		protected abstract void createButtons();
		protected abstract void calcButtonPositions();
		protected abstract override void calcClientPos();
		protected abstract void setPaddlePosition(int lower, int upper);
		protected abstract int getScrollOffset();	// Top or left
		protected abstract int getScrollLength();	// Height or width
		protected abstract int getScrollLower();	// Top or left
		protected abstract int getScrollUpper();	// Bottom or right
		protected abstract int getMousePosition();	// Y-Coord or X-Coord

		protected virtual void invokeValueChanged() {
			if (this.ValueChanged != null) {
				this.ValueChanged(this);
			}
		}
		#endregion
	}
}
