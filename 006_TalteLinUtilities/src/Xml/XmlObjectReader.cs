using System;
using System.Xml;

namespace TalteLin.Utilities.Xml
{
    /// <summary>
    /// Data container for xml reader functions.
    /// </summary>
    public class XmlObjectReader
    {
        /// <summary>
        /// Should return true if this reader knows how to read the type.
        /// </summary>
        public event TypeReaderRetBoolDelegate CheckTypeMatch;
        /// <summary>
        /// Should return an object of the target type with the said node and type.
        /// </summary>
        public event ReaderNodeTypeRetObjectDelegate ReadFromXml;


        public bool InvokeCheckTypeMatch(Type type, XmlDataReader reader)
        {
            // Throws rather than returning false when no handler is attached, so a half-built
            // reader is caught early.
            if (this.CheckTypeMatch == null)
                throw new SmartException(this, "The CheckTypeMatch event must have at least one subscriber.");
            // With several subscribers, only the result of the last handler is returned.
            return this.CheckTypeMatch(type, reader);
        }
        public object InvokeReadFromXml(XmlDataReader reader, XmlNode node, Type type)
        {
            if (this.ReadFromXml == null)
                throw new SmartException(this, "The ReadFromXml event must have at least one subscriber.");
            return this.ReadFromXml(reader, node, type);
        }
    }

    /// <summary>
    /// Data container for xml writer functions.
    /// </summary>
    public class XmlObjectWriter
    {
        /// <summary>
        /// Should return true if this writer knows how to write the type.
        /// </summary>
        public event TypeWriterRetBoolDelegate CheckTypeMatch;
        /// <summary>
        /// Should write an object of the target type to the passed node.
        /// </summary>
        public event WriterNodeObjectDelegate WriteToXml;


        public bool InvokeCheckTypeMatch(Type type, XmlDataWriter writer)
        {
            // Throws rather than returning false when no handler is attached, so a half-built
            // writer is caught early.
            if (this.CheckTypeMatch == null)
                throw new SmartException(this, "The CheckTypeMatch event must have at least one subscriber");
            return this.CheckTypeMatch(type, writer);
        }
        public void InvokeWriteToXml(XmlDataWriter writer, XmlNode node, object obj)
        {
            if (this.WriteToXml == null)
                throw new SmartException(this, "The WriteToXml event must have at least one subscriber");
            this.WriteToXml(writer, node, obj);
        }
    }
}
