namespace TalteLin.Halfling.Input
{
	/// <summary>
	/// Keys of the keyboard. Pairs such as Next and PageDown name the same key with their own values;
	/// the names at the end are aliases of the values they are set to.
	/// </summary>
	public enum Key
	{
		// No key.
		Null,
		// Either of the left and right keys.
		Control, Alt, Shift,
		// Letters.
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		// Digits of the main keyboard.
		D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
		// Function keys.
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		// Main keyboard.
		Escape, Minus, Equals, Back, BackSpace, Tab, LeftBracket, RightBracket, Return, LeftControl,
		RightControl, SemiColon, Apostrophe, Grave, LeftShift, RightShift, BackSlash, Comma, Period,
		Slash, Space, LeftMenu, RightMenu, LeftAlt, RightAlt, LeftWindows, RightWindows, Apps, Capital,
		CapsLock, Scroll, NumLock, SysRq, Pause,
		// Cursor keys and the block above them.
		Insert, Delete, Home, End, Prior, PageUp, Next, PageDown, Up, UpArrow, Down, DownArrow, Left,
		LeftArrow, Right, RightArrow,
		// Numeric keypad.
		NumPad0, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9, Divide,
		NumPadSlash, Multiply, NumPadStar, Subtract, NumPadMinus, Add, NumPadPlus, Decimal, NumPadPeriod,
		NumPadEnter, NumPadEquals, NumPadComma,
		// International keyboards.
		OEM102, Kana, AbntC1, Convert, NoConvert, Yen, AbntC2, Circumflex, At, Colon, Underline, Kanji,
		Stop, AX, Unlabeled,
		// Media, web and power keys.
		PrevTrack, NextTrack, Mute, Calculator, PlayPause, MediaStop, VolumeDown, VolumeUp, WebHome,
		WebSearch, WebFavorites, WebRefresh, WebStop, WebForward, WebBack, MyComputer, Mail, MediaSelect,
		Power, Sleep, Wake,
		// Aliases.
		Unknown = Null, Enter = Return, Backslash = BackSlash, Plus_Keypad = NumPadPlus,
		Slash_Keypad = NumPadSlash, Asterisk_Keypad = NumPadStar
	}
}
