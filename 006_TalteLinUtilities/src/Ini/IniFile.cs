using System;
using System.IO;
using System.Collections;

using TalteLin;

namespace TalteLin.Utilities.Ini
{
	/// <summary>
	/// Represents a Microsoft Windows initialization (ini) file.
	/// </summary>
	public class IniFile
	{
		/// <summary>
		/// Empty until a file is read or saved; Save() without an argument depends on this being
		/// set.
		/// </summary>
		private string file = "";
		/// <summary>
		/// Every line in file order, including Section and Key objects; this list alone is what
		/// Print writes out.
		/// </summary>
		private ArrayList lines = new ArrayList();
		/// <summary>
		/// Sections only, in order of addition; lookups and PrintSignificant use this list, not
		/// lines.
		/// </summary>
		private ArrayList sections = new ArrayList();

		/// <summary>
		/// The section that keys read from the file are attached to; key lines before the first
		/// header become plain lines.
		/// </summary>
		private Section curSection = null;

		/// <summary>
		/// Builds the ini object, opening the specified file for reading.
		/// </summary>
		/// <param name="file">The ini file to read.</param>
		public IniFile(string file)
		{
			// A missing file is not an error: the object starts empty and Filename stays empty.
			if (File.Exists(file))
				readFile(file);
		}


		/// <summary>
		/// Builds the ini object.
		/// </summary>
		public IniFile()
		{
		}

		/// <summary>
		/// Saves the ini file to the specified file.
		/// </summary>
		/// <param name="file">The file in which to save.</param>
		public void Save(string file)
		{
			this.file = file;
			
			StreamWriter stream = new StreamWriter(file);
			Print(stream);
			// If Print throws, the writer is not closed, so a partly written file and an open
			// handle can remain.
			stream.Close();
		}
		
		/// <summary>
		/// Saves the ini file to the file from which it was originally opened.
		/// This method will fail if the ini object wasn't initialized via
		/// a file (for example, through the no-argument constructor).
		/// </summary>
		public void Save()
		{
			// Only a path recorded by a read or an earlier Save(string) can be used here.
			if (!string.IsNullOrEmpty(file))
				Save(file);
			else throw new SmartException(this, "The IniFile was not constructed using an already-existing file.");
		}

		/// <summary>
		/// Prints the entire ini file to the specified text writer.
		/// </summary>
		/// <param name="w">The text writer to print to.</param>
		public void Print(TextWriter w)
		{
			foreach (Line l in lines)
				w.WriteLine(l.Contents);
		}
		
		/// <summary>
		/// Prints the entire ini file to the specified text writer, but only
		/// prints sections and keys - not comments or extraneous text.
		/// </summary>
		/// <param name="w">The text writer to print to.</param>
		public void PrintSignificant(TextWriter w)
		{
			foreach (Section s in sections) {
				s.PrintSignificant(w);
				w.WriteLine();
			}
		}

		/// <summary>
		/// <para>Adds and opens the contents of the specified file to the ini object.
		/// Any entries in the new file override the entries already in the ini
		/// object.</para>
		///
		/// <para>For example, if you have an ini file opened with all of your settings,
		/// and you want to read user settings that override your defaults, you can
		/// use AppendFile(string).</para>
		/// 
		/// <para>This object also keeps track of the location from which it's read
		/// data, so any calls to Save() will write out all of the values, in
		/// the format of the new file.  For example:</para>
		/// 
		/// <para><code>yourDefaults.ini:
		/// [MAIN]
		/// port=18001
		/// name=Default
		/// debug=false</code></para>
		/// 
		/// <para><code>yourUserSettings.ini:
		/// [MAIN]
		/// name=User
		/// debug=true</code></para>
		/// 
		/// In your code:
		/// <para><code>IniFile ini = new IniFile("yourDefaults.ini");
		/// ini.AppendFile("yourUserSettings.ini");
		/// ini.Save("settings.ini");</code></para>
		/// 
		/// The resulting ini file settings.ini will be:
		/// <para><code>settings.ini:
		/// [MAIN]
		/// port=18001
		/// name=User
		/// debug=true</code></para>
		/// </summary>
		/// <param name="file">The file to open.</param>
		public void AppendFile(string file)
		{
			// The new file is read on its own and its values written over these, so a repeated
			// section or key overrides the one already here.
			IniFile other = new IniFile();
			other.readFile(file);
			this.file = other.file;
			foreach (Section sec in other.sections)
				foreach (Key key in sec.Keys)
					WriteValue(sec.Name, key.Name, key.Value);
		}
		
