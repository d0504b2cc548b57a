using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Xml;

namespace TalteLin.Utilities.Xml
{
    /// <summary>
    /// Reads generic C# objects from XML nodes; the mirror of XmlDataWriter.
    /// </summary>
    public class XmlDataReader
    {
        /// <summary>
        /// Readers are tried in insertion order and the first whose CheckTypeMatch returns true
        /// wins.
        /// </summary>
        private ArrayList readers = new ArrayList();

        /// <summary>
        /// The default XmlDataReader for general use.
        /// </summary>
        public static readonly XmlDataReader DefaultXmlReader;
        static XmlDataReader()
        {
            DefaultXmlReader = new XmlDataReader();
            DefaultXmlReader.addDefaultObjectReaders();
        }

        /// <summary>
        /// Adds an object reader to the reader.
        /// </summary>
        /// <param name="reader"></param>
        public void AddObjectReader(XmlObjectReader reader)
        {
            readers.Add(reader);
        }

        /// <summary>
        /// Returns true if we have an XmlObjectReader for the type.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool HasType(Type t)
        {
            foreach (XmlObjectReader reader in readers)
                if (reader.InvokeCheckTypeMatch(t, this))
                    return true;
            return false;
        }

        /// <summary>
        /// Reads an object of the given type from the node at a given XPath. A missing node
        /// throws an XmlReadException, so a caller may fall back to another layout.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="xpath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object ReadObject(XmlNode node, string xpath, Type type)
        {
            XmlNode n = node.SelectSingleNode(xpath);
            if (n == null)
                throw new XmlReadException(node, "Unable to read \"" + xpath + "\" from \"" + node.Name + "\" because it does not exist.");
            return ReadObject(n, type);
        }
        /// <summary>
        /// Reads an object of the given type from the given node.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object ReadObject(XmlNode node, Type type)
        {
            foreach (XmlObjectReader reader in readers)
                if (reader.InvokeCheckTypeMatch(type, this))
                    return reader.InvokeReadFromXml(this, node, type);
            throw new XmlReadException(this, "Unable to read type \"" + type.Name + "\" because it does not have an XmlObjectReader.");
        }
        /// <summary>
        /// Reads an object from every node at a given XPath.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="xpath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public object[] ReadObjects(XmlNode node, string xpath, Type type)
        {
            XmlNodeList list = node.SelectNodes(xpath);
            object[] objs = new object[list.Count];
            for (int i = 0; i < list.Count; i++)
                objs[i] = ReadObject(list[i], type);
            return objs;
        }

