/*
 * Callback that takes an XmlDataReader, an XML node and a target type, and returns an object.
 */
using System;
using System.Xml;

namespace TalteLin.Utilities.Xml
{
	public delegate object ReaderNodeTypeRetObjectDelegate(XmlDataReader reader, XmlNode node, Type type);
}
