namespace TalteLin.Halfling.Audio
{
	/// <summary>
	/// The delegate of the sound events.
	/// </summary>
	public delegate void SoundDelegate(Sound sound);
}