		/// <summary>
		/// Adds a new section to the end of the ini file.
		/// </summary>
		/// <param name="name">The name of the section.</param>
		/// <returns>The new section.</returns>
		public Section AddSection(string name)
		{
			return addSection("[" + name + "]");
		}

		/// <summary>
		/// Removes a section from the list of sections in the ini file.
		/// </summary>
		/// <param name="name">The name of the section.</param>
		public void RemoveSection(string name)
		{
			RemoveSection(GetSection(name));
		}

		/// <summary>
		/// Removes a section from the list of sections in the ini file.
		/// </summary>
		/// <param name="sec">The section to remove.</param>
		public void RemoveSection(Section sec)
		{
			// Every line from its header up to the next section is dropped too, so Print no
			// longer writes its keys, comments or blank lines.
			int i = lines.IndexOf(sec);
			if (i >= 0)
				do lines.RemoveAt(i);
				while (i < lines.Count && !(lines[i] is Section));
			sections.Remove(sec);
			invokeSectionRemoved(sec);
		}

		/// <summary>
		/// Gets a section in this ini file.
		/// </summary>
		/// <param name="name">The name of the section.</param>
		/// <returns>Section specified by the passed section name.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		public Section GetSection(string name)
		{
			// The comparison is exact and case-sensitive; the first section with a matching name
			// wins.
			foreach (Section s in sections)
				if (s.Name == name)
					return s;
			throw new SectionNotFoundException(this, name);
		}

		/// <summary>
		/// Gets a key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>Key specified by the section and key names.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public Key GetKey(string sectionName, string keyName)
		{
			return GetSection(sectionName).GetKey(keyName);
		}

		/// <summary>
		/// Checks to see if a section exists.
		/// </summary>
		/// <param name="name">Name of the section.</param>
		/// <returns>true if the section exists, otherwise false.</returns>
		public bool SectionExists(string name)
		{
			foreach (Section s in sections)
				if (s.Name == name)
					return true;
			return false;
		}

		/// <summary>
		/// Checks to see if a key exists.
		/// </summary>
		/// <param name="sectionName">Name of the section containing the key.</param>
		/// <param name="keyName">Name of the key to find.</param>
		/// <returns>true if both the section and key exist, otherwise false.</returns>
		public bool KeyExists(string sectionName, string keyName)
		{
			if (!SectionExists(sectionName))
				return false;
			// SectionExists is checked first so a missing section returns false instead of
			// throwing from GetSection.
			return GetSection(sectionName).KeyExists(keyName);
		}

		/// <summary>
		/// <para>Removes the comments from all sections, rewrites all keys in their plain form,
		/// and removes all irrelevant lines (ones that aren't sections or keys).</para>
		/// <para>Trim() also suppresses any events that would be normally invoked by such an action.
		/// That is, trimming a section would remove items that might otherwise fire events via OnXXXXXAdded
		/// or OnXXXXXRemoved, but using Trim(), these events will not fire.</para>
		/// <para>If your application requires that you keep track of such events, use RemoveSection(Section).</para>
		/// </summary>
		public void Trim()
		{
			// Plain lines are dropped here without any event firing, and the section and key lists
			// are left as they are.
			ArrayList newLines = new ArrayList();
			foreach (object o in lines)
			{
				if (o is Section)
				{
					Section sec = (Section)o;
					sec.Trim();
					newLines.Add(sec);
				}
				else if (o is Key)
				{
					Key key = (Key)o;
					key.Trim();
					newLines.Add(key);
				}
			}
			lines = newLines;
		}

		/// <summary>
		/// Gets the filename of the file loaded as this ini file.
		/// </summary>
		public string Filename
		{
			get
			{
				return file;
			}
		}
		
		/// <summary>
		/// Gets an array of all sections in this ini file.
		/// </summary>
		public Section[] Sections
		{
			get
			{
				// The array is a copy; changing it does not add or remove sections.
				return (Section[])sections.ToArray(typeof(Section));
			}
		}

		/// <summary>
		/// Reads the value of a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>String representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public string ReadValue(string sectionName, string keyName)
		{
			return GetKey(sectionName, keyName).Value;
		}

		/// <summary>
		/// Reads the comment of a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>String representation of the comment.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public string ReadComment(string sectionName, string keyName)
		{
			return GetKey(sectionName, keyName).Comment;
		}

