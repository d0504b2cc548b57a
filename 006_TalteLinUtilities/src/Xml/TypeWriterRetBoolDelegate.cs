/*
 * Callback that takes a type and an XmlDataWriter and returns a bool.
 */
using System;

namespace TalteLin.Utilities.Xml
{
	public delegate bool TypeWriterRetBoolDelegate(Type type, XmlDataWriter writer);
}
