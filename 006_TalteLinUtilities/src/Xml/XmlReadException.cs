namespace TalteLin.Utilities.Xml
{
    /// <summary>
    /// This class is thrown when an XmlReader(s) fails to read from an XPath.
    /// </summary>
    public class XmlReadException : SmartException
    {
        /// <summary>
        /// Creates an XmlReadException with no arguments.
        /// </summary>
        public XmlReadException() : base() { }
        /// <summary>
        /// Creates an XmlReadException with a custom message.
        /// </summary>
        /// <param name="message"></param>
        public XmlReadException(string message) : base(message) { }
        /// <summary>
        /// Creates an XmlReadException with a custom message and a target object.
        /// </summary>
        /// <param name="targetObject"></param>
        /// <param name="message"></param>
        public XmlReadException(object targetObject, string message) : base(targetObject, message) { }
    }
}
