using System;
using System.IO;
using System.Xml;
using System.Reflection;

namespace TalteLin.Utilities.Xml
{
    /// <summary>
    /// A class that handles reading and writing to XML from objects with XML files.
    /// </summary>
    public class XmlFile
    {
        private XmlDocument doc;
        private string filename = "";

        private XmlDataReader reader;
        private XmlDataWriter writer;

        #region Constructors and Creators

        /// <summary>
        /// Creates a new empty definition file.
        /// </summary>
        public XmlFile()
        {
            doc = new XmlDocument();
            // These virtual methods run from the base constructor, before any fields or
            // constructor body of a derived class have been set.
            this.reader = this.createDataReader();
            this.writer = this.createDataWriter();
        }
        /// <summary>
        /// Loads a definition file.
        /// </summary>
        /// <param name="filename"></param>
        public XmlFile(string filename)
        {
            // The full path is stored so that Save() writes to the same file even if the working
            // directory changes later.
            this.filename = Path.GetFullPath(filename);
            doc = new XmlDocument();
            // A missing file is not an error; the document simply starts empty.
            if (File.Exists(filename))
                doc.Load(filename);
            // Comments are removed at load time, so saving drops any comments the file had.
            removeComments(doc);
            this.reader = this.createDataReader();
            this.writer = this.createDataWriter();
        }

        /// <summary>
        /// Loads from an existing XmlDocument.
        /// </summary>
        /// <param name="doc"></param>
        public XmlFile(XmlDocument doc)
        {
            this.doc = doc;
            // The caller's document is changed in place, because its comments are removed.
            removeComments(doc);
            this.reader = this.createDataReader();
            this.writer = this.createDataWriter();
        }
        #endregion

        /// <summary>
        /// Saves the current def file.
        /// </summary>
        public void Save()
        {
            // An empty filename means the file was not loaded from disk, so there is nowhere to
            // save.
            if (this.filename == "")
                throw new SmartException(this, "Cannot save XmlFile without specifying a filename because it was not loaded from a file.");
            this.Save(this.filename);
        }
        /// <summary>
        /// Saves the current def file to a different filename.
        /// </summary>
        /// <param name="filename"></param>
        public void Save(string filename)
        {
            // Saving under a new name makes later calls to Save() use that name.
            this.filename = filename;
            doc.Save(filename);
        }


        /// <summary>
        /// Directly accesses the XmlDocument being used by the XmlFile.
        /// </summary>
        public XmlDocument Document
        {
            get { return doc; }
        }


        /// <summary>
        /// Reads an object at a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object ReadObject(string xpath, Type type)
        {
            return this.reader.ReadObject(this.doc, xpath, type);
        }
        /// <summary>
        /// Writes an object to a position.
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="obj"></param>
        public void WriteObject(string xpath, object obj)
        {
            this.writer.WriteObject(this.doc, xpath, obj);
        }

        /// <summary>
        /// Reads an object from all nodes at a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object[] ReadObjects(string xpath, Type type)
        {
            return this.reader.ReadObjects(doc, xpath, type);
        }


        /// <summary>
        /// The XmlDataReader used to read objects from this XmlFile.
        /// </summary>
        public XmlDataReader Reader
        {
            get { return this.reader; }
            set { this.reader = value; }
        }
        /// <summary>
        /// The XmlDataWriter this XmlFile uses to write objects to this file.
        /// </summary>
        public XmlDataWriter Writer
        {
            get { return this.writer; }
            set { this.writer = value; }
        }

        /// <summary>
        /// Creates a proper XmlDataReader for this file.
        /// Will be called during object construction, so hiding variables from base
        /// classes is forbidden. If you need additional construction, override the
        /// createDataReader and createDataWriter functions, but note that at this time,
        /// you don't have access to your variables in the constructor.
        /// </summary>
        /// <returns></returns>
        protected virtual XmlDataReader createDataReader()
        {
            return XmlDataReader.DefaultXmlReader;
        }
        /// <summary>
        /// Create a proper XmlDataWriter for this file.
        /// </summary>
        /// <returns></returns>
        protected virtual XmlDataWriter createDataWriter()
        {
            // The shared default writer is returned, so any writers added through the Writer
            // property also affect every other XmlFile that uses the default.
            return XmlDataWriter.DefaultXmlWriter;
        }

        /// <summary>
        /// Returns the filename the def is loaded from.
        /// </summary>
        public string Filename
        {
            get { return this.filename; }
        }




