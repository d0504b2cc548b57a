/*
 * Callback type that receives one Section and returns nothing.
 */
namespace TalteLin.Utilities.Ini
{
	public delegate void SectionDelegate(Section sec);
}
