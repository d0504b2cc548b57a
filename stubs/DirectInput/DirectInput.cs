// Stand-in for Managed DirectX: DirectInput keyboard and mouse devices. They read no hardware:
// a message filter on the Windows Forms message loop (it runs during Application.DoEvents)
// records the key, mouse button and wheel messages of the application's windows, and the devices
// hand out snapshots of them; a mouse's movement is the cursor's movement between its reads.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
	/// <summary>
	/// The device kinds.
	/// </summary>
	public static class SystemGuid
	{
		public static readonly Guid Keyboard = new Guid("6f1d2b61-d5a0-11cf-bfc7-444553540000");
		public static readonly Guid Mouse = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");
	}

	/// <summary>
	/// The keys down at one moment.
	/// </summary>
	public class KeyboardState
	{
		private bool[] down;

		internal KeyboardState(bool[] down)
		{
			this.down = down;
		}

		public bool this[Key key]
		{
			get { return down[(int)key]; }
		}
	}

	/// <summary>
	/// Mouse movement since the last read and the buttons.
	/// </summary>
	public struct MouseState
	{
		private int x, y, z;
		private byte[] buttons;

		internal MouseState(int x, int y, int z, byte[] buttons)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.buttons = buttons;
		}

		public int X { get { return x; } }
		public int Y { get { return y; } }
		public int Z { get { return z; } }

		/// <summary>
		/// One byte per button (0 left, 1 right, 2 middle); 0x80 means down.
		/// </summary>
		public byte[] GetMouseButtons()
		{
			return buttons;
		}
	}

	/// <summary>
	/// A keyboard or mouse device. Keyboards share the keys down; each mouse reports the cursor
	/// movement and wheel turns since its own last read.
	/// </summary>
	public class Device
	{
		private Point lastPosition;
		private int lastWheel;

		public Device(Guid deviceGuid)
		{
			InputMessageFilter.Install();
			lastPosition = Cursor.Position;
			lastWheel = InputMessageFilter.Wheel;
		}

		public void Acquire()
		{
		}

		/// <summary>
		/// A snapshot of the keys down now.
		/// </summary>
		public KeyboardState GetCurrentKeyboardState()
		{
			return new KeyboardState((bool[])InputMessageFilter.KeysDown.Clone());
		}

		/// <summary>
		/// The movement and wheel turns since the last read, and the buttons down now.
		/// </summary>
		public MouseState CurrentMouseState
		{
			get
			{
				Point position = Cursor.Position;
				int wheel = InputMessageFilter.Wheel;
				MouseState state = new MouseState(position.X - lastPosition.X, position.Y - lastPosition.Y,
					wheel - lastWheel, (byte[])InputMessageFilter.Buttons.Clone());
				lastPosition = position;
				lastWheel = wheel;
				return state;
			}
		}
	}

	/// <summary>
	/// Watches the application's message loop (it runs during Application.DoEvents) for key,
	/// mouse button and wheel messages, and keeps the keys and buttons down and the wheel total.
	/// </summary>
	internal class InputMessageFilter : IMessageFilter
	{
		private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;
		private const int WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203;
		private const int WM_RBUTTONDOWN = 0x204, WM_RBUTTONUP = 0x205, WM_RBUTTONDBLCLK = 0x206;
		private const int WM_MBUTTONDOWN = 0x207, WM_MBUTTONUP = 0x208, WM_MBUTTONDBLCLK = 0x209;
		private const int WM_MOUSEWHEEL = 0x20A;

		internal static readonly bool[] KeysDown = new bool[256];
		internal static readonly byte[] Buttons = new byte[8];
		internal static int Wheel;

		private static InputMessageFilter installed;
		private static readonly int[] keyOfVirtualKey = makeKeyTable();

		internal static void Install()
		{
			if (installed != null) return;
			installed = new InputMessageFilter();
			Application.AddMessageFilter(installed);
		}

		public bool PreFilterMessage(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
				case WM_KEYUP:
				case WM_SYSKEYUP:
					int key = keyOfVirtualKey[(int)(m.WParam.ToInt64() & 0xFF)];
					if (key != 0) KeysDown[key] = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN;
					break;
				case WM_LBUTTONDOWN: case WM_LBUTTONDBLCLK: Buttons[0] = 0x80; break;
				case WM_LBUTTONUP: Buttons[0] = 0; break;
				case WM_RBUTTONDOWN: case WM_RBUTTONDBLCLK: Buttons[1] = 0x80; break;
				case WM_RBUTTONUP: Buttons[1] = 0; break;
				case WM_MBUTTONDOWN: case WM_MBUTTONDBLCLK: Buttons[2] = 0x80; break;
				case WM_MBUTTONUP: Buttons[2] = 0; break;
				case WM_MOUSEWHEEL:
					Wheel += (short)((m.WParam.ToInt64() >> 16) & 0xFFFF);
					break;
			}
			return false;
		}

		/// <summary>
		/// The DirectInput key of each Windows virtual-key code (0 for none). A plain Shift,
		/// Control or Alt is the left one.
		/// </summary>
		private static int[] makeKeyTable()
		{
			int[] t = new int[256];
			for (char c = 'A'; c <= 'Z'; c++) t[c] = (int)(Key)Enum.Parse(typeof(Key), c.ToString());
			for (int i = 0; i <= 9; i++)
			{
				t[(int)Keys.D0 + i] = (int)(Key)Enum.Parse(typeof(Key), "D" + i);
				t[(int)Keys.NumPad0 + i] = (int)(Key)Enum.Parse(typeof(Key), "NumPad" + i);
			}
			for (int i = 1; i <= 15; i++) t[(int)Keys.F1 + i - 1] = (int)(Key)Enum.Parse(typeof(Key), "F" + i);
			object[] pairs = {
				Keys.Escape, Key.Escape, Keys.Return, Key.Return, Keys.Space, Key.Space, Keys.Tab, Key.Tab,
				Keys.Back, Key.Back, Keys.ShiftKey, Key.LeftShift, Keys.LShiftKey, Key.LeftShift,
				Keys.RShiftKey, Key.RightShift, Keys.ControlKey, Key.LeftControl, Keys.LControlKey, Key.LeftControl,
				Keys.RControlKey, Key.RightControl, Keys.Menu, Key.LeftMenu, Keys.LMenu, Key.LeftMenu,
				Keys.RMenu, Key.RightMenu, Keys.Capital, Key.Capital, Keys.NumLock, Key.Numlock, Keys.Scroll, Key.Scroll,
				Keys.Left, Key.Left, Keys.Up, Key.Up, Keys.Right, Key.Right, Keys.Down, Key.Down,
				Keys.Prior, Key.Prior, Keys.Next, Key.Next, Keys.End, Key.End, Keys.Home, Key.Home,
				Keys.Insert, Key.Insert, Keys.Delete, Key.Delete, Keys.Pause, Key.Pause, Keys.PrintScreen, Key.SysRq,
				Keys.Multiply, Key.Multiply, Keys.Add, Key.Add, Keys.Separator, Key.NumPadComma,
				Keys.Subtract, Key.Subtract, Keys.Decimal, Key.Decimal, Keys.Divide, Key.Divide,
				Keys.LWin, Key.LeftWindows, Keys.RWin, Key.RightWindows, Keys.Apps, Key.Apps, Keys.Sleep, Key.Sleep,
				Keys.OemSemicolon, Key.SemiColon, Keys.Oemplus, Key.Equals, Keys.Oemcomma, Key.Comma,
				Keys.OemMinus, Key.Minus, Keys.OemPeriod, Key.Period, Keys.OemQuestion, Key.Slash,
				Keys.Oemtilde, Key.Grave, Keys.OemOpenBrackets, Key.LeftBracket, Keys.OemPipe, Key.BackSlash,
				Keys.OemCloseBrackets, Key.RightBracket, Keys.OemQuotes, Key.Apostrophe, Keys.OemBackslash, Key.OEM102,
				Keys.BrowserBack, Key.WebBack, Keys.BrowserForward, Key.WebForward, Keys.BrowserRefresh, Key.WebRefresh,
				Keys.BrowserStop, Key.WebStop, Keys.BrowserSearch, Key.WebSearch, Keys.BrowserFavorites, Key.WebFavorites,
				Keys.BrowserHome, Key.WebHome, Keys.VolumeMute, Key.Mute, Keys.VolumeDown, Key.VolumeDown,
				Keys.VolumeUp, Key.VolumeUp, Keys.MediaNextTrack, Key.NextTrack, Keys.MediaPreviousTrack, Key.PrevTrack,
				Keys.MediaStop, Key.MediaStop, Keys.MediaPlayPause, Key.PlayPause, Keys.LaunchMail, Key.Mail,
				Keys.SelectMedia, Key.MediaSelect, Keys.LaunchApplication1, Key.MyComputer,
				Keys.LaunchApplication2, Key.Calculator, Keys.KanaMode, Key.Kana, Keys.KanjiMode, Key.Kanji,
				Keys.IMEConvert, Key.Convert, Keys.IMENonconvert, Key.NoConvert };
			for (int i = 0; i < pairs.Length; i += 2) t[(int)(Keys)pairs[i]] = (int)(Key)pairs[i + 1];
			return t;
		}
	}
}