        /// <summary>
        /// Returns a string from a given XPath. If the XPath was not found,
        /// an XmlReadException is thrown.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public string ReadString(string xpath)
        {
            return (string) this.ReadObject(xpath, typeof(string));
        }
        /// <summary>
        /// Returns an int from a given XPath. If the XPath was not found,
        /// an XmlReadException is thrown.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public int ReadInt(string xpath)
        {
            return (int) this.ReadObject(xpath, typeof(int));
        }
        /// <summary>
        /// Returns a double from a given XPath. If the XPath was not found,
        /// an XmlReadException is thrown.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public double ReadDouble(string xpath)
        {
            return (double) this.ReadObject(xpath, typeof(double));
        }
        /// <summary>
        /// Returns a float from a given XPath. If the XPath was not found,
        /// an XmlReadException is thrown.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public float ReadFloat(string xpath)
        {
            return (float) this.ReadObject(xpath, typeof(float));
        }
        /// <summary>
        /// Returns a bool from a given XPath. The passed value is true if it's any
        /// variation of "true", or false if it's "false"; a missing XPath throws.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public bool ReadBool(string xpath)
        {
            return (bool) this.ReadObject(xpath, typeof(bool));
        }
        /// <summary>
        /// Returns a color from a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public System.Drawing.Color ReadColor(string xpath)
        {
            return (System.Drawing.Color) this.ReadObject(xpath, typeof(System.Drawing.Color));
        }
        /// <summary>
        /// Returns a Point from a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public System.Drawing.Point ReadPoint(string xpath)
        {
            return (System.Drawing.Point) this.ReadObject(xpath, typeof(System.Drawing.Point));
        }
        /// <summary>
        /// Returns a PointF from a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public System.Drawing.PointF ReadPointF(string xpath)
        {
            return (System.Drawing.PointF) this.ReadObject(xpath, typeof(System.Drawing.PointF));
        }
        /// <summary>
        /// Returns a Size from a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public System.Drawing.Size ReadSize(string xpath)
        {
            return (System.Drawing.Size) this.ReadObject(xpath, typeof(System.Drawing.Size));
        }
        /// <summary>
        /// Returns a SizeF from a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public System.Drawing.SizeF ReadSizeF(string xpath)
        {
            return (System.Drawing.SizeF) this.ReadObject(xpath, typeof(System.Drawing.SizeF));
        }
        /// <summary>
        /// Returns an XML element from a given XPath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public XmlNode ReadXmlNode(string xpath)
        {
            return (XmlNode) this.ReadObject(xpath, typeof(XmlNode));
        }

        /// <summary>
        /// Given an object, reads all fields and properties of the class using their
        /// types as XPaths which this def can read from. This will not create new
        /// objects, but modify existing ones, and will not recursively expand
        /// properties. It is not "deep."
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="obj"></param>
        /// <param name="onlyReadable">True if we should ignore objects which don't have getters.</param>
        /// <param name="strict">True if we should throw exceptions when an object is encountered that cannot be expanded.</param>
        /// <returns></returns>
        public object FillObject(string xpath, object obj, bool onlyReadable, bool strict)
        {
            return XmlDataReader.FillObject(this.ReadXmlNode(xpath), obj, onlyReadable, strict, this.reader);
        }
        /// <summary>
        /// Given an object, writes all fields and properties of the class to the nodes of
        /// the argument. This function will recursively subdivide the arguments into
        /// fields and properties and expand them. Only those with XmlObjectReaders are
        /// written.
        ///
        /// NOTE: this function *erases* all children of the node it is writing to.
        ///
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="obj"></param>
        /// <param name="onlyWritable">
        /// True if we should ignore all read-only properties.
        /// XmlFile and XmlDataWriter will not be able to read back what this function
        /// dumps when onlyWritable == true.
        /// </param>
        public void DumpObject(string xpath, object obj, bool onlyWritable)
        {
            // The target node is created if it is missing, and DumpObject then erases everything
            // already under it.
            XmlDataWriter.DumpObject(XmlDataWriter.FindWritableNode(doc, xpath), obj, onlyWritable, writer);
        }

        /// <summary>
        /// Recursively subdivides a document into pure XML by removing all comments.
        /// </summary>
        /// <param name="node"></param>
        private void removeComments(XmlNode node)
        {
            bool removed = true;
            // Removing a child while enumerating ChildNodes would break the loop, so each pass
            // removes one comment and starts over until a pass finds none.
            while (removed)
            {
                removed = false;
                foreach (XmlNode n in node.ChildNodes)
                {
                    if (n is XmlComment)
                    {
                        node.RemoveChild(n);
                        removed = true;
                        break;
                    }
                }
            }
            // Recursion runs only after this level has no comments left, so every descendant is
            // visited once.
            foreach (XmlNode n in node.ChildNodes)
                removeComments(n);
        }
    }

    /// <summary>
    /// Used to sort a list of PropertyInfo objects.
    /// </summary>
    internal class PropertyInfoSorter : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            System.Reflection.PropertyInfo p1 = (System.Reflection.PropertyInfo) x,
                                           p2 = (System.Reflection.PropertyInfo) y;
            // String.CompareTo is culture-sensitive, so the sort order can depend on the current
            // culture.
            return (p1.Name.CompareTo(p2.Name));
        }
    }
    /// <summary>
    /// Used to sort a list of FieldInfo objects.
    /// </summary>
    internal class FieldInfoSorter : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            System.Reflection.FieldInfo f1 = (System.Reflection.FieldInfo) x,
                                        f2 = (System.Reflection.FieldInfo) y;
            return (f1.Name.CompareTo(f2.Name));
        }
    }
}
