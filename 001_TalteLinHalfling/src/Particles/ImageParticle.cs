using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Particles {
	/// <summary>An image that behaves like a particle.</summary>
	public class ImageParticle : ParticleEx {
		/// <summary>The image to draw.</summary>
		public Picture Picture;

		/// <summary>The renderer used to draw the image.</summary>
		private IRenderer ren;

		/// <summary>Initializes the image.</summary>
		/// <param name="ren">The renderer used to draw the image.</param>
		/// <param name="terp">
		/// The interpolator used to give time to the particle.
		/// </param>
		public ImageParticle(IRenderer ren, Interpolator terp) : base(terp) {
			this.ren = ren;
		}
		
		/// <summary>Draw the image.</summary>
		public override void Draw() {
			// This uses the raw values, not interpolated ones. FromArgb needs alpha within 0 to
			// 255.
			ren.DrawQuad(Position.Value, 0,0,0, Rot.Value, RotCenter,
			             Color.FromArgb((int)Alpha.Value,Picture.Color),
			             Picture.Image, Picture.Source, Matrix.Identity);
		}
	}
}
