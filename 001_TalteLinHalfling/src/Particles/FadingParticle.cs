using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Particles {
	/// <summary>A particle that fades.</summary>
	public abstract class FadingParticle  : Particle {
		/// <summary>The time the particle was created.</summary>
		public int StartTime;
		/// <summary>How long to fade in.</summary>
		public int FadeInDuration;
		/// <summary>How long to stay.</summary>
		public int InDuration;
		/// <summary>How long to fade out.</summary>
		public int FadeOutDuration;

		/// <summary>The color the particle starts out.</summary>
		public Color Color1;
		/// <summary>The color the particle stays during the InDuration.</summary>
		public Color Color2;
		/// <summary>The color the particle ends on.</summary>
		public Color Color3;

		/// <summary>The object used to see the current time.</summary>
		protected ITickProvider tp;

		/// <summary>Initializes the particle.</summary>
		/// <param name="tickProvider">
		/// The object used to watch for the current time.
		/// </param>
		public FadingParticle(ITickProvider tickProvider) {
			this.tp = tickProvider;
			// The lifetime is measured from construction.
			this.StartTime = tp.TickCount;
		}

		/// <summary>Returns if the particle should be removed.</summary>
		public override bool IsDead() {
			// The particle is dead only once the time is strictly past the end of all three
			// phases.
			return tp.TickCount > (StartTime+FadeInDuration+InDuration
			                       +FadeOutDuration);
		}

		/// <summary>Get the color for the current tick.</summary>
		/// <returns>The color for the current tick.</returns>
		protected Color getColor() {
			int curTime = tp.TickCount - StartTime;

			// The phases run in order: fade in, hold, fade out, then Color3. For example, with
			// durations 100, 200 and 100, tick 250 is 50% of the way through the fade-out.
			if(curTime <= 0) {
				return Color1;
			} else if(curTime < FadeInDuration) {
				// This division is reached only when curTime is below FadeInDuration, so a
				// duration of 0 skips it.
				return calcColor(Color1, Color2,
				   (float)(curTime) / FadeInDuration);
			} else if(curTime < (FadeInDuration + InDuration)) {
				return Color2;
			} else if(curTime < (FadeInDuration + InDuration + FadeOutDuration)) {
				return calcColor(Color2, Color3,
				   (float)(curTime - FadeInDuration - InDuration) / FadeOutDuration);
			} else {
				return Color3;
			}
		}

		/// <summary>Get the color given two colors and how far between them it is.
		/// </summary>
		/// <param name="c1">The first color.</param>
		/// <param name="c2">The second color.</param>
		/// <param name="factor">
		/// How far between the colors to get; should be {0..1}.
		/// </param>
		/// <returns>A color between the two specified.</returns>
		private Color calcColor(Color c1, Color c2, float factor) {
			float impFactor = 1f - factor;
			// Each channel is blended linearly and truncated. A factor outside 0 to 1 can give
			// values that Color.FromArgb rejects.
			int resA = (int)(impFactor * c1.A + factor * c2.A);
			int resR = (int)(impFactor * c1.R + factor * c2.R);
			int resG = (int)(impFactor * c1.G + factor * c2.G);
			int resB = (int)(impFactor * c1.B + factor * c2.B);

			return Color.FromArgb(resA,resR,resG,resB);
		}
	}
}