		/// <summary>
		/// Reads string representation of a value in a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>String representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public string ReadString(string sectionName, string keyName)
		{
			// Outer whitespace is removed before parsing, so "port= 18001 " reads as 18001.
			return ReadValue(sectionName, keyName).Trim();
		}

		/// <summary>
		/// Reads integer representation of a value in a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>Integer representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public int ReadInt(string sectionName, string keyName)
		{
			// Int32.Parse uses the current culture and throws FormatException or OverflowException
			// for bad input.
			return Int32.Parse(ReadString(sectionName, keyName));
		}

		/// <summary>
		/// Reads float representation of a value in a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>Float representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public float ReadFloat(string sectionName, string keyName)
		{
			return Single.Parse(ReadString(sectionName, keyName));
		}

		/// <summary>
		/// Reads double representation of a value in a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>Double representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public double ReadDouble(string sectionName, string keyName)
		{
			return Double.Parse(ReadString(sectionName, keyName));
		}

		/// <summary>
		/// Reads character representation of a value in a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>Char representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public char ReadChar(string sectionName, string keyName)
		{
			// Char.Parse needs exactly one character after trimming; an empty value or a longer
			// one throws.
			return Char.Parse(ReadString(sectionName, keyName));
		}

		// 0, 1. yes, true, no, false
		/// <summary>
		/// Reads boolean representation of a value in a key in a section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <returns>Boolean representation of the value.</returns>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		/// <exception cref="IniReadException">When the key value isn't yes/true/on/1 or no/false/off/0.</exception>
		public bool ReadBool(string sectionName, string keyName)
		{
			// Lower-casing makes the words case-insensitive, so "Yes", "ON" and "TRUE" are all
			// accepted.
			string s = ReadString(sectionName, keyName).ToLower();
			if (s == "true" || s == "yes" || s == "on" || s == "1")
				return true;
			else if (s == "false" || s == "no" || s == "off" || s == "0")
				return false;
			else throw new IniReadException(this, "Unable to convert the string \"" + s + "\" to a boolean value.");
		}

		/// <summary>
		/// Writes a value to the specified key in the specified section.  Creates the key and/or
		/// section if they don't exist.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Value to write.</param>
		public void WriteValue(string sectionName, string keyName, string val)
		{
			Section sec;
			
			if (SectionExists(sectionName))
				sec = GetSection(sectionName);
			else 
			{
				// A blank line is written first so that a new section is set apart from the text
				// above it.
				addLine("");
				sec = AddSection(sectionName);
			}

			// An existing key is changed in place, keeping its comment and position; a new key
			// goes after the section's last key.
			if (sec.KeyExists(keyName))
				sec.GetKey(keyName).Value = val;
			else sec.AddKey(keyName, val);
		}

		/// <summary>
		/// Writes a comment to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="comment">Comment to write.</param>
		/// <exception cref="SectionNotFoundException">When a section can't be found.</exception>
		/// <exception cref="KeyNotFoundException">When the section is found, but not the key.</exception>
		public void WriteComment(string sectionName, string keyName, string comment)
		{
			// Unlike WriteValue, this never creates anything, so the key must already exist.
			GetKey(sectionName, keyName).Comment = comment;
		}
		
		/// <summary>
		/// Writes a value and comment to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Value to write.</param>
		/// <param name="comment">Comment to write.</param>
		public void WriteKey(string sectionName, string keyName, string val, string comment)
		{
			WriteValue(sectionName, keyName, val);
			// The value is written first because WriteComment needs the key that WriteValue
			// creates.
			WriteComment(sectionName, keyName, comment);
		}

		/// <summary>
		/// Writes a string to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">String to write.</param>
		public void WriteString(string sectionName, string keyName, string val)
		{
			// The value is trimmed before writing, matching ReadString, which trims when reading.
			WriteValue(sectionName, keyName, val.Trim());
		}

		/// <summary>
		/// Writes an integer to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Integer to write.</param>
		public void WriteInt(string sectionName, string keyName, int val)
		{
			WriteValue(sectionName, keyName, val.ToString());
		}

		/// <summary>
		/// Writes a float to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Float to write.</param>
		public void WriteFloat(string sectionName, string keyName, float val)
		{
			// float.ToString uses the current culture, so a comma decimal separator can be written
			// and then misread under another culture.
			WriteValue(sectionName, keyName, val.ToString());
		}

		/// <summary>
		/// Writes a double to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Double to write.</param>
		public void WriteDouble(string sectionName, string keyName, double val)
		{
			WriteValue(sectionName, keyName, val.ToString());
		}

