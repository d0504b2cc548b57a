namespace TalteLin
{
	/// <summary>
	/// Returns a string of detailed information about an object.
	/// </summary>
	public interface IDetailable
	{
		/// <summary>
		/// Text is meant to describe the object inside an error report.
		/// </summary>
		string GetErrorDetails();
	}
}
