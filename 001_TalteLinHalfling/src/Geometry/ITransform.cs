namespace TalteLin.Halfling.Geometry
{
	/// <summary>
	/// Anything that can give a transform <see cref="Matrix"/>.
	/// </summary>
	public interface ITransform
	{
		/// <summary>
		/// Gets the matrix of this transform.
		/// </summary>
		Matrix GetMatrix();
	}
}
