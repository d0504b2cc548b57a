namespace TalteLin.Utilities.Ini
{
	/// <summary>
	/// Represents a line of text in an ini file.  A line can be a comment, garbage,
	/// or any other extraneous text.  If the Line object is any kind of signficant
	/// item of an ini file, a class derived from Line will be produced instead.
	/// <see>TalteLin.Utilities.Ini.Section</see>
	/// <see>TalteLin.Utilities.Ini.Key</see>
	/// </summary>
	public class Line
	{
		/// <summary>
		/// Raw text containing the line contents.
		/// </summary>
		protected string contents;

		/// <summary>
		/// Builds a new line object with the specified text.
		/// </summary>
		/// <param name="contents">The text of the line.</param>
		public Line(string contents)
		{
			// The raw text is kept as given; derived classes parse it again on every property
			// read.
			this.contents = contents;
		}

		/// <summary>
		/// Gets or sets the text contents of the line.  key=val;comment, [section],
		/// etc. etc...
		/// </summary>
		public string Contents
		{
			set
			{
				contents = value;
			}
			get
			{
				return contents;
			}
		}
	}
}
