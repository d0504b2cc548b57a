/*
 * Whether a player slot is played by a human, the computer, or closed.
 */
namespace TalteLin.Tetrik
{
	internal enum PlayerTypeSetting
	{
		Human, Computer, Closed
	}
}
