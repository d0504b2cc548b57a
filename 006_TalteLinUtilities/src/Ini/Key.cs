using System;
using System.Text.RegularExpressions;

using TalteLin;

namespace TalteLin.Utilities.Ini
{
	/// <summary>
	/// Describes a key=value line in an ini file.
	/// </summary>
	public class Key : Line
	{
		private Section sec;

		internal Key(Section sec, string s) : base(s)
		{
			this.sec = sec;
		}

		/// <summary>
		/// Rewrites this key in its plain name=value;comment form.
		/// </summary>
		public void Trim()
		{
			contents = Name + "=" + Value +
				(Comment != "" ? ";" + Comment : "");
		}

		/// <summary>
		/// Gets the section in which this key appears.
		/// </summary>
		public Section Section
		{
			get
			{
				return sec;
			}
		}
		
		/// <summary>
		/// Gets or sets the name of the key.
		/// </summary>
		public string Name
		{
			get
			{
				// Group 2 is the word characters before "=", so a name with spaces or punctuation
				// cannot be read back.
				return re.Match(contents).Groups[2].Value;
			}
			set
			{
				Match m = re.Match(contents);
				// The leading whitespace, the "=" with its spacing and the rest of the line are
				// kept; only the name changes.
				contents = m.Groups[1].Value +
					value + m.Groups[3].Value + m.Groups[4].Value;
				invokeNameChanged();
			}
		}

		/// <summary>
		/// Gets or sets the value of the key.
		/// </summary>
		public string Value
		{
			get
			{
				Match m = re.Match(contents);
				// Group 4 holds everything after "=", which is the value and any comment together.
				string rest = m.Groups[4].Value;
				// The search runs right to left, so the last ";" divides them: in "a=x;y;z" the
				// value is "x;y" and the comment is "z".
				if (commentRE.IsMatch(rest))
					return commentRE.Match(rest).Groups[1].Value;
				return rest;
			}
			set
			{
				Match m = re.Match(contents);
				string rest = m.Groups[4].Value;
				// An existing comment is kept; a new value that contains ";" moves the split, so
				// later reads see part of it as the comment.
				if (commentRE.IsMatch(rest))
					contents = m.Groups[1].Value +
						m.Groups[2].Value + m.Groups[3].Value +
						value + ";" +
						commentRE.Match(rest).Groups[2].Value;
				else contents = m.Groups[1].Value +
						m.Groups[2].Value + m.Groups[3].Value +
						value;
				invokeValueChanged();
			}
		}

		/// <summary>
		/// Gets or sets the comment of the key.
		/// </summary>
		public string Comment
		{
			get
			{
				Match m = re.Match(contents);
				string rest = m.Groups[4].Value;
				if (commentRE.IsMatch(rest))
					return commentRE.Match(rest).Groups[2].Value;
				return "";
			}
			set
			{
				Match m = re.Match(contents);
				string rest = m.Groups[4].Value;
				if (commentRE.IsMatch(rest))
					contents = m.Groups[1].Value +
						m.Groups[2].Value + m.Groups[3].Value +
						commentRE.Match(rest).Groups[1].Value + (value != "" ? ";" + value : "");
				else contents = m.Groups[1].Value +
						m.Groups[2].Value + m.Groups[3].Value +
						m.Groups[4].Value + (value != "" ? ";" + value : "");
				invokeCommentChanged();
			}
		}

		/// <summary>
		/// Checks to see if the specified string is a valid key definition.
		/// </summary>
		/// <example>
		/// Key.IsKey("fruit=apple") returns true.
		/// Key.IsKey("[fruit]") returns false.
		/// </example>
		/// <param name="s">String to test.</param>
		/// <returns>True if the specified string is a valid key definition.</returns>
		public static bool IsKey(string s)
		{
			return re.IsMatch(s);
		}

		#region Event handling code

        #region OnNameChanged event
		/// <summary>
		/// Occurs when the name of the key has changed.
		/// </summary>
		public event KeyDelegate NameChanged;

		private void invokeNameChanged()
		{
			if (NameChanged != null)
				NameChanged(this);
		}
		#endregion

		#region OnValueChanged event
		/// <summary>
		/// Occurs when the value of the key has changed.
		/// </summary>
		public event KeyDelegate ValueChanged;

		private void invokeValueChanged()
		{
			if (ValueChanged != null)
				ValueChanged(this);
		}
		#endregion

		#region OnCommentChanged event
		/// <summary>
		/// Occurs when the comment of the key has changed.
		/// </summary>
		public event KeyDelegate CommentChanged;

		private void invokeCommentChanged()
		{
			if (CommentChanged != null)
				CommentChanged(this);
		}
		#endregion
		#endregion

		/// <summary>
		/// Group 2 allows empty names, so a line that starts with "=" still counts as a key.
		/// </summary>
		private static readonly Regex re = new Regex(@"^(\s*)(\w*)(\s*=)(.*)$");
		/// <summary>
		/// RightToLeft makes the greedy match split at the last semicolon in the line.
		/// </summary>
		private static readonly Regex commentRE = new Regex(
			@"^(.*);(.*)$", RegexOptions.RightToLeft);
	}
}
