namespace TalteLin.Halfling.Audio
{
	/// <summary>
	/// Creates sounds.
	/// </summary>
	public interface ISoundCreator
	{
		/// <summary>
		/// Creates a sound from a file.
		/// </summary>
		Sound CreateSound(string filename);
	}
}
