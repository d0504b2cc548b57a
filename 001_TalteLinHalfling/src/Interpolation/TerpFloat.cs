using System;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>A float with interpolation.</summary>
	public class TerpFloat : ICloneable {
		private Interpolator terp;

		private float curValue;
		private float lastValue;

		private int curTime;
		private int lastTime;

		/// <summary>Wraps a float in an interpolated interface.</summary>
		public TerpFloat(Interpolator terp, float val) {
			this.terp = terp;

			curValue = val;
			if(terp != null) {
				// Without an interpolator, the time stays 0, which makes Interpolate return the
				// raw value.
				curTime = terp.UpdateTime;
			} else {
				curTime = 0;
			}

			lastValue = 0;
			lastTime = 0;
		}
		/// <summary>Creates an interpolation-capable float.</summary>
		public TerpFloat(Interpolator terp) {
			this.terp = terp;

			curValue = 0;
			curTime = 0;

			lastValue = 0;
			lastTime = 0;
		}

		/// <summary>Resets the TerpFloat to its initial state.</summary>
		public void Reset() {
			curValue = 0;
			lastValue = 0;

			curTime = 0;
			lastTime = 0;
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpFloat.</summary>
		public TerpFloat Clone() {
			TerpFloat clone = new TerpFloat(terp);

			clone.curValue = curValue;
			clone.LastValue = lastValue;

			clone.curTime = curTime;
			clone.LastTime = lastTime;

			return clone;
		}

		/// <summary>
		/// Does a linear interpolate between the current and last value.
		/// </summary>
		/// <returns>The float wrapped.</returns>
		public float Interpolate() {
			// This falls back to the raw value when the stored pair doesn't span the current
			// update window, for example when a value was not set in the last update.
			if(terp == null || lastTime != terp.LastUpdateTime
			   || curTime != terp.UpdateTime || curTime == 0) {
				return curValue;
			}

			// The factor is the fraction of the interval between the stamped times that the draw
			// time has covered. For example, with last at 0, current at 40 and draw at 10, the
			// result is 25% of the way.
			return (lastValue + (curValue - lastValue) *
			        ((float)(terp.DrawTime - lastTime)
			        / (float)(curTime-lastTime)));
		}

		#region Properties
		/// <summary>The uninterpolated value.</summary>
		public float Value {
			get { return curValue; }
			set {
				// The start point is only moved when the update slot has changed. Repeated sets
				// within one update keep the same interpolation start.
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
		public float CurrentValue {
			get { return curValue; }
			set { curValue = value; }
		}
		/// <summary>The time that the current value was introduced.</summary>
		public int CurrentTime {
			get { return curTime; }
			set { curTime = value; }
		}

		/// <summary>The last value.</summary>
		public float LastValue {
			get { return lastValue; }
			set { lastValue = value; }
		}
		/// <summary>The time the last value was introduced.</summary>
		public int LastTime {
			get { return lastTime; }
			set { lastTime = value; }
		}

		/// <summary>The Interpolator the float is attached to.</summary>
		public Interpolator Interpolator {
			get { return terp; }
			set { terp = value; }
		}
		#endregion
	}
}