		/// <summary>
		/// Writes a character to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Character to write.</param>
		public void WriteChar(string sectionName, string keyName, char val)
		{
			WriteValue(sectionName, keyName, val.ToString());
		}

		/// <summary>
		/// Writes a boolean to the specified key in the specified section.
		/// </summary>
		/// <param name="sectionName">Name of the section.</param>
		/// <param name="keyName">Name of the key.</param>
		/// <param name="val">Boolean to write.</param>
		public void WriteBool(string sectionName, string keyName, bool val) 
		{
			if (val)
				WriteValue(sectionName, keyName, "true");
			else WriteValue(sectionName, keyName, "false");
		}

		internal void addLineAfter(Line previous, Line line)
		{
			// Inserts directly after the given line; throws through getLineIndex when that line is
			// not in this file.
			lines.Insert(getLineIndex(previous) + 1, line);
		}

		internal void removeLine(Line line)
		{
			lines.Remove(line);
		}

		internal Line[] getLinesBefore(Line line)
		{
			ArrayList retVal = new ArrayList();
			// Walks backwards from the given line and stops at the nearest Section or Key,
			// collecting only plain lines.
			for (int n = getLineIndex(line); n - 1 >= 0 && !(lines[n - 1] is Section) && !(lines[n - 1] is Key); n--)
				retVal.Add(lines[n - 1]);
			// Restores file order after the backwards walk.
			retVal.Reverse();
			return (Line[])retVal.ToArray(typeof(Line));
		}
		
		internal void invokeKeyAdded(Key key)
		{
			if (KeyAdded != null)
				KeyAdded(key);
		}

		internal void invokeKeyRemoved(Key key)
		{
			if (KeyRemoved != null)
				KeyRemoved(key);
		}
		
		private void readFile(string file)
		{
			// The full path is stored so a later Save() writes to the same file even if the
			// working directory changes.
			this.file = Path.GetFullPath(file);

			// Nothing is closed if reading throws, so the stream can remain open.
			StreamReader stream = new StreamReader(file);

			string s;
			while ((s = stream.ReadLine()) != null)
				readLine(s);

			stream.Close();
		}

		private void readLine(string s)
		{
			// Section headers are tested before keys, so a header line is never treated as a key.
			if (Section.IsSection(s))
				curSection = addSection(s);
			else if (Key.IsKey(s) && curSection != null)
				addKey(curSection, s);
			else addLine(s);
		}

		/// <summary>
		/// This takes the whole header text, brackets included; AddSection adds the brackets
		/// itself.
		/// </summary>
		private Section addSection(string s)
		{
			Section sec = new Section(this, s);
			sections.Add(sec);
			// The section goes to the end of lines, after any keys of the section before it.
			lines.Add(sec);
			invokeSectionAdded(sec);
			return sec;
		}
		
		private Key addKey(Section sec, string s)
		{
			Key key = new Key(sec, s);
			sec.addKeyInternal(key);
			lines.Add(key);
			invokeKeyAdded(key);
			return key;
		}

		private Line addLine(string s)
		{
			Line l = new Line(s);
			lines.Add(l);
			return l;
		}

		private int getLineIndex(Line line)
		{
			int n = 0;
			// Lines are matched by reference, not by text, so two lines with equal text stay
			// distinct.
			foreach (Line l in lines)
				if (l == line) 
					return n;
				else n++;
			// Reached only when the line belongs to another IniFile or has been removed from this
			// one.
			throw new SmartException(this, "Specified line not found in IniFile.");
		}

		#region Event handling code

		#region SectionAdded event
		/// <summary>
		/// Occurs when a new section is added to the ini file.
		/// </summary>
		public event SectionDelegate SectionAdded;
		
		private void invokeSectionAdded(Section sec)
		{
			if (SectionAdded != null)
				SectionAdded(sec);
		}
		#endregion

		#region SectionRemoved event
		/// <summary>
		/// Occurs when a section is removed from the ini file.
		/// </summary>
		public event SectionDelegate SectionRemoved;
		
		private void invokeSectionRemoved(Section sec)
		{
			if (SectionRemoved != null)
				SectionRemoved(sec);
		}
		#endregion

		#region KeyAdded event
		/// <summary>
		/// Occurs when a new key is added to this ini file.
		/// </summary>
		public event KeyDelegate KeyAdded;
		#endregion

		#region KeyRemoved event
		/// <summary>
		/// Occurs when a key is removed from this ini file.
		/// </summary>
		public event KeyDelegate KeyRemoved;
		#endregion
		#endregion
	}

}
