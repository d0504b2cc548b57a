using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace TalteLin.Utilities.Ini
{
	/// <summary>
	/// A section of an ini file.
	/// </summary>
	public class Section : Line
	{
		private ArrayList keys = new ArrayList();
		private IniFile ini;

		internal Section(IniFile ini, string s) : base(s)
		{
			this.ini = ini;
		}

		/// <summary>
		/// Adds a key to this section.  The key string itself is written as "name=val".
		/// <seealso cref="AddKey(string, string, string)">See AddKey(string, string, string)</seealso>
		/// <example>AddKey("shape", "circle") would add the string "shape=circle" to the ini file.</example>
		/// </summary>
		/// <param name="name">The name of the key.</param>
		/// <param name="val">The key's value.</param>
		/// <returns>The added key.</returns>
		public Key AddKey(string name, string val)
		{
			return AddKey(name, val, "");
		}

		/// <summary>
		/// Adds a key to this section.  The key string itself is written as "name=val;comment"
		/// where comment can be blank or be an existing comment ("blah").
		/// </summary>
		/// <example>AddKey("shape", "circle", "or is it a sphere?") would add the string
		/// "shape=circle;or is it a sphere?" to the ini file.
		/// <code>
		/// AddKey("shape", "circle", "or is it a sphere?")
		/// AddKey("shape", "circle", "")
		/// AddKey("shape", "circle")
		/// </code>
		/// </example>
		/// <param name="name">The name of the key.</param>
		/// <param name="val">The key's value.</param>
		/// <param name="comment">The comment.</param>
		/// <returns>The added key.</returns>
		public Key AddKey(string name, string val, string comment)
		{
			Key key;
			// The comment and ";" are added only when the comment is non-empty.
			key = new Key(this, name + "=" + val + (comment != "" ? ";" + comment : ""));
			// New keys go after the section's last key, or straight after the header when the
			// section has none, so they stay in their section.
			if (keys.Count > 0)
				ini.addLineAfter((Key)keys[keys.Count - 1], key);
			else ini.addLineAfter(this, key);
			addKeyInternal(key);
			invokeKeyAdded(key);
			return key;
		}

		/// <summary>
		/// Gets a key by its name.
		/// </summary>
		/// <param name="name">Name of the key.</param>
		/// <returns>Key specified by the key name.</returns>
		/// <exception cref="KeyNotFoundException">When the key can't be found.</exception>
		public Key GetKey(string name)
		{
			foreach (Key k in keys)
				if (k.Name == name)
					return k;
			// The message and Section property use this section's name; the unknown key name is
			// passed on.
			throw new KeyNotFoundException(this, Name, name);
		}

		/// <summary>
		/// <para>Removes a key from the section's list of keys.</para>
		/// <para>RemoveKey() triggers the KeyRemoved event handler.</para>
		/// <seealso cref="TalteLin.Utilities.Ini.IniFile.Trim">See IniFile.Trim()</seealso>
		/// <seealso cref="Section.Trim">See Section.Trim()</seealso>
		/// </summary>
		/// <param name="name">Name of the key to remove.</param>
		/// <exception cref="KeyNotFoundException">When the key can't be found.</exception>
		public void RemoveKey(string name)
		{
			RemoveKey(GetKey(name));
		}

		/// <summary>
		/// Removes a key from the section's list of keys.
		/// 
		/// <para>RemoveKey() triggers the KeyRemoved event handler.</para>
		/// <seealso cref="TalteLin.Utilities.Ini.IniFile.Trim">See IniFile.Trim()</seealso>
		/// <seealso cref="Section.Trim">See Section.Trim()</seealso>
		/// </summary>
		/// <param name="key">The key to remove.</param>
		public void RemoveKey(Key key)
		{
			keys.Remove(key);
			ini.removeLine(key);
			invokeKeyRemoved(key);
		}

		/// <summary>
		/// Checks to see if a key exists.
		/// </summary>
		/// <param name="name">Name of the key.</param>
		/// <returns>true if the key exists, otherwise false.</returns>
		public bool KeyExists(string name)
		{
			foreach (Key k in keys)
				if (k.Name == name)
					return true;
			return false;
		}

		/// <summary>
		/// Prints the section and its keys - not comments or irrelevant lines.
		/// </summary>
		/// <param name="w">The text writer to print to.</param>
		public void PrintSignificant(TextWriter w)
		{
			w.WriteLine(contents);
			foreach (Key k in keys)
				w.WriteLine(k.Contents);
		}

		/// <summary>
		/// Removes the comment and extra whitespace from this section's header line.
		/// </summary>
		public void Trim()
		{
			// Any comment and extra spacing on the header line are dropped; the keys are not
			// changed.
			contents = "[" + Name + "]";
		}

		/// <summary>
		/// Gets the IniFile containing this section.
		/// </summary>
		public IniFile IniFile
		{
			get
			{
				return ini;
			}
		}
		
		/// <summary>
		/// Gets or sets the section's name.
		/// </summary>
		public string Name
		{
			get
			{
				return re.Match(contents).Groups[2].Value;
			}
			set
			{
				Match m = re.Match(contents);
				// The bracket groups and any ";comment" are kept; only the name between the
				// brackets changes.
				contents = m.Groups[1].Value +
					value + m.Groups[3].Value + m.Groups[4].Value;
				invokeNameChanged();
			}
		}
		
		/// <summary>
		/// Gets or sets the comment of this section.
		/// </summary>
		public string Comment
		{
			get
			{
				Match m = re.Match(contents);
				// Group 5 is empty when the header has no ";", so a missing comment reads as "".
				return m.Groups[5].Value;
			}
			set
			{
				Match m = re.Match(contents);
				// An empty value drops the ";" as well, leaving only the bracketed header.
				if (value == "")
					contents = m.Groups[1].Value +
						m.Groups[2].Value + m.Groups[3].Value;
				else contents = m.Groups[1].Value +
						m.Groups[2].Value + m.Groups[3].Value +
						";" + value;
				invokeCommentChanged();
			}
		}

		/// <summary>
		/// Gets the string of text that immediately precedes this section.
		/// This consists of all irrelevant text lines, comments, garbage,
		/// etc.
		/// </summary>
		public string PrecedingText
		{
			get
			{
				StringBuilder b = new StringBuilder();
				foreach (Line l in ini.getLinesBefore(this))
					b.Append(l.Contents + "\n");
				return b.ToString();
			}
		}

		/// <summary>
		/// Gets an array of all keys in this section.
		/// </summary>
		public Key[] Keys
		{
			get
			{
				return (Key[])keys.ToArray(typeof(Key));
			}
		}
		
		/// <summary>
		/// Checks to see if the specified string is a valid section definition.
		/// </summary>
		/// <example>
		/// <code>
		/// Section.IsSection("[section]") returns true.
		/// Section.IsSection("fruit=apple") returns false.
		/// </code>
		/// </example>
		/// <param name="s">String to test.</param>
		/// <returns>True if the specified string is a valid section definition.</returns>
		public static bool IsSection(string s)
		{
			return re.IsMatch(s);
		}

		internal void addKeyInternal(Key key)
		{
			keys.Add(key);
		}

		private void invokeKeyAdded(Key key)
		{
			if (KeyAdded != null)
				KeyAdded(key);
			// Section listeners are called before IniFile listeners, so both levels see every key
			// added through AddKey.
			ini.invokeKeyAdded(key);
		}
		
		public void invokeKeyRemoved(Key key)
		{
			if (KeyRemoved != null)
				KeyRemoved(key);
			ini.invokeKeyRemoved(key);
		}

		/// <summary>
		/// The name must be word characters, so a header such as "[my section]" is not recognised
		/// and is read as a plain line.
		/// </summary>
		private static readonly Regex re = new Regex(@"^(\s*\[\s*)(\w*)(\s*]\s*)(;(.*)){0,1}$");

		#region Event handling code

		#region KeyAdded event
		/// <summary>
		/// Occurs when a new key is added to this section.
		/// </summary>
		public event KeyDelegate KeyAdded;
		#endregion

		#region KeyRemoved event
		/// <summary>
		/// Occurs when a key is removed from this section.
		/// </summary>
		public event KeyDelegate KeyRemoved;
		#endregion

		#region OnNameChanged event
		/// <summary>
		/// Occurs when the name of the section has changed.
		/// </summary>
		public event SectionDelegate NameChanged;

		public void invokeNameChanged()
		{
			if (NameChanged != null)
				NameChanged(this);
		}
		#endregion
		
		#region OnCommentChanged event
		/// <summary>
		/// Occurs when the comment of the section has changed.
		/// </summary>
		public event SectionDelegate CommentChanged;

		public void invokeCommentChanged()
		{
			if (CommentChanged != null)
				CommentChanged(this);
		}
		#endregion
		#endregion
	}
}
