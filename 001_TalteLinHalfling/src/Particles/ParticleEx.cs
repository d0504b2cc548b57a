using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Particles {
	/// <summary>A particle with built in velocity, etc.</summary>
	public abstract class ParticleEx : Particle {
		/// <summary>How long the particle has been in effect.</summary>
		public int Time;

		/// <summary>The position of the particle.</summary>
		public TerpRectF Position;
		/// <summary>The rotation of the particle.</summary>
		public TerpAngle Rot;
		/// <summary>The center of rotation for the particle.</summary>
		public PointF RotCenter;
		/// <summary>How much alpha to show.</summary>
		public TerpFloat Alpha;

		/// <summary>The x velocity.</summary>
		public float VX;
		/// <summary>The y velocity.</summary>
		public float VY;
		/// <summary>The rotational velocity.</summary>
		public float VR;
		/// <summary>The decay on alpha.</summary>
		public float VA;

		/// <summary>The x acceleration.</summary>
		public float AX;
		/// <summary>The y acceleration.</summary>
		public float AY;
		/// <summary>The rotational acceleration.</summary>
		public float AR;
		/// <summary>The alpha decay acceleration.</summary>
		public float AA;

		/// <summary>The amount to dmaped VX.</summary>
		public float DX;
		/// <summary>The amount to damped VY.</summary>
		public float DY;
		/// <summary>The amount to damped VR.</summary>
		public float DR;
		/// <summary>The amount to damped VA.</summary>
		public float DA;

		/// <summary>Initializes the particle.</summary>
		/// <param name="terp">
		/// The interpolator used to give time to the particle.
		/// </param>
		public ParticleEx(Interpolator terp) {
			Position = new TerpRectF(terp);
			Rot = new TerpAngle(terp);
			Alpha = new TerpFloat(terp);
		}

		/// <summary>Changes the particle 1 frame.</summary>
		public override void Update() {
			// Time counts down once per update. Once it goes below 0, movement stops and the
			// particle is dead, as it is when alpha reaches 0.
			Time--;
			if(Time < 0) {
				return;
			}

			// The position is read, changed and written back through Value, so the interpolation
			// start moves forward for this update.
			RectF pos = Position.Value;
			pos.X += VX;
			pos.Y += VY;
			Position.Value = pos;
			Rot.Value = (Angle)(Rot.Value + VR);
			Alpha.Value = Alpha.Value + VA;

			// Velocity gains acceleration first, then is scaled by damping. A damping of 1 leaves
			// it unchanged and 0 stops it the next frame.
			VX += AX; VY += AY; VR += AR; VA += AA;

			VX *= DX; VY *= DY; VR *= DR; VA *= DA;
		}
		/// <summary>Checks if the particle should be removed.</summary>
		public override bool IsDead() {
			// Running out of time or of alpha ends the particle.
			return (Time < 0 || Alpha.Value <= 0);
		}
	}
}
