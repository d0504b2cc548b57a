using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Text;

namespace TalteLin.Halfling.Particles {
	/// <summary>A text particle with built in velocity, etc.</summary>
	public class TextParticle : ParticleEx {
		/// <summary>The text to draw.</summary>
		public TextRenderer Text;

		/// <summary>Should matrix transformations be uesd.</summary>
		public bool Transformed = true;

		/// <summary>The renderer used to create Text.</summary>
		private IRenderer ren;

		/// <summary>Initializes the text.</summary>
		/// <param name="ren">The renderer to pass to the TextRenderer.</param>
		/// <param name="font">The font to pass to the TextRenderer.</param>
		/// <param name="terp">
		/// The interpolator used to give time to the particle.
		/// </param>
		public TextParticle(IRenderer ren, FontRenderer font, Interpolator terp)
		              : base(terp) {
			this.ren = ren;
			this.Text = new TextRenderer(ren, font);
		}

		/// <summary>Draw the text.</summary>
		public override void Draw() {
			// The interpolated position and alpha are used, so the text moves smoothly between
			// updates.
			this.Text.Position = this.Position.Interpolate();
			// The alpha is cast to int. It must stay within 0 to 255, or FromArgb throws.
			this.Text.Color = Color.FromArgb((int)Alpha.Interpolate(), this.Text.Color);
			this.Text.Draw();
		}
	}
}
