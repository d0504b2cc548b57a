namespace TalteLin.Halfling.Audio
{
	/// <summary>
	/// Creates sounds.
	/// </summary>
	public interface ISoundCreator
	{
	}
}
