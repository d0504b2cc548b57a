/*
 * Tracks keyboard state between polls by sampling DirectInput keyboard snapshots and the Windows
 * lock-key toggles, keeping the current and the previous sample side by side. Poll must run once
 * per frame before any query: it moves the current snapshot and lock flags into the "was" fields,
 * reads new ones, and clears the cached key sets. The KeysDown, KeysWereDown, KeysPressed and
 * KeysReleased queries all count matches through numKeysDown, using keyDown or keyWasDown as the
 * test, so pressed and released are edges between the two samples. Halfling keys are turned into
 * DirectInput keys by hcKeyToDiKey before a snapshot is indexed, except lock keys, which come from
 * the toggle flags.
 */
using System;
using Microsoft.DirectX.DirectInput;

namespace TalteLin.Halfling.Input
{
	public class Win32DIKeyboard : Keyboard
	{
		/// <summary>
		/// Two keyboard devices are created and both acquired; Poll reads from them in turn, never
		/// from both in one call.
		/// </summary>
		private Device dev1, dev2;
		/// <summary>
		/// Latest snapshot, indexed by DirectInput key in keyDown; it only gets a value once Poll
		/// has run.
		/// </summary>
		private KeyboardState keyState;
		/// <summary>
		/// Stays null until the second Poll, so keyWasDown reports every key as up during the first
		/// frame.
		/// </summary>
		private KeyboardState lastKeyState = null;

		/// <summary>
		/// Lazily built results of KeyDownSet and KeyWasDownSet; Poll sets both back to null so
		/// each is rebuilt at most once per poll.
		/// </summary>
		private Key[] keyDownSet;
		private Key[] keyWasDownSet;

		/// <summary>
		/// Chooses the device for the next Poll: true reads dev1, false reads dev2, and Poll flips
		/// it after every read.
		/// </summary>
		private bool usingOne = true;

		private bool capsLock = false;
		private bool scrollLock = false;
		private bool numLock = false;

		/// <summary>
		/// Lock toggle states from the poll before the latest, read by keyWasDown in place of the
		/// snapshot.
		/// </summary>
		private bool wasCapsLock = false;
		private bool wasScrollLock = false;
		private bool wasNumLock = false;

		/// <summary>
		/// Every Key enum value, read once per instance; getKeySet walks it to build the key sets.
		/// </summary>
		private readonly Key[] keyValues = (Key[])Enum.GetValues(typeof(Key));

		public Win32DIKeyboard()
		{
			// Both devices are acquired here, so Poll can read a state at once without acquiring
			// first.
			dev1 = new Device(SystemGuid.Keyboard);
			dev1.Acquire();
			dev2 = new Device(SystemGuid.Keyboard);
			dev2.Acquire();
		}

