/*
 * Drives keyboard and mouse input through the window's message queue. A static helper posts key,
 * button and wheel messages by reflection, and the tests read them back through the keyboard and
 * mouse. Every frame pumps the window first and then polls both devices, so messages posted before
 * a frame show in that frame's state, while pressed and released compare it with the frame before.
 * The tests share the core display fixture's window, so each releases its keys and button in a
 * finally block.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Windows;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    /// <summary>
    /// Posts window messages into the window's queue (Mono's own message poster), as the window
    /// system does for real input; the next DoEvents hands them to the application.
    /// </summary>
    internal static class PlatformMessages
    {
        /// <summary>
        /// These are the standard Windows message codes; for the wheel, the high word of wParam
        /// carries the turn at 120 per notch, hence 120 &lt;&lt; 16.
        /// </summary>
        public const int KeyDown = 0x100, KeyUp = 0x101, LButtonDown = 0x201, LButtonUp = 0x202,
            RButtonDown = 0x204, MouseWheel = 0x20A;
        /// <summary>
        /// Msg and XplatUI are internal to the Windows Forms assembly, so both are reached by
        /// reflection, and the PostMessage overload is picked by its four parameter types.
        /// </summary>
        private static readonly Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
        private static readonly MethodInfo post = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI")
            .GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);

        public static void Post(Win32BaseWindow w, int m, int wParam)
        {
            // The message number is converted to the Msg enum as the reflected signature requires;
            // lParam is always zero, so only wParam carries data.
            post.Invoke(null, new object[] { w.Handle, Enum.ToObject(msg, m), (IntPtr)wParam, IntPtr.Zero });
        }

        public static void Keys(Win32BaseWindow w, int m, params Keys[] keys)
        {
            // Posts one message per key in the given order, each with the key code as its wParam.
            foreach (Keys k in keys) Post(w, m, (int)k);
        }
    }

    [Collection("Core display")]
    public class PlatformInputTests
    {
        private readonly Win32Window win;
        /// <summary>
        /// The keyboard and mouse are fresh for each test, because xUnit builds a new instance of
        /// the class for every test.
        /// </summary>
        private readonly Win32DIKeyboard kb = new Win32DIKeyboard();
        private readonly Win32DIMouse ms;

        public PlatformInputTests(CoreDisplayFixture fx)
        {
            win = fx.Window;
            ms = new Win32DIMouse(win, false);
            // A first poll, so the first tested frame compares against a state read after setup.
            frame();
        }

        /// <summary>One frame's input, as the controller reads it.</summary>
        private void frame()
        {
            win.DoEvents();
            kb.Poll();
            ms.Poll();
        }

        // Job 18: keys and buttons sent to the window read as down, pressed and released over the
        // frames, alone and in combinations; lock keys give their lock now and before, not the key
        // held; the mouse gives its place in the window, its movement, wheel turns and buttons, and
        // stays in the window while trapped.
        [Fact]
        public void KeyboardAndMouseFollowTheWindowsInput()
        {
            try
            {
                // Keys.Menu is the Alt key.
                PlatformMessages.Keys(win, PlatformMessages.KeyDown, Keys.Menu);
                frame();
                Assert.True(kb.KeyPressed(Key.Alt));
                PlatformMessages.Keys(win, PlatformMessages.KeyDown, Keys.S);
                frame();
                // Alt was already down last frame, yet the pair counts as pressed because S is
                // new; LeftMenu was also down before, so it alone is not pressed.
                Assert.True(kb.KeysPressed(Key.Alt, Key.S));
                Assert.False(kb.KeyPressed(Key.LeftMenu));
                Assert.Equivalent(new Key[] { Key.Alt, Key.S, Key.LeftMenu, Key.LeftAlt }, kb.KeyDownSet, true);
                Assert.Equivalent(new Key[] { Key.Alt, Key.LeftMenu, Key.LeftAlt }, kb.KeyWasDownSet, true);
                // This frame brings no new messages, so both keys are down now and before, and the
                // pair is no longer pressed.
                frame();
                Assert.True(kb.KeysDown(Key.Alt, Key.S));
                Assert.True(kb.KeysWereDown(Key.Alt, Key.S));
                Assert.False(kb.KeysPressed(Key.Alt, Key.S));
                PlatformMessages.Keys(win, PlatformMessages.KeyUp, Keys.S);
                // Releasing S while Alt stays held makes the pair read as released, but not Alt
                // alone.
                frame();
                Assert.True(kb.KeysReleased(Key.Alt, Key.S));
                Assert.False(kb.KeyReleased(Key.Alt));
                Assert.True(kb.KeyDown(Key.Alt));
                PlatformMessages.Keys(win, PlatformMessages.KeyUp, Keys.Menu);
                // Alt's key-up and Caps Lock's key-down arrive in the same frame.
                PlatformMessages.Keys(win, PlatformMessages.KeyDown, Keys.Capital);
                frame();
                Assert.True(kb.KeyReleased(Key.Alt));
                // Caps Lock reads as down exactly when the lock is on, whether or not the key is
                // held, so the expected value comes from the system's lock state.
                bool locked = System.Windows.Forms.Control.IsKeyLocked(Keys.CapsLock);
                Assert.Equal(locked, kb.KeyDown(Key.CapsLock));
                Assert.Equal(locked, kb.KeyDown(Key.Capital));
                // The lock does not change in this frame, so Caps Lock is neither pressed nor
                // released.
                frame();
                Assert.False(kb.KeyPressed(Key.Capital) || kb.KeyReleased(Key.Capital));

                // This is client point (40, 30) in screen coordinates; Location is measured from
                // the client area, ScreenLocation from the screen.
                Point at = win.ClientToScreen(new Point(40, 30));
                Cursor.Position = at;
                frame();
                Assert.Equal(new Point(40, 30), ms.Location);
                Assert.Equal(at, ms.ScreenLocation);
                // A move of 5 right and 3 up, one wheel notch and a left-button press all arrive
                // in one frame; wParam 1 is the flag for the left button being held.
                Cursor.Position = new Point(at.X + 5, at.Y - 3);
                PlatformMessages.Post(win, PlatformMessages.MouseWheel, 120 << 16);
                PlatformMessages.Post(win, PlatformMessages.LButtonDown, 1);
                frame();
                Assert.Equal(new Point(5, -3), ms.RelativePos);
                Assert.Equal(120, ms.RelativeWheelPos);
                Assert.True(ms.ButtonPressed(MouseButton.Left));
                Assert.False(ms.ButtonDown(MouseButton.Right));
                // The next frame has no movement or wheel turn, so both relative values fall back
                // to zero.
                PlatformMessages.Post(win, PlatformMessages.LButtonUp, 0);
                frame();
                Assert.Equal(new Point(0, 0), ms.RelativePos);
                Assert.Equal(0, ms.RelativeWheelPos);
                Assert.True(ms.ButtonReleased(MouseButton.Left));
                Assert.False(ms.ButtonPressed(MouseButton.Left));
                // While trapped, a cursor 600 pixels to the right is clamped to column 319, the
                // last column of the 320-wide client area.
                ms.Trap();
                Cursor.Position = new Point(at.X + 600, at.Y);
                frame();
                Assert.Equal(new Point(319, 30), ms.Location);
                // Once untrapped, the same move reads 40 + 600 = 640, outside the client area.
                ms.Untrap();
                Cursor.Position = new Point(at.X + 600, at.Y);
                frame();
                Assert.Equal(new Point(640, 30), ms.Location);
            }
            finally
            {
                // Releases everything this test may have left down, so tests sharing the window
                // start with no keys or button held.
                PlatformMessages.Keys(win, PlatformMessages.KeyUp, Keys.Menu, Keys.S, Keys.Capital);
                PlatformMessages.Post(win, PlatformMessages.LButtonUp, 0);
                win.DoEvents();
            }
        }

        // The key sets run every key value through the DirectInput conversion (one without a case
        // throws) and list an aliased value once; the game's alias names read the same keys.
        [Fact]
        public void KeySetsConvertEveryKeyAndListAliasesOnce()
        {
            try
            {
                // Return, Add and Divide are sent together; Add and Divide each appear under two
                // Key values, and each value is listed once.
                PlatformMessages.Keys(win, PlatformMessages.KeyDown, Keys.Return, Keys.Add, Keys.Divide);
                frame();
                Assert.Equivalent(new Key[] { Key.Return, Key.Divide, Key.NumPadSlash, Key.Add, Key.NumPadPlus }, kb.KeyDownSet, true);
                // Enter, Plus_Keypad and Slash_Keypad are other names for the same keys, so they
                // read as pressed too.
                Assert.True(kb.KeysPressed(Key.Enter, Key.Plus_Keypad, Key.Slash_Keypad));
                Assert.True(kb.KeysDown(Key.NumPadPlus, Key.NumPadSlash));
                PlatformMessages.Keys(win, PlatformMessages.KeyUp, Keys.Return, Keys.Add, Keys.Divide);
                // After the key-ups the down set is empty, while the was-down set still holds all
                // five values from the frame before.
                frame();
                Assert.Empty(kb.KeyDownSet);
                Assert.Equivalent(new Key[] { Key.Return, Key.Divide, Key.NumPadSlash, Key.Add, Key.NumPadPlus }, kb.KeyWasDownSet, true);
                Assert.True(kb.KeyReleased(Key.Enter));
            }
            finally
            {
                // Repeats the key-ups in case an assertion stopped the test before them.
                PlatformMessages.Keys(win, PlatformMessages.KeyUp, Keys.Return, Keys.Add, Keys.Divide);
                win.DoEvents();
            }
        }
    }
}