        /// <summary>
        /// Fills the public fields and then the settable properties of obj, each from the child
        /// of n named like the member. A member whose child is missing keeps its value. A boxed
        /// struct is filled in its box, so use the returned object.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="obj"></param>
        /// <param name="onlyReadable">True if we should ignore properties which don't have getters.</param>
        /// <param name="strict">True if we should throw when a member's node exists but cannot be read.</param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static object FillObject(XmlNode n, object obj, bool onlyReadable, bool strict, XmlDataReader reader)
        {
            Type t = obj.GetType();
            foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                XmlNode subNode = n.SelectSingleNode(fi.Name);
                if (subNode == null)
                    continue;
                try
                {
                    fi.SetValue(obj, reader.ReadObject(subNode, fi.FieldType));
                }
                catch
                {
                    if (strict)
                        throw;
                }
            }
            foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (pi.CanWrite == false || pi.GetIndexParameters().Length > 0 || (onlyReadable && pi.CanRead == false))
                    continue;
                XmlNode subNode = n.SelectSingleNode(pi.Name);
                if (subNode == null)
                    continue;
                try
                {
                    pi.SetValue(obj, reader.ReadObject(subNode, pi.PropertyType), null);
                }
                catch
                {
                    if (strict)
                        throw;
                }
            }
            return obj;
        }

        /// <summary>
        /// Adds the default object readers, which read what the default writers of
        /// XmlDataWriter write.
        /// </summary>
        private void addDefaultObjectReaders()
        {
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isXmlNode), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readXmlNode));
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isString), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readString));
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isSimple), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readSimple));
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isColor), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readColor));
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isPair), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readPair));
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isEnum), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readEnum));
            // isArray asks this reader whether it has the element type, so nested arrays work.
            add(new TypeReaderRetBoolDelegate(XmlDataReader.isArray), new ReaderNodeTypeRetObjectDelegate(XmlDataReader.readArray));
        }
        private void add(TypeReaderRetBoolDelegate check, ReaderNodeTypeRetObjectDelegate read)
        {
            XmlObjectReader r = new XmlObjectReader();
            r.CheckTypeMatch += check;
            r.ReadFromXml += read;
            this.AddObjectReader(r);
        }

        private static bool isXmlNode(Type t, XmlDataReader r)
        {
            return (t == typeof(XmlNode));
        }
        private static object readXmlNode(XmlDataReader r, XmlNode n, Type t)
        {
            return n;
        }

        private static bool isString(Type t, XmlDataReader r)
        {
            return (t == typeof(string));
        }
        /// <summary>
        /// Text in double quotes has its C escapes undone; any other text is returned trimmed.
        /// </summary>
        private static object readString(XmlDataReader r, XmlNode n, Type t)
        {
            string str = n.InnerText.Trim();
            if (str.Length < 2 || str[0] != '"' || str[str.Length - 1] != '"')
                return str;
            string ret = "";
            for (int i = 1; i < str.Length - 1; i++)
            {
                char ch = str[i];
                if (ch == '\\' && i < str.Length - 2)
                {
                    ch = str[++i];
                    int k = "abfnrtv".IndexOf(ch);
                    if (k >= 0)
                        ch = "\a\b\f\n\r\t\v"[k];
                }
                ret += ch;
            }
            return ret;
        }

        private static bool isSimple(Type t, XmlDataReader r)
        {
            return (t == typeof(int) || t == typeof(double) || t == typeof(float) || t == typeof(bool));
        }
        /// <summary>
        /// int, double, float and bool are parsed as written by ToString in the current culture;
        /// bool in any case.
        /// </summary>
        private static object readSimple(XmlDataReader r, XmlNode n, Type t)
        {
            return Convert.ChangeType(n.InnerText.Trim(), t);
        }

        private static bool isColor(Type t, XmlDataReader r)
        {
            return (t == typeof(Color));
        }
        /// <summary>
        /// A colour is read by name, or from the four integer children A, R, G and B.
        /// </summary>
        private static object readColor(XmlDataReader r, XmlNode n, Type t)
        {
            if (n.SelectSingleNode("A") == null)
                return Color.FromName(n.InnerText.Trim());
            return Color.FromArgb((int) r.ReadObject(n, "A", typeof(int)), (int) r.ReadObject(n, "R", typeof(int)),
                (int) r.ReadObject(n, "G", typeof(int)), (int) r.ReadObject(n, "B", typeof(int)));
        }

        private static bool isPair(Type t, XmlDataReader r)
        {
            return (t == typeof(Point) || t == typeof(PointF) || t == typeof(Size) || t == typeof(SizeF));
        }
        /// <summary>
        /// Point and PointF are read from X and Y; Size and SizeF from Width and Height.
        /// </summary>
        private static object readPair(XmlDataReader r, XmlNode n, Type t)
        {
            if (t == typeof(Point))
                return new Point((int) r.ReadObject(n, "X", typeof(int)), (int) r.ReadObject(n, "Y", typeof(int)));
            if (t == typeof(PointF))
                return new PointF((float) r.ReadObject(n, "X", typeof(float)), (float) r.ReadObject(n, "Y", typeof(float)));
            if (t == typeof(Size))
                return new Size((int) r.ReadObject(n, "Width", typeof(int)), (int) r.ReadObject(n, "Height", typeof(int)));
            return new SizeF((float) r.ReadObject(n, "Width", typeof(float)), (float) r.ReadObject(n, "Height", typeof(float)));
        }

        private static bool isEnum(Type t, XmlDataReader r)
        {
            return t.IsSubclassOf(typeof(Enum));
        }
        /// <summary>
        /// A [Flags] enum is read as a string array of names which are ORed; any other enum by
        /// its name or number.
        /// </summary>
        private static object readEnum(XmlDataReader r, XmlNode n, Type t)
        {
            if (t.GetCustomAttributes(typeof(FlagsAttribute), true).Length == 0)
                return Enum.Parse(t, n.InnerText.Trim());
            int value = 0;
            foreach (string name in (string[]) r.ReadObject(n, typeof(string[])))
                value |= Convert.ToInt32(Enum.Parse(t, name));
            return Enum.ToObject(t, value);
        }

        private static bool isArray(Type t, XmlDataReader r)
        {
            return t.IsSubclassOf(typeof(Array)) && r.HasType(t.GetElementType());
        }
        /// <summary>
        /// Reads the children i0, i1, ... nested one level per dimension; each dimension's length
        /// is counted along the first element's path.
        /// </summary>
        private static object readArray(XmlDataReader r, XmlNode n, Type t)
        {
            int[] lengths = new int[t.GetArrayRank()];
            XmlNode cur = n;
            for (int d = 0; d < lengths.Length && cur != null; d++)
            {
                while (cur.SelectSingleNode("i" + lengths[d]) != null)
                    lengths[d]++;
                cur = cur.SelectSingleNode("i0");
            }
            Array a = Array.CreateInstance(t.GetElementType(), lengths);
            XmlDataReader.fillArray(r, n, a, new int[lengths.Length], 0);
            return a;
        }
        private static void fillArray(XmlDataReader r, XmlNode n, Array a, int[] indices, int dim)
        {
            if (dim == indices.Length)
            {
                a.SetValue(r.ReadObject(n, a.GetType().GetElementType()), indices);
                return;
            }
            for (int i = 0; i < a.GetLength(dim); i++)
            {
                indices[dim] = i;
                XmlDataReader.fillArray(r, n.SelectSingleNode("i" + i), a, indices, dim + 1);
            }
        }
    }
}
