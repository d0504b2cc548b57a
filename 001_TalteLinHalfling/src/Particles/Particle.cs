using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Particles {
	/// <summary>A single particle.</summary>
	public abstract class Particle {
		/// <summary>Draws the particle.</summary>
		public abstract void Draw();
		/// <summary>Returns whether or not the particle should be removed.</summary>
		public abstract bool IsDead();

		/// <summary>Idle for a frame.</summary>
		public virtual void Update() { }
		/// <summary>
		/// Code to run when the particle is removed before it's dead.
		/// </summary>
		public virtual void Kill() { }
	}
}
