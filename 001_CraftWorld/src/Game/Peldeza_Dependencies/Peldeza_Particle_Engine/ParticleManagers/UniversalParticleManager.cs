using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.RENDERING_3D;
using NORTALOR.MATH;
using NORTALOR.CONTROLLERS;
using NORTALOR.GENERAL;

namespace NORTALOR.MANAGERS
{
	public class UniversalParticleManager
	{
		public static UniversalParticleManager GET = new UniversalParticleManager();
		public static bool ParticlesEnabled = false;
		public bool ParticleRenderEnabled = true;
		public bool ParticleUpdateEnabled = true;
		public float ParticleUpdateSpeed = 1.0f;
		public int ParticleUpdatesPerSecond = 30;
		public bool FireOn;
		public bool FountainOn;
		public bool HasStarted;

		public UniversalParticleManager()
		{
		}

		public bool Startup()
		{
			if (HasStarted) return false;
			HasStarted = true;
			return true;
		}

		public void LoadContent()
		{
		}

		public void Update(GameTime in_GameTime)
		{
		}

		/// <param name="Name">the name of the particle type.</param>
		/// <param name="in_Position">The starting position for the particle to be created.</param>
		public void AddParticle(string Name, Vector3 in_Position)
		{
			for (float i = ParticleUpdateSpeed; i > 0; i--)
			{
				var rand = PeldezaMath.Rand.NextDouble();
			}
		}

		public void AddParticles(string Name, Vector3 in_Position, float Amount)
		{
			for (float i = ParticleUpdateSpeed * Amount; i > 0; i--)
			{
				var rand = PeldezaMath.Rand.NextDouble();
			}
		}

		public void Render(GameTime in_GameTime, ref Matrix ViewMatrix, ref Matrix ProjectionMatrix, ref Vector3 CameraPosition, ref Vector3 CameraForward)
		{
		}
	}
}
