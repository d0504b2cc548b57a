/*
 * Shows whichever frame of an AnimatedPicture is current on a shared Timer, and exposes it through
 * IPicture as if it were a still picture. The elapsed time handed to the animation is the timer's
 * time minus startTime, so Reset and the two-argument constructor both start the cycle at frame
 * zero.
 */
namespace TalteLin.Halfling.Animation
{
	using TalteLin.Halfling.Geometry;
	using TalteLin.Halfling.Graphics;
	using TalteLin.Halfling.Time;
	using System.Drawing;


	public class AnimatedSprite : IPicture
	{
		private Timer timer;
		private AnimatedPicture anim;
		private int startTime;

		public AnimatedSprite(Timer timer, AnimatedPicture anim) : this(timer, anim, timer.Time) { }
		
		public AnimatedSprite(Timer timer, AnimatedPicture anim, int startTime)
		{
			this.timer = timer;
			this.anim = anim;
			this.startTime = startTime;
		}

		public void Reset()
		{
			startTime = timer.Time;
		}
		
		public Picture GetPicture()
		{
			return anim.GetPictureFromTime(timer.Time - startTime);
		}

		/// <summary>
		/// Every property calls GetPicture again, so two reads in a row may come from different
		/// frames if the timer moves between them.
		/// </summary>
		public Halfling.Graphics.Image Image
		{
			get { return GetPicture().Image; }
		}

		public Color Color
		{
			get { return GetPicture().Color; }
		}

		public SizeF Size
		{
			get { return GetPicture().Size; }
		}

		public RectF Source
		{
			get { return GetPicture().Source; }
		}

		public AnimatedPicture AnimatedPicture
		{
			get { return anim; }
			set { anim = value; }
		}
		
		public int StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}
	}
}
