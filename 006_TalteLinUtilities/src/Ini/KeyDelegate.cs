/*
 * Callback type that receives one Key and returns nothing.
 */
namespace TalteLin.Utilities.Ini
{
	public delegate void KeyDelegate(Key key);
}
