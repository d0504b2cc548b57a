/*
 * Five named pace levels with explicit integer values, smaller for faster.
 */
namespace TalteLin.Tetrik
{
	internal enum PaceSetting
	{
		VeryFast = 17,
		Fast = 33,
		Moderate = 67,
		Slow = 100,
		VerySlow = 133,
	}
}
