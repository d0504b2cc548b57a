using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace TalteLin.Utilities.Xml
{
    /// <summary>
    /// Writes generic C# objects to XML nodes.
    /// </summary>
    public class XmlDataWriter
    {
        /// <summary>
        /// Writers are tried in insertion order and the first whose CheckTypeMatch returns true
        /// wins, so a writer added later cannot override an earlier one for the same type.
        /// </summary>
        private ArrayList writers = new ArrayList();

        /// <summary>
        /// The default XmlDataWriter for general use.
        /// </summary>
        public static readonly XmlDataWriter DefaultXmlWriter;
        /// <summary>
        /// Runs once before DefaultXmlWriter is first used, so the shared instance always has the
        /// default writers registered.
        /// </summary>
        static XmlDataWriter()
        {
            DefaultXmlWriter = new XmlDataWriter();
            DefaultXmlWriter.AddDefaultObjectWriters();
        }

        /// <summary>
        /// Adds an object writer to the writer.
        /// </summary>
        /// <param name="writer"></param>
        public void AddObjectWriter(XmlObjectWriter writer)
        {
            writers.Add(writer);
        }

        /// <summary>
        /// Returns true if we have an XmlObjectWriter for the type.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool HasType(Type t)
        {
            // Returns on the first match; an empty writer list gives false for every type.
            foreach (XmlObjectWriter writer in writers)
                if (writer.InvokeCheckTypeMatch(t, this))
                    return true;
            return false;
        }
        
        /// <summary>
        /// Writes a new type of object to an XML node at a given XPath.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="xpath"></param>
        /// <param name="obj"></param>
        public void WriteObject(XmlNode node, string xpath, object obj)
        {
            // Missing elements along the XPath are created first, so writing never fails for lack
            // of a target node.
            WriteObject(XmlDataWriter.FindWritableNode(node, xpath), obj);
        }
        /// <summary>
        /// Writes a new type of object to the given node.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="obj"></param>
        public void WriteObject(XmlNode node, object obj)
        {
            foreach (XmlObjectWriter writer in writers)
            {
                // obj must not be null: GetType is called on it, so a null value throws before any
                // writer is tried.
                if (writer.InvokeCheckTypeMatch(obj.GetType(), this))
                {
                    writer.InvokeWriteToXml(this, node, obj);
                    return;
                }
            }
            // Reached only when no registered writer accepts the runtime type of obj.
            throw new SmartException(this, "Unable to write type \"" + obj.GetType().Name + "\" because it does not have an XmlObjectWriter.");
        }

        /// <summary>
        /// Adds the default object writers to the reader, which are used for many
        /// basic types.
        /// </summary>
        public void AddDefaultObjectWriters()
        {
            // Order matters only where two checks could accept the same type; here each check
            // tests an exact type except IsXmlNode, IsEnum and IsArray, which test subclassing.
            XmlObjectWriter w;
            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsXmlNode);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteXmlNode);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsString);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteFormattedString);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsInt);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteInt);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsDouble);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteDouble);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsFloat);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteFloat);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsBool);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteBool);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsColor);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteColor);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsPoint);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WritePoint);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsPointF);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WritePointF);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsSize);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteSize);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsSizeF);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteSizeF);
            this.AddObjectWriter(w);

            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsEnum);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteEnum);
            this.AddObjectWriter(w);

            // IsArray asks this writer whether it has the element type, so arrays of any type
            // registered above, including nested arrays, are accepted.
            w = new XmlObjectWriter();
            w.CheckTypeMatch += new TypeWriterRetBoolDelegate(XmlDataWriter.IsArray);
            w.WriteToXml += new WriterNodeObjectDelegate(XmlDataWriter.WriteArray);
            this.AddObjectWriter(w);
        }

        /// <summary>
        /// Recursively finds a node at the specified XPath, and if it does not exist,
        /// creates it.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static XmlNode FindWritableNode(XmlNode n, string xpath)
        {
            // An empty path means the node itself is the target; this also ends the recursion once
            // every step has been consumed.
            if (xpath == "")
                return n;
            // The whole path is tried first, so an existing target is returned without creating
            // anything.
            XmlNode existing = n.SelectSingleNode(xpath);
            if (existing != null)
                return existing;
            // The path is split at the first '/', e.g. "a/b/c" gives "a" and "b/c"; a path with no
            // slash gives itself and "".
            string thisNode = XmlDataWriter.getFirstXPathNode(xpath);
            string restOfPath = XmlDataWriter.getXPathAfterFirstNode(xpath);

            // If the first step already exists, descend into it and resolve the rest of the path
            // from there.
            existing = n.SelectSingleNode(thisNode);
            if (existing != null)
                return XmlDataWriter.FindWritableNode(existing, restOfPath);

            XmlElement el;
            // An XmlDocument has no OwnerDocument, so it must create the element itself.
            if (n is XmlDocument)
                el = ((XmlDocument)n).CreateElement(thisNode);
            else
                el = n.OwnerDocument.CreateElement(thisNode);
            // The new element is appended as the last child, and the rest of the path is built
            // beneath it.
            n.AppendChild(el);
            return XmlDataWriter.FindWritableNode(el, restOfPath);
        }

        /// <summary>
        /// Given an object, writes all fields and properties of the class to the nodes of
        /// the argument. This function will recursively subdivide the arguments into
        /// fields and properties and expand them. Only those with XmlObjectReaders are
        /// written.
        ///
        /// NOTE: this function *erases* all children of n when it is called.
        ///
        /// Note that this function dumps *only* exact types for which we have XmlObjectReaders;
        /// to dump supertypes, the argument's supertypes have to have XmlObjectReaders and be
        /// dumped by calling DumpObject on the supertype object instead.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="obj"></param>
        /// <param name="onlyWritable">
        /// True if we should ignore all read-only properties.
        /// XmlDataReader and XmlDataWriter will not be able to read back what this function
        /// dumps when onlyWritable == true.
        /// </param>
        /// <param name="writer"></param>
        public static void DumpObject(XmlNode n, object obj, bool onlyWritable, XmlDataWriter writer)
        {
            Type t = obj.GetType();
            // All existing children and attributes of n are cleared, so values left over from an
            // earlier dump never survive.
            n.RemoveAll();
            FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
            // Fields and then properties are each sorted by name, so the element order in the
            // output is stable between runs.
            Array.Sort(fields, new FieldInfoSorter());
            foreach (FieldInfo fi in fields)
            {
                // Only members whose declared type has a writer are written; all others are
                // skipped silently.
                if (writer.HasType(fi.FieldType))
                {
                    XmlNode subNode = XmlDataWriter.FindWritableNode(n, fi.Name);
                    // A null field value is written as an empty string, because WriteObject cannot
                    // take null.
                    if (fi.GetValue(obj) != null)
                        writer.WriteObject(subNode, fi.GetValue(obj));
                    else
                        XmlDataWriter.WriteString(writer, subNode, "");
                }
            }

            PropertyInfo[] properties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            Array.Sort(properties, new PropertyInfoSorter());
            foreach (PropertyInfo pi in properties)
            {
                if (writer.HasType(pi.PropertyType) && pi.CanRead)
                {
                    // With onlyWritable set, read-only properties are skipped; otherwise every
                    // readable property with a writer is written.
                    if (onlyWritable == false || pi.CanWrite)
                    {
                        XmlNode subNode = XmlDataWriter.FindWritableNode(n, pi.Name);
                        // As for fields, a null value is written as an empty string.
                        if (pi.GetValue(obj, null) != null)
                            writer.WriteObject(subNode, pi.GetValue(obj, null));
                        else
                            XmlDataWriter.WriteString(writer, subNode, "");
                    }
                }
            }
        }




        public static bool IsXmlNode(Type t, XmlDataWriter w)
        {
            return typeof(XmlNode).IsAssignableFrom(t);
        }
        public static void WriteXmlNode(XmlDataWriter w, XmlNode n, object o)
        {
            // The given node is appended under the target node.
            n.AppendChild((XmlNode) o);
        }

        public static bool IsString(Type t, XmlDataWriter w)
        {
            return (t == typeof(string));
        }
        public static void WriteString(XmlDataWriter w, XmlNode n, object o)
        {
            // Leading and trailing whitespace is trimmed. The text is escaped as needed, so any
            // characters may be written.
            n.InnerText = ((string) o).Trim();
        }
        /// <summary>
        /// Wraps the text in double quotes and escapes quote, backslash and control characters in C
        /// style, e.g. a"b becomes "a\"b".
        /// </summary>
        public static void WriteFormattedString(XmlDataWriter w, XmlNode n, object o)
        {
            string str = (string) o;
            string ret = "";
            ret += "\"";
            foreach (char ch in str)
            {
                if (ch == '"')
                    ret += "\\\"";
                else if (ch == '\\')
                    ret += "\\\\";
                else if (ch == '\a')
                    ret += "\\a";
                else if (ch == '\b')
                    ret += "\\b";
                else if (ch == '\f')
                    ret += "\\f";
                else if (ch == '\n')
                    ret += "\\n";
                else if (ch == '\r')
                    ret += "\\r";
                else if (ch == '\t')
                    ret += "\\t";
                else if (ch == '\v')
                    ret += "\\v";
                else
                    ret += ch;
            }
            ret += "\"";
            // WriteString trims the result, but the surrounding quotes keep any inner leading or
            // trailing spaces.
            WriteString(w, n, ret);
        }

        public static bool IsInt(Type t, XmlDataWriter w)
        {
            return (t == typeof(int));
        }
        public static void WriteInt(XmlDataWriter w, XmlNode n, object o)
        {
            n.InnerXml = ((int) o).ToString();
        }

        public static bool IsDouble(Type t, XmlDataWriter w)
        {
            return (t == typeof(double));
        }
        public static void WriteDouble(XmlDataWriter w, XmlNode n, object o)
        {
            // ToString uses the current culture, so the decimal separator depends on the machine
            // that writes the file.
            n.InnerXml = ((double) o).ToString();
        }

        public static bool IsFloat(Type t, XmlDataWriter w)
        {
            return (t == typeof(float));
        }
        public static void WriteFloat(XmlDataWriter w, XmlNode n, object o)
        {
            n.InnerXml = ((float) o).ToString();
        }

        public static bool IsBool(Type t, XmlDataWriter w)
        {
            return (t == typeof(bool));
        }
        public static void WriteBool(XmlDataWriter w, XmlNode n, object o)
        {
            n.InnerXml = ((bool) o).ToString();
        }

        public static bool IsColor(Type t, XmlDataWriter w)
        {
            return (t == typeof(Color));
        }
        public static void WriteColor(XmlDataWriter w, XmlNode n, object o)
        {
            Color c = (Color) o;
            // Old children are cleared so a named colour never sits beside A/R/G/B nodes left from
            // an earlier write.
            n.RemoveAll();
            // A named colour is written by name; any other colour is written as four integer child
            // nodes, A, R, G and B.
            if (c.IsNamedColor)
            {
                n.InnerXml = c.Name;
            }
            else
            {
                w.WriteObject(n, "A", (int) c.A);
                w.WriteObject(n, "R", (int) c.R);
                w.WriteObject(n, "G", (int) c.G);
                w.WriteObject(n, "B", (int) c.B);
            }
        }

        public static bool IsPoint(Type t, XmlDataWriter w)
        {
            return (t == typeof(Point));
        }
        public static void WritePoint(XmlDataWriter w, XmlNode n, object o)
        {
            Point p = (Point) o;
            n.RemoveAll();
            w.WriteObject(n, "X", p.X);
            w.WriteObject(n, "Y", p.Y);
        }

        public static bool IsPointF(Type t, XmlDataWriter w)
        {
            return (t == typeof(PointF));
        }
        public static void WritePointF(XmlDataWriter w, XmlNode n, object o)
        {
            PointF p = (PointF) o;
            n.RemoveAll();
            w.WriteObject(n, "X", p.X);
            w.WriteObject(n, "Y", p.Y);
        }

        public static bool IsSize(Type t, XmlDataWriter w)
        {
            return (t == typeof(Size));
        }
        public static void WriteSize(XmlDataWriter w, XmlNode n, object o)
        {
            Size s = (Size) o;
            n.RemoveAll();
            w.WriteObject(n, "Width", s.Width);
            w.WriteObject(n, "Height", s.Height);
        }

        public static bool IsSizeF(Type t, XmlDataWriter w)
        {
            return (t == typeof(SizeF));
        }
        public static void WriteSizeF(XmlDataWriter w, XmlNode n, object o)
        {
            SizeF s = (SizeF) o;
            n.RemoveAll();
            w.WriteObject(n, "Width", s.Width);
            w.WriteObject(n, "Height", s.Height);
        }

        public static bool IsEnum(Type t, XmlDataWriter w)
        {
            // Matches every enum type, because each derives from System.Enum.
            return t.IsSubclassOf(typeof(Enum));
        }
        public static void WriteEnum(XmlDataWriter w, XmlNode n, object o)
        {
            System.Enum e = (Enum) o;
            // A [Flags] enum is written as a string array holding the name of every defined value
            // whose bits are all set.
            object[] attribs = e.GetType().GetCustomAttributes(typeof(FlagsAttribute), true);
            if (attribs.Length > 0)
            {
                ArrayList set = new ArrayList();
                // The values are cast to int, so this fits only enums whose underlying type
                // converts to int. A zero value always matches, because x & 0 == 0.
                foreach (int i in Enum.GetValues(e.GetType()))
                {
                    if (((int) (object) e & i) == i)
                        set.Add(Enum.GetName(e.GetType(), i));
                }
                w.WriteObject(n, set.ToArray(typeof(string)));
            }
            else
            {
                // A non-flags enum is written by its name, or by its number if the value is not
                // defined.
                n.InnerXml = e.ToString();
            }
        }

        public static bool IsArray(Type t, XmlDataWriter w)
        {
            return t.IsSubclassOf(typeof(Array)) && w.HasType(t.GetElementType());
        }
        public static void WriteArray(XmlDataWriter w, XmlNode n, object o)
        {
            if (o.GetType().IsSubclassOf(typeof(Array)) == false)
                throw new SmartException("The passed type must derive from System.Array.");

            Array a = (Array) o;
            // The recursion starts with no indices fixed and descends one level for each dimension
            // of the array.
            XmlDataWriter.dumpArray(n, a, o.GetType().GetElementType(), w, new ArrayList(), a.Rank);
        }
        private static void dumpArray(XmlNode curNode, Array a, Type elementType, XmlDataWriter writer, ArrayList curIndices, int numRanks)
        {
            // Once every dimension has an index, the single element at that position is written
            // into the current node.
            if (curIndices.Count == numRanks)
            {
                int[] indices = new int[curIndices.Count];
                for (int i = 0; i < curIndices.Count; i++)
                    indices[i] = (int) curIndices[i];

                writer.WriteObject(curNode, a.GetValue(indices));
            }
            else
            {
                curNode.RemoveAll();
                // Each index along the current dimension gets its own child element, named "i0",
                // "i1" and so on, e.g. a 2x3 array gives i0/i0 through i1/i2.
                for (int i = 0; i < a.GetLength(curIndices.Count); i++)
                {
                    XmlNode n = curNode.OwnerDocument.CreateElement("i" + i);
                    curNode.AppendChild(n);
                    // The index list is cloned so sibling branches never share or change each
                    // other's indices.
                    ArrayList l = (ArrayList) curIndices.Clone();
                    l.Add(i);
                    XmlDataWriter.dumpArray(n, a, elementType, writer, l, numRanks);
                }
            }
        }


        /// <summary>
        /// Returns the first node in the xpath.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private static string getFirstXPathNode(string xpath)
        {
            string str = "";
            foreach (char ch in xpath)
            {
                // Stops at the first '/'. A leading '/' therefore gives an empty first step.
                if (ch == '/')
                    return str;
                str += ch;
            }
            return str;
        }
        /// <summary>
        /// Returns everything in the xpath after the first node.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private static string getXPathAfterFirstNode(string xpath)
        {
            string str = "";
            bool foundSlash = false;
            foreach (char ch in xpath)
            {
                // Everything after the first '/' is kept as is, later slashes included.
                if (foundSlash)
                    str += ch;
                else if (ch == '/')
                    foundSlash = true;
            }
            return str;
        }
    }
}