		public override void Poll()
		{
			// The old snapshot must be saved before keyState is overwritten, or the previous frame
			// is lost and pressed or released edges can never be seen.
			lastKeyState = keyState;
			if (usingOne)
				keyState = dev1.GetCurrentKeyboardState();
			else
				keyState = dev2.GetCurrentKeyboardState();
			// Flipping after the read means calls alternate dev1, dev2, dev1, and so on.
			usingOne = !usingOne;

			// The lock flags shift in the same way as the snapshot, so both "was" views describe
			// the same earlier poll.
			wasCapsLock = capsLock;
			wasScrollLock = scrollLock;
			wasNumLock = numLock;

			// These flags show whether each lock is on, not whether the key is held.
			capsLock = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock);
			scrollLock = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.Scroll);
			numLock = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.NumLock);

			// The sets describe the old snapshot, so they are dropped here and rebuilt from the
			// new one on the next access.
			keyDownSet = null;
			keyWasDownSet = null;
		}

		/// <summary>
		/// Returns whether or not all specified keys are down as of the 
		/// last check.
		/// </summary>
		public override bool KeysDown(params Key[] keys)
		{
			// An empty query is false, not vacuously true; without this line a count of 0 would
			// equal the length 0 and return true.
			if (keys.Length == 0) return false;

			// All keys are down only when the count equals the number asked for; for Control and A
			// with the left Control and A held, the count is 2 of 2, so the result is true.
			return (numKeysDown(new KeyRetBoolDelegate(keyDown), keys) == keys.Length);
		}

		/// <summary>
		/// Returns whether or not all specified keys were down as of the 
		/// previous check.
		/// </summary>
		public override bool KeysWereDown(params Key[] keys)
		{
			if (keys.Length == 0) return false;

			// Same rule as KeysDown, checked against the previous snapshot; before a second Poll
			// every key counts as up, so this is false.
			return (numKeysDown(new KeyRetBoolDelegate(keyWasDown), keys) == keys.Length);
		}

		/// <summary>
		/// Returns whether or not all specified keys were just pressed
		/// (not held down for two consecutive accesses).
		/// </summary>
		public override bool KeysPressed(params Key[] keys)
		{
			if (keys.Length == 0) return false;

			// True when all keys are down now and at least one was up before; for Control and S
			// with Control held for a while and S newly down, the current count is 2 of 2 and the
			// previous 1 of 2, so this is true.
			return
				(numKeysDown(new KeyRetBoolDelegate(keyDown), keys) == keys.Length &&
				numKeysDown(new KeyRetBoolDelegate(keyWasDown), keys) < keys.Length);
		}

		/// <summary>
		/// Returns whether or not all specified keys were just released
		/// (not pressed for two consecutive accesses).
		/// </summary>
		public override bool KeysReleased(params Key[] keys)
		{
			if (keys.Length == 0) return false;

			// The mirror of KeysPressed: at least one key is up now and all were down before, so
			// releasing either key of a held pair makes it true.
			return
				(numKeysDown(new KeyRetBoolDelegate(keyDown), keys) < keys.Length &&
				numKeysDown(new KeyRetBoolDelegate(keyWasDown), keys) == keys.Length);
		}

		/// <summary>
		/// Gets an array of all keys which are currently down.
		/// </summary>
		public override Key[] KeyDownSet
		{
			get
			{
				// Built from the base class test on the first access after a Poll, then returned
				// as is until Poll clears it.
				if (keyDownSet != null) return keyDownSet;
				return keyDownSet = getKeySet(new KeyRetBoolDelegate(base.KeyDown));
			}
		}

		/// <summary>
		/// Gets an array of all keys which were down as of the last access.
		/// </summary>
		public override Key[] KeyWasDownSet
		{
			get
			{
				if (keyWasDownSet != null) return keyWasDownSet;
				// Cached the same way as KeyDownSet but from the previous-poll test.
				return keyWasDownSet = getKeySet(new KeyRetBoolDelegate(base.KeyWasDown));
			}
		}

		/// <summary>
		/// Gets a string representing the class structure,
		/// useful for debugging.
		/// </summary>
		public override string DebugText 
		{
			get 
			{
				string s = "";

				s += GetType().Name + "\n";
				s += "  keys down: ";
				// With nothing held, the enum name of Key.Null is written in place of a list.
				if (KeyDownSet.Length == 0)
					s += Key.Null;
				else
				{
					foreach (Key k in KeyDownSet)
					{
						// Adds a separator before every key except the first; the set holds each
						// key at most once, so only the first element matches index 0.
						if (k != KeyDownSet[0]) s += ", ";
						s += k;
					}
				}
				s += "\n";

				return s;
			}
		}

		/// <summary>
		/// Returns the total number of keys where func returns true.
		/// </summary>
		/// <param name="func">The function to test each key with</param>
		/// <param name="keys">An array of keys to test</param>
		/// <returns>Number of keys which returned true.</returns>
		private static int numKeysDown(KeyRetBoolDelegate func, Key[] keys)
		{
			// Counts each requested key at most once, so the result runs from 0 to keys.Length and
			// callers compare it with that length.
			int num = 0;

			foreach (Key key in keys)
			{
				switch (key)
				{
					// Control, Alt and Shift are not in hcKeyToDiKey, so they are expanded here
					// into their left and right keys, and either side counts the key as down once.
					case (Key.Control):
						if (func(Key.LeftControl) || func(Key.RightControl)) num ++;
						continue;
					case (Key.Alt):
						if (func(Key.LeftAlt) || func(Key.RightAlt)) num ++;
						continue;
					case (Key.Shift):
						if (func(Key.LeftShift) || func(Key.RightShift)) num ++;
						continue;
				}

				// Every other key goes to the test unchanged; a key hcKeyToDiKey cannot map makes
				// the test throw.
				if (func(key)) num ++;
			}

			return num;
		}

		/// <summary>
		/// Returns whether or not the specified key was down as of the
		/// last check.
		/// </summary>
		/// <param name="key">Key to check</param>
		/// <returns>Whether or not the key was down.</returns>
		private bool keyDown(Key key)
		{
			switch(key)
			{
				// Lock keys report the toggle state from Poll rather than the snapshot, so
				// CapsLock reads true while caps lock is on even with the key not held.
				case(Key.CapsLock):
					return capsLock;
				// Capital is treated exactly like CapsLock.
				case(Key.Capital):
					return capsLock;
				case(Key.Scroll):
					return scrollLock;
				case(Key.NumLock):
					return numLock;
				default:
					// Only keys the conversion switch lists can reach this line without an
					// exception.
					return keyState[hcKeyToDiKey(key)];
			}
		}

		/// <summary>
		/// Returns whether or not the specified key was down as of the check
		/// before the last check.
		/// </summary>
		/// <param name="key">Key to check</param>
		/// <returns>Whether or not the key was down.</returns>
		private bool keyWasDown(Key key)
		{
			// No earlier snapshot exists yet, so every key, the lock keys included, counts as up.
			if (lastKeyState == null) return false;

			switch(key)
			{
				// Uses the lock flags saved by Poll, matching the earlier snapshot, not the
				// current toggle state.
				case(Key.CapsLock):
					return wasCapsLock;
				case(Key.Capital):
					return wasCapsLock;
				case(Key.Scroll):
					return wasScrollLock;
				case(Key.NumLock):
					return wasNumLock;
				default:
					return lastKeyState[hcKeyToDiKey(key)];
			}
		}

		/// <summary>
		/// Gets a set of keys from keyValues where the specified
		/// function returns true for them.
		/// </summary>
		/// <param name="func">Function to check keys with</param>
		/// <returns>An array of keys which met the condition</returns>
		private Key[] getKeySet(KeyRetBoolDelegate func)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			// Each enum value is tested in enum order; Key.Null is skipped, so it never appears in
			// a set.
			foreach (Key k in keyValues)
			{
				// Aliases such as Enter and Return repeat a value, which is listed once.
				if (k != Key.Null && func(k) && !list.Contains(k)) list.Add(k);
			}
			return (Key[])list.ToArray(typeof(Key));
		}

		/// <summary>
		/// Converts a Halfling key to a DirectInput key.
		/// </summary>
		/// <param name="key">The Halfling key to convert</param>
		/// <returns>The equivalent DirectInput key</returns>
		private static Microsoft.DirectX.DirectInput.Key hcKeyToDiKey(Key key)
		{
			// Maps each Halfling key to one DirectInput key; several Halfling keys share a target,
			// such as PageDown and Next, or NumPadSlash and Divide.
			switch (key)
			{
				case Key.Sleep:
					return Microsoft.DirectX.DirectInput.Key.Sleep;
				case Key.Next:
					return Microsoft.DirectX.DirectInput.Key.Next;
				case Key.Stop:
					return Microsoft.DirectX.DirectInput.Key.Stop;
				case Key.Convert:
					return Microsoft.DirectX.DirectInput.Key.Convert;
				case Key.Decimal:
					return Microsoft.DirectX.DirectInput.Key.Decimal;
				case Key.X:
					return Microsoft.DirectX.DirectInput.Key.X;
				case Key.Y:
					return Microsoft.DirectX.DirectInput.Key.Y;
				case Key.Escape:
					return Microsoft.DirectX.DirectInput.Key.Escape;
				case Key.Circumflex:
					// Circumflex is read from the DirectInput PrevTrack key, the same key that
					// PrevTrack maps to below.
					return Microsoft.DirectX.DirectInput.Key.PrevTrack;
				case Key.PageDown:
					// PageDown and Next both read the DirectInput Next key, and PageUp and Prior
					// both read Prior.
					return Microsoft.DirectX.DirectInput.Key.Next;
				case Key.DownArrow:
					return Microsoft.DirectX.DirectInput.Key.Down;
				case Key.RightArrow:
					return Microsoft.DirectX.DirectInput.Key.Right;
				case Key.LeftArrow:
					return Microsoft.DirectX.DirectInput.Key.Left;
				case Key.PageUp:
					return Microsoft.DirectX.DirectInput.Key.Prior;
				case Key.UpArrow:
					return Microsoft.DirectX.DirectInput.Key.Up;
				case Key.RightAlt:
					// RightAlt reads DirectInput RightMenu, and LeftAlt below reads LeftMenu,
					// matching the RightMenu and LeftMenu cases.
					return Microsoft.DirectX.DirectInput.Key.RightMenu;
				case Key.NumPadSlash:
					return Microsoft.DirectX.DirectInput.Key.Divide;
				case Key.NumPadPeriod:
					return Microsoft.DirectX.DirectInput.Key.Decimal;
				case Key.NumPadPlus:
					return Microsoft.DirectX.DirectInput.Key.Add;
				case Key.NumPadMinus:
					return Microsoft.DirectX.DirectInput.Key.Subtract;
				case Key.CapsLock:
					return Microsoft.DirectX.DirectInput.Key.Capital;
				case Key.LeftAlt:
					return Microsoft.DirectX.DirectInput.Key.LeftMenu;
				case Key.NumPadStar:
					return Microsoft.DirectX.DirectInput.Key.Multiply;
				case Key.BackSpace:
					return Microsoft.DirectX.DirectInput.Key.Back;
				case Key.MediaSelect:
					return Microsoft.DirectX.DirectInput.Key.MediaSelect;
				case Key.Mail:
					return Microsoft.DirectX.DirectInput.Key.Mail;
				case Key.MyComputer:
					return Microsoft.DirectX.DirectInput.Key.MyComputer;
				case Key.WebBack:
					return Microsoft.DirectX.DirectInput.Key.WebBack;
				case Key.WebForward:
					return Microsoft.DirectX.DirectInput.Key.WebForward;
				case Key.WebStop:
					return Microsoft.DirectX.DirectInput.Key.WebStop;
				case Key.WebRefresh:
					return Microsoft.DirectX.DirectInput.Key.WebRefresh;
				case Key.WebFavorites:
					return Microsoft.DirectX.DirectInput.Key.WebFavorites;
				case Key.WebSearch:
					return Microsoft.DirectX.DirectInput.Key.WebSearch;
				case Key.Wake:
					return Microsoft.DirectX.DirectInput.Key.Wake;
				case Key.Power:
					return Microsoft.DirectX.DirectInput.Key.Power;
				case Key.Apps:
					return Microsoft.DirectX.DirectInput.Key.Apps;
				case Key.RightWindows:
					return Microsoft.DirectX.DirectInput.Key.RightWindows;
				case Key.LeftWindows:
					return Microsoft.DirectX.DirectInput.Key.LeftWindows;
				case Key.Down:
					return Microsoft.DirectX.DirectInput.Key.Down;
				case Key.End:
					return Microsoft.DirectX.DirectInput.Key.End;
				case Key.Prior:
					return Microsoft.DirectX.DirectInput.Key.Prior;
				case Key.Up:
					return Microsoft.DirectX.DirectInput.Key.Up;
				case Key.Home:
					return Microsoft.DirectX.DirectInput.Key.Home;
				case Key.RightMenu:
					return Microsoft.DirectX.DirectInput.Key.RightMenu;
				case Key.SysRq:
					return Microsoft.DirectX.DirectInput.Key.SysRq;
				case Key.Divide:
					return Microsoft.DirectX.DirectInput.Key.Divide;
				case Key.NumPadComma:
					return Microsoft.DirectX.DirectInput.Key.NumPadComma;
				case Key.WebHome:
					return Microsoft.DirectX.DirectInput.Key.WebHome;
				case Key.VolumeUp:
					return Microsoft.DirectX.DirectInput.Key.VolumeUp;
				case Key.VolumeDown:
					return Microsoft.DirectX.DirectInput.Key.VolumeDown;
				case Key.MediaStop:
					return Microsoft.DirectX.DirectInput.Key.MediaStop;
				case Key.PlayPause:
					return Microsoft.DirectX.DirectInput.Key.PlayPause;
				case Key.Calculator:
					return Microsoft.DirectX.DirectInput.Key.Calculator;
				case Key.Mute:
					return Microsoft.DirectX.DirectInput.Key.Mute;
				case Key.RightControl:
					return Microsoft.DirectX.DirectInput.Key.RightControl;
				case Key.NumPadEnter:
					return Microsoft.DirectX.DirectInput.Key.NumPadEnter;
				case Key.NextTrack:
					return Microsoft.DirectX.DirectInput.Key.NextTrack;
				case Key.Unlabeled:
					return Microsoft.DirectX.DirectInput.Key.Unlabeled;
				case Key.AX:
					return Microsoft.DirectX.DirectInput.Key.AX;
				case Key.Kanji:
					return Microsoft.DirectX.DirectInput.Key.Kanji;
				case Key.Underline:
					return Microsoft.DirectX.DirectInput.Key.Underline;
				case Key.Colon:
					return Microsoft.DirectX.DirectInput.Key.Colon;
				case Key.At:
					return Microsoft.DirectX.DirectInput.Key.At;
				case Key.PrevTrack:
					return Microsoft.DirectX.DirectInput.Key.PrevTrack;
				case Key.NumPadEquals:
					return Microsoft.DirectX.DirectInput.Key.NumPadEquals;
				case Key.AbntC2:
					return Microsoft.DirectX.DirectInput.Key.AbntC2;
				case Key.Yen:
					return Microsoft.DirectX.DirectInput.Key.Yen;
				case Key.NoConvert:
					return Microsoft.DirectX.DirectInput.Key.NoConvert;
				case Key.AbntC1:
					return Microsoft.DirectX.DirectInput.Key.AbntC1;
				case Key.Kana:
					return Microsoft.DirectX.DirectInput.Key.Kana;
				case Key.F15:
					return Microsoft.DirectX.DirectInput.Key.F15;
				case Key.F14:
					return Microsoft.DirectX.DirectInput.Key.F14;
				case Key.F13:
					return Microsoft.DirectX.DirectInput.Key.F13;
				case Key.F12:
					return Microsoft.DirectX.DirectInput.Key.F12;
				case Key.F11:
					return Microsoft.DirectX.DirectInput.Key.F11;
				case Key.OEM102:
					return Microsoft.DirectX.DirectInput.Key.OEM102;
				case Key.NumPad0:
					return Microsoft.DirectX.DirectInput.Key.NumPad0;
				case Key.NumPad3:
					return Microsoft.DirectX.DirectInput.Key.NumPad3;
				case Key.NumPad2:
					return Microsoft.DirectX.DirectInput.Key.NumPad2;
				case Key.NumPad1:
					return Microsoft.DirectX.DirectInput.Key.NumPad1;
				case Key.NumPad6:
					return Microsoft.DirectX.DirectInput.Key.NumPad6;
				case Key.NumPad5:
					return Microsoft.DirectX.DirectInput.Key.NumPad5;
				case Key.NumPad4:
					return Microsoft.DirectX.DirectInput.Key.NumPad4;
				case Key.Subtract:
					return Microsoft.DirectX.DirectInput.Key.Subtract;
				case Key.NumPad9:
					return Microsoft.DirectX.DirectInput.Key.NumPad9;
				case Key.NumPad8:
					return Microsoft.DirectX.DirectInput.Key.NumPad8;
				case Key.NumPad7:
					return Microsoft.DirectX.DirectInput.Key.NumPad7;
				case Key.Scroll:
					return Microsoft.DirectX.DirectInput.Key.Scroll;
				case Key.NumLock:
					return Microsoft.DirectX.DirectInput.Key.Numlock;
				case Key.F10:
					return Microsoft.DirectX.DirectInput.Key.F10;
				case Key.F9:
					return Microsoft.DirectX.DirectInput.Key.F9;
				case Key.F8:
					return Microsoft.DirectX.DirectInput.Key.F8;
				case Key.F7:
					return Microsoft.DirectX.DirectInput.Key.F7;
				case Key.F6:
					return Microsoft.DirectX.DirectInput.Key.F6;
				case Key.F5:
					return Microsoft.DirectX.DirectInput.Key.F5;
				case Key.F4:
					return Microsoft.DirectX.DirectInput.Key.F4;
				case Key.F3:
					return Microsoft.DirectX.DirectInput.Key.F3;
				case Key.F2:
					return Microsoft.DirectX.DirectInput.Key.F2;
				case Key.F1:
					return Microsoft.DirectX.DirectInput.Key.F1;
				case Key.Capital:
					return Microsoft.DirectX.DirectInput.Key.Capital;
				case Key.Space:
					return Microsoft.DirectX.DirectInput.Key.Space;
				case Key.LeftMenu:
					return Microsoft.DirectX.DirectInput.Key.LeftMenu;
				case Key.Multiply:
					return Microsoft.DirectX.DirectInput.Key.Multiply;
				case Key.RightShift:
					return Microsoft.DirectX.DirectInput.Key.RightShift;
				case Key.Slash:
					return Microsoft.DirectX.DirectInput.Key.Slash;
				case Key.Period:
					return Microsoft.DirectX.DirectInput.Key.Period;
				case Key.Comma:
					return Microsoft.DirectX.DirectInput.Key.Comma;
				case Key.M:
					return Microsoft.DirectX.DirectInput.Key.M;
				case Key.N:
					return Microsoft.DirectX.DirectInput.Key.N;
				case Key.B:
					return Microsoft.DirectX.DirectInput.Key.B;
				case Key.V:
					return Microsoft.DirectX.DirectInput.Key.V;
				case Key.C:
					return Microsoft.DirectX.DirectInput.Key.C;
				case Key.Z:
					return Microsoft.DirectX.DirectInput.Key.Z;
				case Key.BackSlash:
					return Microsoft.DirectX.DirectInput.Key.BackSlash;
				case Key.LeftShift:
					return Microsoft.DirectX.DirectInput.Key.LeftShift;
				case Key.Grave:
					return Microsoft.DirectX.DirectInput.Key.Grave;
				case Key.Apostrophe:
					return Microsoft.DirectX.DirectInput.Key.Apostrophe;
				case Key.SemiColon:
					return Microsoft.DirectX.DirectInput.Key.SemiColon;
				case Key.L:
					return Microsoft.DirectX.DirectInput.Key.L;
				case Key.K:
					return Microsoft.DirectX.DirectInput.Key.K;
				case Key.J:
					return Microsoft.DirectX.DirectInput.Key.J;
				case Key.H:
					return Microsoft.DirectX.DirectInput.Key.H;
				case Key.G:
					return Microsoft.DirectX.DirectInput.Key.G;
				case Key.F:
					return Microsoft.DirectX.DirectInput.Key.F;
				case Key.D:
					return Microsoft.DirectX.DirectInput.Key.D;
				case Key.S:
					return Microsoft.DirectX.DirectInput.Key.S;
				case Key.A:
					return Microsoft.DirectX.DirectInput.Key.A;
				case Key.LeftControl:
					return Microsoft.DirectX.DirectInput.Key.LeftControl;
				case Key.Return:
					return Microsoft.DirectX.DirectInput.Key.Return;
				case Key.RightBracket:
					return Microsoft.DirectX.DirectInput.Key.RightBracket;
				case Key.LeftBracket:
					return Microsoft.DirectX.DirectInput.Key.LeftBracket;
				case Key.P:
					return Microsoft.DirectX.DirectInput.Key.P;
				case Key.O:
					return Microsoft.DirectX.DirectInput.Key.O;
				case Key.I:
					return Microsoft.DirectX.DirectInput.Key.I;
				case Key.U:
					return Microsoft.DirectX.DirectInput.Key.U;
				case Key.T:
					return Microsoft.DirectX.DirectInput.Key.T;
				case Key.R:
					return Microsoft.DirectX.DirectInput.Key.R;
				case Key.E:
					return Microsoft.DirectX.DirectInput.Key.E;
				case Key.W:
					return Microsoft.DirectX.DirectInput.Key.W;
				case Key.Tab:
					return Microsoft.DirectX.DirectInput.Key.Tab;
				case Key.Back:
					return Microsoft.DirectX.DirectInput.Key.Back;
				case Key.Equals:
					return Microsoft.DirectX.DirectInput.Key.Equals;
				case Key.Minus:
					return Microsoft.DirectX.DirectInput.Key.Minus;
				case Key.D0:
					return Microsoft.DirectX.DirectInput.Key.D0;
				case Key.D9:
					return Microsoft.DirectX.DirectInput.Key.D9;
				case Key.D8:
					return Microsoft.DirectX.DirectInput.Key.D8;
				case Key.D7:
					return Microsoft.DirectX.DirectInput.Key.D7;
				case Key.D6:
					return Microsoft.DirectX.DirectInput.Key.D6;
				case Key.D5:
					return Microsoft.DirectX.DirectInput.Key.D5;
				case Key.D4:
					return Microsoft.DirectX.DirectInput.Key.D4;
				case Key.D3:
					return Microsoft.DirectX.DirectInput.Key.D3;
				case Key.D2:
					return Microsoft.DirectX.DirectInput.Key.D2;
				case Key.D1:
					return Microsoft.DirectX.DirectInput.Key.D1;
				case Key.Insert:
					return Microsoft.DirectX.DirectInput.Key.Insert;
				case Key.Right:
					return Microsoft.DirectX.DirectInput.Key.Right;
				case Key.Left:
					return Microsoft.DirectX.DirectInput.Key.Left;
				case Key.Pause:
					return Microsoft.DirectX.DirectInput.Key.Pause;
				case Key.Add:
					return Microsoft.DirectX.DirectInput.Key.Add;
				case Key.Delete:
					return Microsoft.DirectX.DirectInput.Key.Delete;
				case Key.Q:
					return Microsoft.DirectX.DirectInput.Key.Q;
				default:
					// Keys not listed, among them Control, Alt and Shift, end up here; numKeysDown
					// expands those three before this switch is reached.
					throw new HalflingException("Key \"" + key + "\" could not be converted to a DirectInput key.");
			}
		}
	}
}
