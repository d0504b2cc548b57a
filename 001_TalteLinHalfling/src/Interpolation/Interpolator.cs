using System.Collections;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>Calculates factors for Terps.</summary>
	public class Interpolator {
		/// <summary>
		/// The draw step is averaged over at most this many recent frame gaps.
		/// </summary>
		private const int MAX_ATIMES = 5;
		private Timer timer;
		private int frameInterval;
		private int drawTime;
		private int updateTime;
		private int lastUpdateTime;

		/// <summary>
		/// This holds the recent gaps in milliseconds between Sync calls. totalATimes is always
		/// their sum.
		/// </summary>
		private Queue aTimes = new Queue();
		private int lastATime;
		private int totalATimes;

		private bool needReset = false;

		/// <summary>
		/// Interpolates along the interval based the timer and updates it once
		/// it has passed an interval.
		/// </summary>
		/// <param name="frameInterval">The minimum interval to call update.</param>
		public Interpolator(Timer timer, int frameInterval) {
			int time = timer.Time;

			this.timer = timer;

			this.frameInterval = frameInterval;

			this.drawTime = time;

			this.updateTime = time;
			this.lastUpdateTime = 0;
			this.lastATime = time;
			this.totalATimes = 0;
		}

		/// <summary>Updates the interpolators series.</summary>
		/// <returns>True if Update should be called.</returns>
		public bool Sync() {
			if(needReset) {
				Reset();
				needReset = false;
			}

			int time = timer.Time;

			// If no time has passed, nothing is recorded, which keeps zero-length gaps out of the
			// average.
			if(time <= lastATime) {
				return false;
			}

			// This projects the draw time one average gap ahead and includes the current gap. When
			// the queue is full, the oldest gap is left out, because it would be dropped on
			// enqueue.
			int totalWithCurTime = totalATimes + (time - lastATime);
			if(aTimes.Count > MAX_ATIMES-1) {
				totalWithCurTime -= (int)aTimes.Peek();
				totalWithCurTime /= aTimes.Count;   //Note "aTimes.Count" not "aTimes.Count + 1"
				                                    //since Peek will be dequeued.
			} else {
				totalWithCurTime /= aTimes.Count + 1;
			}
			totalWithCurTime += drawTime;

			// When the projected draw time passes the next update, the update slot moves forward
			// by one interval. drawTime is not advanced, so the following Sync measures against
			// the new slot.
			if(totalWithCurTime > updateTime) {
				lastUpdateTime = updateTime;
				updateTime += frameInterval;
				return true;
			} else {
				aTimes.Enqueue(time - lastATime);

				totalATimes += time - lastATime;
				lastATime = time;

				if(aTimes.Count > MAX_ATIMES) {
					totalATimes -= (int)aTimes.Dequeue();
				}

				// drawTime moves by the average gap. For example, gaps of 10, 20 and 30 move it by
				// 20.
				drawTime += totalATimes / aTimes.Count;

				if(drawTime > updateTime) {
					throw new HalflingException(this, "Draw time is greater " +
					                                  "than update time.");
				}

				return false;
			}
		}

		/// <summary>Gets the delta time for the previous update.</summary>
		/// <returns>The number of milliseconds since the last update.</returns>
		public float GetDeltaTime() {
			return GetDeltaTime(frameInterval);
		}

		/// <summary>Gets the delta time for the previous update.</summary>
		/// <returns>The number of milliseconds since the last update calculated
		/// using the given frame interval.</returns>
		public float GetDeltaTime(int frameInterval) {
			// This divides by the number of gaps recorded so far, at most MAX_ATIMES; with none
			// recorded yet the delta is 0.
			return ((float)totalATimes / (aTimes.Count > 0 ? aTimes.Count : 1)) / frameInterval;
		}

		/// <summary>Resets the Interpolator.</summary>
		public void Reset() {
			// The timer is polled before it is read, so the reset starts from fresh time.
			timer.Poll();
			int time = timer.Time;

			this.drawTime = time;

			this.updateTime = time;
			this.lastUpdateTime = 0;
			this.lastATime = time;
			this.totalATimes = 0;
			this.aTimes.Clear();

			// The flag makes the next Sync reset again before it measures.
			needReset = true;
		}

		/// <summary>The interval updates occur at.</summary>
		public int FrameInterval {
			get { return frameInterval; }
			set { frameInterval = value; }
		}

		/// <summary>The current time, in milliseconds.</summary>
		public int DrawTime {
			get { return drawTime; }
		}

		/// <summary>The time of the next update.</summary>
		public int UpdateTime {
			get { return updateTime; }
		}

		/// <summary>The time the last update occured at.</summary>
		public int LastUpdateTime {
			get { return lastUpdateTime; }
		}
	}
}
