using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Time;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Animation
{
	/// <summary>
	/// Blends smoothly from one transform to the next over a given time.
	/// </summary>
	public class TransformInterpolator : ITransform
	{
		#region Fields

		Timer timer;
		ITransform curTransform;
		int curTime;
		ITransform oldTransform;
		int oldTime;

		#endregion

		#region Constructors
		
		public TransformInterpolator(Timer timer, AnimatrixList initTransform)
			: this(timer, new AnimatedTransform(timer, initTransform))
		{
		}

		public TransformInterpolator(Timer timer, ITransform initTransform)
		{
			this.timer = timer;
			this.curTransform = initTransform;
			this.curTime = timer.Time;
			this.oldTransform = null;
			this.oldTime = 0;
		}

		/// <summary>
		/// Used only for the mid-blend snapshot, whose fields are filled in by SetTransform.
		/// </summary>
		TransformInterpolator()
		{
		}

		#endregion
		#region Methods

		public void SetTransform(AnimatrixList al, int changeTime)
		{
			SetTransform(new AnimatedTransform(timer, al), changeTime);
		}

		public void SetTransform(ITransform t, int changeTime)
		{
			// Blending has finished, so the current transform becomes the start of the new blend,
			// beginning now.
			if (timer.Time >= curTime)
			{
				oldTransform = curTransform;
				oldTime = timer.Time;
				curTransform = t;
				// A changeTime of zero makes the new transform take effect at once, since
				// GetMatrix then sees timer.Time >= curTime.
				curTime = timer.Time + changeTime;
			}
			else
			{
				// A blend is still running, so a snapshot of this interpolator's state is taken
				// and used as the start. The new blend then starts from the mid-blend matrix
				// instead of jumping.
				TransformInterpolator copy = new TransformInterpolator();

				copy.timer = timer;
				copy.curTransform = curTransform;
				copy.curTime = curTime;
				copy.oldTransform = oldTransform;
				copy.oldTime = oldTime;

				// The snapshot keeps the old curTime, so it finishes blending on its own while it
				// is being blended out.
				oldTransform = copy;
				oldTime = timer.Time;
				curTransform = t;
				curTime = timer.Time + changeTime;
			}
		}

		#endregion
		#region ITransform members

		public Matrix GetMatrix()
		{
			if (timer.Time >= curTime)
			{
				// Old transform is finished (must be...)
				return curTransform.GetMatrix();
			}
			else
			{
				Matrix oldMat = oldTransform.GetMatrix();
				Matrix newMat = curTransform.GetMatrix();

				// p runs from 0 at oldTime to 1 at curTime. For example, oldTime 100, curTime 300
				// and Time 200 give p = 0.5. The denominator is never zero here, because this
				// branch needs Time < curTime and oldTime <= Time.
				float p = ((float)(timer.Time - oldTime))
					/ ((float)(curTime - oldTime));

				// The result is an element-wise linear blend of the two matrices, not a decomposed
				// rotation blend.
				return oldMat * (1-p) + newMat * p;
			}
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets the current transform. This transform has been set
		/// by the user via calls to SetTransform. That is, it is <b>not</b>
		/// a transformation formed by iterpoloation of two transforms.
		/// </summary>
		public ITransform Transform
		{
			get { return curTransform; }
		}

		#endregion
	}
}
