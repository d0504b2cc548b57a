using System;
using System.Reflection;

namespace TalteLin
{
	/// <summary>
	/// Provides centralized exception handling for the entire Asylum
	/// </summary>
	public class SmartException : System.Exception
	{
		// ATTRIBUTES
		protected object targetObject = null;


		// CONSTRUCTORS
		public SmartException() {}	
		public SmartException(string message) : base(message) {}
		
		/// <summary>
		/// Builds the exception, including the target object of the exception.  The target object is the object (Sim, City, etc)
		/// that was responsible for generating the exception.  Use the TargetObject property to retrieve it later.
		/// <seealso cref="TargetObject">TargetObject property</seealso>
		/// </summary>
		/// <param name="targetObject">The target object</param>
		public SmartException(object targetObject)
		{
			this.targetObject = targetObject;
		}

		/// <summary>
		/// Builds the exception, including the target object of the exception.  The target object is the object (Sim, City, etc)
		/// that was responsible for generating the exception.  Use the TargetObject property to retrieve it later.
		/// <seealso cref="TargetObject">TargetObject property</seealso>
		/// </summary>
		/// <param name="targetObject">The target object</param>
		/// <param name="message">Human-readable error description</param>
		public SmartException(object targetObject, string message) : base(message)
		{
			this.targetObject = targetObject;
		}

		/// <summary>
		/// Returns a detailed string representation of the exception.
		/// </summary>
		/// <returns>A detailed string representation of the exception</returns>
		public override string ToString()
		{
			string s = "";

			s += "MESSAGE:\n";
			s += "-----\n";
			// Message is never null here: Exception.Message falls back to a default text when no
			// message was given.
			s += this.Message;
			s += "\n\n";

			s += "STACK TRACE:\n";
			s += "-----\n";
			// StackTrace is null until the exception has been thrown, so a report built before
			// throwing has an empty trace section.
			s += this.StackTrace;

			// The details block appears only when a target object was supplied; the message-only
			// constructors leave it out.
			if (targetObject != null)
			{
				s += "\n\n";
				s += "DETAILS:\n";
				s += "-----\n";
				s += getDetails();
			}

			return s;
		}

		/// <summary>
		/// Allows you to retrieve the target object.  The target object is the object (Sim, City, etc)
		/// that was responsible for generating the exception.  
		/// </summary>
		public object TargetObject 
		{
			get 
			{
				return targetObject;
			}
		}
 
		/// <summary>
		/// Gets the error details of the target object.  This returns a detailed string of every field of this
		/// object, its value, every property, and its value.  NOTE - If the target object implements the IDetailable
		/// interface, this method will call the target object's GetErrorDetails() method.
		/// </summary>
		public string TargetObjectDetails 
		{
			get 
			{
				return getDetails();
			}
		}


		// HELPER METHODS
		/// <summary>
		/// Retrieves a string containing all details of the target object using reflection.  Called by ToString()
		/// to print detailed error messages for all types of exceptions.
		/// </summary>
		private string getDetails()
		{
			// Returns an empty string rather than throwing when there is no target, so
			// TargetObjectDetails can be read on any instance.
			string s = "";
			if (targetObject == null)
			{
				return "";
			}
			else if (targetObject is IDetailable)
			{
				// An IDetailable target supplies its own report, and the reflection dump below is
				// skipped entirely.
				return ((IDetailable)targetObject).GetErrorDetails();
			}

			s += "TargetObject = " + targetObject.ToString() + "\n";

			Type t = targetObject.GetType();

			// Add all fields
			s += "\t"; s += "Fields:\n";
			// Includes private fields, but only those declared on the runtime type; inherited
			// private fields of base classes are not listed.
			FieldInfo[] fields = t.GetFields(BindingFlags.Instance |
				BindingFlags.NonPublic | BindingFlags.Public);
			foreach (FieldInfo field in fields)
			{
				s += "\t\t"; s += field.Name; s += " = ";
				try 
				{
					if (field.GetValue(targetObject) != null)
					{
						// Newlines are stripped so that every value stays on its own single
						// indented line of the report.
						s += field.GetValue(targetObject).ToString().Replace("\n", "");
						s += "\n";
					}
					else 
					{
						s += "null";
						s += "\n";
					}
				}
				catch 
				{
					// A getter or ToString that throws must not abort the report, so the failure
					// is written in place of the value.
					s += "An exception was thrown while retrieving the value.";
					s += "\n";
				}
			}
	
			s += "\t"; s += "Properties:\n";
			PropertyInfo[] properties = t.GetProperties(BindingFlags.Instance |
				BindingFlags.NonPublic | BindingFlags.Public);
			foreach (PropertyInfo property in properties) 
			{
				// Write-only properties have no getter, so they are left out of the list rather
				// than reported as failures.
				if (property.CanRead) 
				{
					s += "\t\t"; s += property.Name; s += " = ";
					try 
					{
						// Indexed properties throw here because no index is passed, and the catch
						// below records that as a failure.
						if (property.GetValue(targetObject, null) != null)
						{
							s += property.GetValue(targetObject, null).ToString().Replace("\n", "");
							s += "\n";
						}
						else 
						{
							s += "null";
							s += "\n";
						}
					}
					catch 
					{
						s += "An exception was thrown while retrieving the value.";
						s += "\n";
					}
				}
			}
			
			return s;
		}
	}
}
