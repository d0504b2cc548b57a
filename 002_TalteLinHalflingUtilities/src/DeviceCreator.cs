/*
 * Builds the platform's window, display, mouse, keyboard, timer and sound objects, and shows error
 * boxes, picking the concrete class from a Platform value. Each creation method switches on that
 * value: the Win32 case builds a Win32 type, and any other value throws HalflingException. The
 * display, mouse and squawker take the window returned by CreateWindow and cast it to
 * Win32BaseWindow, so a window has to be made first and passed in. The static ShowErrorBox takes
 * the platform as an argument, so it works without an instance.
 */
namespace TalteLin.Halfling.Utilities
{
    using System;
    using System.Drawing;
    using TalteLin.Halfling.Audio;
    using TalteLin.Halfling.Graphics;
    using TalteLin.Halfling.Input;
    using TalteLin.Halfling.Time;
    using TalteLin.Halfling.Windows;
    using TalteLin.Utilities;
    
    public class DeviceCreator
    {
        /// <summary>
        /// The platform given here decides which concrete types every later Create call returns. It
        /// can be changed afterwards through the Platform property, which affects only calls made
        /// after the change.
        /// </summary>
        public DeviceCreator( Platform platform )
        {
            this.platform = platform;
        }

        public Window CreateWindow( string caption,
                                    Point location, Size size,
                                    bool maximized, bool resizable,
                                    string iconFile)
        {
            // Only Win32 is matched. Windows and Undefined share its value 0, so the default
            // branch is reached only by casting some other integer to Platform, such as
            // (Platform)1.
            switch ( platform )
            {
                case Platform.Win32:
                {
                    return new Win32Window(caption, location, size,
                                           maximized, resizable, iconFile);
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to create window for current platform.");
                }
            }
        }

        public Display CreateDisplay( Window window, Screen screen,
                                      int adapter, bool noFullScreen )
        {
            switch ( platform )
            {
                case Platform.Win32:
                {
                    // The cast throws InvalidCastException when the given window is not a
                    // Win32BaseWindow, so pass a window made by CreateWindow for the same
                    // platform.
                    return new Win32D3DDisplay( (Win32BaseWindow) window,
                                                screen, adapter,noFullScreen);
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to create the display for the current platform.");
                }
            }
        }

        public Mouse CreateMouse( Window window, bool hideCursor )
        {
            switch ( platform )
            {
                case Platform.Win32:
                {
                    // This needs a Win32BaseWindow, like the display does. The hideCursor flag is
                    // passed through unchanged.
                    return new Win32DIMouse( (Win32BaseWindow) window,
                                             hideCursor );
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to create the mouse for the current platform.");
                }
            }
        }

        public Keyboard CreateKeyboard()
        {
            switch ( platform )
            {
                case Platform.Win32:
                {
                    return new Win32DIKeyboard();
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to create the keyboard for the current platform.");
                }
            }
        }

        public Timer CreateTimer()
        {
            switch ( platform )
            {
                case Platform.Win32:
                {
                    return new Win32HiResTimer();
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to create the timer for the current platform.");
                }
            }
        }

        public Squawker CreateSquawker( Window win )
        {
            switch( platform )
            {
                case Platform.Win32:
                {
                    // The squawker is tied to the window through the same cast used by the display
                    // and mouse.
                    return new Win32DSSquawker((Win32BaseWindow) win);
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to create the squawker for the current platform.");
                }
            }
        }

        public void ShowErrorBox( string message )
        {
            switch ( platform )
            {
                case Platform.Win32:
                {
                    // This shows the message text. Unlike the creators it returns nothing, and it
                    // throws only on an unmatched platform.
                    ErrorBox.Show( message );
                    break;
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to show the error box for the current platform.");
                }
            }
        }

        public Platform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        /// <summary>
        /// Being static, this can report an exception without any DeviceCreator instance, but the
        /// caller must supply the platform.
        /// </summary>
        public static void ShowErrorBox( Exception e, Platform platform )
        {
            switch ( platform )
            {
                case Platform.Win32:
                {
                    ErrorBox.Show( e );
                    break;
                }
                default:
                {
                    throw new HalflingException(
                        "Unable to show the error box for the current platform.");
                }
            }
        }

        /// <summary>
        /// This is written only by the constructor and the Platform setter, and is read by every
        /// switch.
        /// </summary>
        private Platform platform;
    }

    public enum Platform
    {
        /// <summary>
        /// Windows and Undefined are aliases with value 0, so all three names compare equal and
        /// select the Win32 paths. default(Platform) is also Win32.
        /// </summary>
        Win32 = 0,
        Windows = Win32,
        Undefined = Win32,
    }
}
