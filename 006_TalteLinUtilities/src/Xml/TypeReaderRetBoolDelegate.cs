/*
 * Callback that takes a type and an XmlDataReader and returns a bool.
 */
using System;

namespace TalteLin.Utilities.Xml
{
	public delegate bool TypeReaderRetBoolDelegate(Type type, XmlDataReader reader);
}
