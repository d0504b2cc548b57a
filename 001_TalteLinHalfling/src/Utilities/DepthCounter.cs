using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Utilities
{
	/// <summary>
	/// <para>The depth counter keeps track of 
	/// the next depth to use for depth values.</para>
	/// <para>Set the initial depth, and next depth value mode for the counter (which
	/// determines whether we are increasing or decreasing depth order). Depth counter
	/// will output increasing of decreasing depths with each call to Next().
	/// You should use a new depth counter for objects on both
	/// sides of the 0.5 depth.</para>
	/// <para>Each call to <c>Next</c> will advance the depth by a fixed increment.</para>
	/// </summary>
	/// <any_platform />
	public class DepthCounter
	{
		/// <summary>
		/// At this step about 50,000 calls span the whole 0 to 1 range, or about 25,000 from 0.5 to
		/// either end.
		/// </summary>
		private const float increment = 0.00002f;
		private float cur;
		private float init;
		private DepthMode mode;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="initDepth">The first depth counter will generate.</param>
		/// <param name="mode">The mode with which subsequent calls to Next will either
		/// increment or decrement the depth value.</param>
		public DepthCounter(float initDepth, DepthMode mode)
		{
			this.cur = initDepth;
			this.init = initDepth;
			this.mode = mode;
		}
		/// <summary>
		/// <para>The next depth.</para>
		/// <para>This method advances the depth counter to the next value.</para>
		/// </summary>
		/// <returns>The current depth value, before advancing.</returns>
		public float Next()
		{
			float depth = this.cur;
			if ( this.mode == DepthMode.Increasing )
				this.cur += DepthCounter.increment;
			else
				this.cur -= DepthCounter.increment;
			// The bound is checked after advancing. The call that would step out of [0, 1] throws,
			// even though the value it would return is in range.
			if ( this.cur < 0 || this.cur > 1.0f )
				throw new HalflingException(this,"Depth is out of bounds.");
			return depth;
		}
		/// <summary>
		/// Resets the depth counter so further depth generation starts over.
		/// </summary>
		public void Reset()
		{
			// Only cur is reset. The mode stays as it was.
			this.cur = this.init;
		}
		/// <summary>The current depth.</summary>
		public float Current { get { return this.cur; } set { this.cur = value;} }
		/// <summary>The initial depth. Determines what depth to be restarting on when Reset is called.</summary>
		public float Initial { get { return this.init; } set { this.init = value;} }
	}
}
