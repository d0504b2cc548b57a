using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Particles {
	/// <summary>Text that fades.</summary>
	public class FadingTextParticle : FadingParticle {
		/// <summary>The text to draw.</summary>
		public TextRenderer Text;

		/// <summary>The renderer used to create Text.</summary>
		private IRenderer ren;

		/// <summary>Initializes the text.</summary>
		/// <param name="ren">The renderer to pass to the TextRenderer.</param>
		/// <param name="font">The font to pass to the TextRenderer.</param>
		/// <param name="tp">
		/// The tickprovider to get the current time.
		/// </param>
		public FadingTextParticle(IRenderer ren, FontRenderer font,
		                          ITickProvider tp) : base(tp) {
			// The renderer is kept, and the TextRenderer is built with the same renderer and font.
			this.ren = ren;
			this.Text = new TextRenderer(ren, font);
		}

		/// <summary>Draw the text.</summary>
		public override void Draw() {
			// The color must be set before drawing, so each frame shows the fade color for the
			// current tick.
			Text.Color = getColor();
			Text.Draw();
		}
	}
}
