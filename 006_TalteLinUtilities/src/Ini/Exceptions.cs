using TalteLin;

namespace TalteLin.Utilities.Ini
{
	/// <summary>
	/// Base for all exceptions thrown when reading from an ini file.
	/// </summary>
	public class IniReadException : SmartException
	{
		/// <summary>
		/// Builds the exception.
		/// </summary>
		public IniReadException() 
		{
		}

		/// <summary>
		/// <seealso cref="TalteLin.SmartException.SmartException(string)">See TalteLin.SmartException.SmartException(string)</seealso>
		/// </summary>
		public IniReadException(string message) : base(message)
		{
		}
		
		/// <summary>
		/// <seealso cref="TalteLin.SmartException.SmartException(object,string)">See TalteLin.SmartException.SmartException(object,string)</seealso>
		/// </summary>
		public IniReadException(object targetObject, string message) : base(targetObject, message)
		{
		}
	}

	/// <summary>
	/// The exception that is thrown when a specified section was not found in an ini file.
	/// <seealso cref="TalteLin.Utilities.Ini.IniFile.GetSection">See IniFile.GetSection</seealso>
	/// </summary>
	public class SectionNotFoundException : SmartException
	{
		/// <summary>
		/// Kept separately from the message so callers can read the missing name without parsing
		/// text.
		/// </summary>
		private string section;
		
		/// <summary>
		/// Builds the exception.
		/// </summary>
		/// <param name="target">Target, or calling, object.</param>
		/// <param name="section">The section that was not found.</param>
		public SectionNotFoundException(object target, string section)
			: base(target, "The section \"" + section + "\" could not be found.")
		{
			this.section = section;
		}
	
		/// <summary>
		/// Gets the section that was not found.
		/// </summary>
		public string Section
		{
			get
			{
				return section;
			}
		}
	}

	/// <summary>
	/// The exception that is thrown when a specified key was not found in a section.
	/// <seealso cref="TalteLin.Utilities.Ini.Section.GetKey">See Section.GetKey</seealso>
	/// </summary>
	public class KeyNotFoundException : SmartException
	{
		private string section;
		private string key;
		
		/// <summary>
		/// Builds the exception.
		/// </summary>
		/// <param name="target">Target, or calling object.</param>
		/// <param name="section">The section from which the key was thought to have been in.</param>
		/// <param name="key">The key that was not found.</param>
		public KeyNotFoundException(object target, string section, string key)
			: base(target, "The key \"" + key + "\" was not found in section \"" + section + "\".")
		{
			// Both names are stored so a handler can tell which section was searched and which key
			// was missing.
			this.section = section;
			this.key = key;
		}

		/// <summary>
		/// Gets the section in which the key was looked up.
		/// </summary>
		public string Section
		{
			get
			{
				return section;
			}
		}

		/// <summary>
		/// Gets the key that was not found.
		/// </summary>
		public string Key
		{
			get
			{
				return key;
			}
		}
	}
}
