/*
 * Abstract Image subtype, built with an empty string and transparent black.
 */
using System.Drawing;

namespace TalteLin.Halfling.Graphics {
	public abstract class RenderTarget : Image {
		public RenderTarget() : base("", Color.FromArgb(0, 0, 0, 0)) {
		}
	}
}
