using System;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>An Angle with interpolation.</summary>
	public class TerpAngle : ICloneable {
		private Interpolator terp;

		private Angle curValue;
		private Angle lastValue;

		private int curTime;
		private int lastTime;

		/// <summary>Wraps an angle in an interpolated interface.</summary>
		public TerpAngle(Interpolator terp, Angle val) {
			this.terp = terp;

			curValue = val;
			// Without an interpolator, the time stays 0, which makes Interpolate return the raw
			// value.
			curTime = (terp != null) ? terp.UpdateTime : 0;

			lastValue = (Angle)0;
			lastTime = 0;
		}
		/// <summary>Creates an interpolation-capable Angle.</summary>
		public TerpAngle(Interpolator terp) {
			this.terp = terp;

			curValue = (Angle)0;
			curTime = 0;

			lastValue = (Angle)0;
			lastTime = 0;
		}

		/// <summary>Resets the TerpAngle to its initial state.</summary>
		public void Reset() {
			curValue = (Angle)0;			
			lastValue = (Angle)0;

			curTime = 0;
			lastTime = 0;
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpAngle.</summary>
		public TerpAngle Clone() {
			TerpAngle clone = new TerpAngle(terp);

			clone.curValue = curValue;
			clone.lastValue = lastValue;

			clone.curTime = curTime;
			clone.lastTime = lastTime;

			return clone;
		}

		/// <summary>Interpolates between the current and last value.</summary>
		/// <returns>An angle between the current and last value.</returns>
		public Angle Interpolate() {
			const double FullCircle = Math.PI * 2;

			// The value is returned without interpolation unless the last and current values
			// belong to the interpolator's last and next update slots. A time of 0 means the value
			// was never stamped.
			if(terp == null || lastTime != terp.LastUpdateTime
			   || curTime != terp.UpdateTime || curTime == 0) {
				return curValue;
			}

			if((float)curValue == (float)lastValue) {
				return curValue;
			} else if((float)curValue > (float)lastValue) {
				// This takes the shorter way around the circle. If the direct difference is no
				// larger than the wrapped distance, it moves linearly.
				if((float)curValue - (float)lastValue <= (double)lastValue
				                         + (FullCircle-(double)curValue)) {
					return (Angle)((float)lastValue + ((float)curValue-(float)lastValue)
					            * ((float)(terp.DrawTime - lastTime)
					            / (float)(curTime-lastTime)));
				} else {
					// Here the last value is lifted by a full circle, so the path goes the short
					// way, downward through zero.
					return (Angle)((double)lastValue + FullCircle + ((double)curValue-((double)lastValue
					            + FullCircle))   *   ((float)(terp.DrawTime - lastTime)
					            / (float)(curTime-lastTime)));
				}
			} else {
				if((float)lastValue - (float)curValue <= (double)curValue
				                         + (FullCircle-(double)lastValue)) {
					return (Angle)((float)lastValue + ((float)curValue-(float)lastValue)
					            * ((float)(terp.DrawTime - lastTime)
					            / (float)(curTime-lastTime)));
				} else {
					// Here the current value is lifted by a full circle, so the path goes the
					// short way, upward through 2π.
					return (Angle)((double)lastValue + ((double)curValue+FullCircle-(double)lastValue)
					            * ((float)(terp.DrawTime - lastTime)
					            / (float)(curTime-lastTime)));
				}
			}
		}

		/// <summary>The uninterpolated value.</summary>
		public Angle Value {
			get { return curValue; }
			set {
				// The previous value becomes the start point only when a new update slot has
				// begun. A second set within the same slot replaces the target and keeps the old
				// start.
				if(terp != null && curTime != terp.UpdateTime && curTime != 0) {
					lastValue = curValue;
					lastTime = terp.LastUpdateTime;
				}

				curValue = value;

				if(terp != null) {
					curTime = terp.UpdateTime;
				}
			}
		}

		/// <summary>The current value.</summary>
		public Angle CurrentValue {
			get { return curValue; }
			set { curValue = value; }
		}
		/// <summary>The time that the current value was introduced.</summary>
		public int CurrentTime {
			get { return curTime; }
			set { curTime = value; }
		}

		/// <summary>The last value.</summary>
		public Angle LastValue {
			get { return lastValue; }
			set { lastValue = value; }
		}
		/// <summary>The time the last value was introduced.</summary>
		public int LastTime {
			get { return lastTime; }
			set { lastTime = value; }
		}

		/// <summary>The Interpolator the Angle is attached to.</summary>
		public Interpolator Interpolator {
			get { return terp; }
			set { terp = value; }
		}
	}
}
