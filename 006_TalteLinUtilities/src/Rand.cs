/*
 * Wraps System.Random so integer ranges include both ends and floating ranges are scaled. Default
 * is one shared instance.
 */
using System;

namespace TalteLin.Utilities
{
	public sealed class Rand
	{
		public static readonly Rand Default = new Rand();

		private Random rand;

		public Rand()
		{
			rand = new Random();
		}

		public Rand(int seed)
		{
			rand = new Random(seed);
		}

		public int Roll(int low, int high)
		{
			// Random.Next excludes its upper bound, so the +1 makes high inclusive: Roll(1, 6)
			// yields 1 to 6.
			return rand.Next(low, high + 1);
		}

		public double Roll(double low, double high)
		{
			return (rand.NextDouble() * (high - low)) + low;
		}

		public float Roll(float low, float high)
		{
			return (float) Roll((double) low, (double) high);
		}

		public bool Flip()
		{
			return Roll(0, 1) == 0;
		}
	}
}
