/*
 * Holds the images, sounds, colours and effect timings used for drawing and audio. The constructor
 * fills them from the Media section of Media.xml by field name.
 */
using System.Drawing;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Time;
using TalteLin.Utilities.Xml;

namespace TalteLin.Tetrik
{
	internal class Media
	{
		public readonly TalteLin.Halfling.Graphics.Image BlockImage;
		public readonly SizeF ParticleSize;
		public readonly TalteLin.Halfling.Graphics.Image ParticleImage;
		public readonly Color VaporizeColor;
		public readonly int BlockFlashDuration;
		public readonly Color InfestFlashColor;
		public readonly float EvaporateDelayFactor;
		public readonly int EvaporateInDuration;
		public readonly int EvaporateOutDuration;

		public readonly Sound CollisionSound;
		public readonly Sound PatchSpawnSound;
		public readonly Sound PatchNoSpawnSound;
		public readonly Sound VaporizeSound;
		public readonly Sound RotateSound;
		public readonly Sound NoRotateSound;
		public readonly Sound MusicTrack;
		public readonly float InitialMusicSpeed;
		public readonly float FinalMusicSpeed;

		public Media(Game game)
		{
			XmlFile mediaFile = new XmlFile("Media.xml");
			// FillObject writes the readonly fields here, so a field missing from the file keeps
			// whatever value FillObject leaves in it.
			mediaFile.FillObject("Media", this, true, true);
		}
	}
}
