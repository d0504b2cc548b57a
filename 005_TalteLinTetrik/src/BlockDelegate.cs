/*
 * A callback signature that takes one Block and returns nothing.
 */
namespace TalteLin.Tetrik
{
	internal delegate void BlockDelegate(Block b);
}
