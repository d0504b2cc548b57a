/*
 * The two input devices a human player can be controlled with.
 */
namespace TalteLin.Tetrik
{
	internal enum InputMethodSetting
	{
		Keyboard, Mouse
	}
}
