using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Particles {
	/// <summary>An image that fades.</summary>
	public class FadingImageParticle : FadingParticle {
		/// <summary>The image to draw.</summary>
		public Picture Picture;

		/// <summary>Where to draw it.</summary>
		public RectF Position;
		/// <summary>How much to rotate the image.</summary>
		public Angle Rot;
		/// <summary>Where to rotate about, relative to the center.</summary>
		public PointF RotCenter;

		/// <summary>The renderer used to draw the image.</summary>
		private IRenderer ren;

		/// <summary>Initializes the image.</summary>
		/// <param name="ren">The renderer used to draw the image.</param>
		/// <param name="tp">
		/// The tickprovider to get the current time.
		/// </param>
		public FadingImageParticle(IRenderer ren, ITickProvider tp) : base(tp) {
			this.ren = ren;
		}
		
		/// <summary>Draw the image.</summary>
		public override void Draw() {
			// The color is worked out for each call, so the fade follows the tick count at draw
			// time.
			ren.DrawQuad(Position, 0,0,0, Rot, RotCenter,
			 this.getColor(), Picture.Image, Picture.Source,
			 Matrix.Identity);
		}
	}
}
