/*
 * Callback that takes an XmlDataWriter, an XML node and an object, returning nothing.
 */
using System.Xml;

namespace TalteLin.Utilities.Xml
{
	public delegate void WriterNodeObjectDelegate(XmlDataWriter writer, XmlNode node, object obj);
}
