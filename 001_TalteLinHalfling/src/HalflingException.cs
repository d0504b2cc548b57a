namespace TalteLin.Halfling
{
	/// <summary>
	/// This exception is thrown when a Halfling encounters a significant
	/// error.
	/// </summary>
	public class HalflingException : SmartException
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public HalflingException() : base()
		{
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		/// <param name="message">Initial message to display.</param>
		public HalflingException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		/// <param name="targetObject">The object that has thrown the exception.</param>
		public HalflingException(object targetObject) :
			base(targetObject)
		{
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		/// <param name="targetObject">The object that has thrown the exception.</param>
		/// <param name="message">What this exception was thrown for.</param>
		public HalflingException(object targetObject, string message) :
			base(targetObject, message)
		{
		}
	}
}
