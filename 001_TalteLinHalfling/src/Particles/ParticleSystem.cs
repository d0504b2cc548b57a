using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;
using System.Collections;

namespace TalteLin.Halfling.Particles {
	/// <summary>A system that manages many particles.</summary>
	public class ParticleSystem {
		ArrayList particles = new ArrayList();

		/// <summary>Creates a ParticleSystem.</summary>
		public ParticleSystem() { }

		/// <summary>Adds a particle to the system.</summary>
		public void AddParticle(Particle particle) {
			particles.Add(particle);
		}

		/// <summary>Updates the particle system.</summary>
		public void Update() {
			// Dead particles are collected first, because removing them during the foreach would
			// invalidate the enumerator.
			ArrayList dead = new ArrayList();
			foreach(Particle particle in particles) {
				particle.Update();
				if(particle.IsDead()) {
					dead.Add(particle);
				}
			}

			foreach(Particle particle in dead) {
				// Kill runs before removal, once for each dead particle in this update.
				particle.Kill();
				particles.Remove(particle);
			}
		}
		/// <summary>Draws the particle system.</summary>
		public void Draw() {
			foreach(Particle particle in particles) {
				particle.Draw();
			}
		}
	}
}
