/*
 * The two sides, top and bottom, that a player belongs to.
 */
namespace TalteLin.Tetrik
{
	internal enum Team
	{
		Top, Bottom
	}
}
