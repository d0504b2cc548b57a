/*
 * Window show commands passed to native code; ShowNormal and Normal are aliases sharing the value
 * 1.
 */
namespace TalteLin.Utilities.Win32
{
	public enum ShowWindowFlags : uint
	{
		Hide				= 0,
		ShowNormal			= 1,
		Normal				= 1,
		ShowMinimized		= 2,
		ShowMaximized		= 3,
		ShowNoActivate		= 4,
		Show				= 5,
		Minimize			= 6,
		ShowMinNoActivate	= 7,
		ShowNotActivated	= 8,
		Restore				= 9,
		ShowDefault			= 10,
		ForceMinimize		= 11,
	}
}
