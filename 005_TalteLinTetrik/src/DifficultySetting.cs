/*
 * The three difficulty levels that can be chosen for computer-controlled players.
 */
namespace TalteLin.Tetrik
{
	internal enum DifficultySetting
	{
		Easy, Normal, Hard
	}
}
