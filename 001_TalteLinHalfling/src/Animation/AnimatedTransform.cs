/*
 * Gives an ITransform whose matrix is an AnimatrixList evaluated at the time elapsed on a shared
 * Timer since startTime, so the matrix changes as the timer runs; Reset, like the two-argument
 * constructor, takes the timer's current time as the new start.
 */
namespace TalteLin.Halfling.Animation
{
	using TalteLin.Halfling.Time;
	using TalteLin.Halfling.Geometry;

	public class AnimatedTransform : ITransform
	{
		private Timer timer;
		private AnimatrixList anim;
		private int startTime;

		public AnimatedTransform(Timer timer, AnimatrixList anim) : this(timer, anim, timer.Time) { }

		public AnimatedTransform(Timer timer, AnimatrixList anim, int startTime)
		{
			this.timer = timer;
			this.anim = anim;
			this.startTime = startTime;
		}

		public void Reset()
		{
			startTime = timer.Time;
		}

		public Matrix GetMatrix()
		{
			return anim.ComputeMatrix(timer.Time - startTime);
		}

		public AnimatrixList AnimatrixList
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
