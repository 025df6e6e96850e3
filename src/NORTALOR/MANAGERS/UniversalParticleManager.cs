/*
 * Keeps a capped list of simple particles, made by name with random spread, moved on a fixed time
 * step and drawn as camera-facing squares with one BasicEffect. Update turns elapsed time into
 * whole steps of 1 / ParticleUpdatesPerSecond and moves each particle by that step times
 * ParticleUpdateSpeed. Render writes six vertices per particle into a preallocated array and draws
 * them in one call. The effect is created by LoadContent, or by Render on first use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.RENDERING_2D;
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

		/// <summary>One live particle: where it is, how it moves, how long it has lived and may live.</summary>
		public class Particle
		{
			public Vector3 Position;
			public Vector3 Velocity;
			public float Gravity;
			public float Age;
			public float Life;
			public float Size;
			public Color Tint;
		}

		/// <summary>
		/// Caps the list, and together with six vertices per particle it sizes the vertex array.
		/// </summary>
		public const int MaxParticles = 2000;
		public List<Particle> Particles = new List<Particle>();
		private float UpdateTimer;
		private BasicEffect ParticleEffect;
		private VertexPositionColor[] ParticleVertices = new VertexPositionColor[MaxParticles * 6];

		public UniversalParticleManager()
		{
		}

		public bool Startup()
		{
			// Returns true only on the first call.
			if (HasStarted) return false;
			HasStarted = true;
			return true;
		}

		public void LoadContent()
		{
			ParticleEffect = new BasicEffect(g_Camera2D.Device);
			ParticleEffect.VertexColorEnabled = true;
		}

		/// <summary>
		/// Moves the particles ParticleUpdatesPerSecond times a second (each step ParticleUpdateSpeed times as far) and removes those past their life.
		/// </summary>
		public void Update(GameTime in_GameTime)
		{
			if (!ParticleUpdateEnabled)
				return;

			// At 30 updates a second the step is 1/30 s, so a frame of 0.1 s runs three steps and
			// carries the remainder to the next frame; zero updates per second makes the step
			// infinite, so nothing moves.
			float Step = 1f / ParticleUpdatesPerSecond;
			UpdateTimer += in_GameTime.GetElapsedSeconds();

			while (UpdateTimer >= Step)
			{
				UpdateTimer -= Step;
				float dt = Step * ParticleUpdateSpeed;

				// Walking backwards keeps RemoveAt from shifting a particle that has not yet been
				// visited.
				for (int i = Particles.Count - 1; i >= 0; i--)
				{
					Particle P = Particles[i];
					P.Age += dt;
					if (P.Age >= P.Life)
					{
						Particles.RemoveAt(i);
						continue;
					}
					// Velocity is updated before position; only PsDirt sets a gravity, and the
					// others keep the default of zero.
					P.Velocity.Y -= P.Gravity * dt;
					P.Position += P.Velocity * dt;
				}
			}
		}

		/// <param name="Name">the name of the particle type.</param>
		/// <param name="in_Position">The starting position for the particle to be created.</param>
		public void AddParticle(string Name, Vector3 in_Position)
		{
			// Counts down from ParticleUpdateSpeed while above zero, so a speed of 1 makes one
			// particle and 2.5 makes three.
			for (float i = ParticleUpdateSpeed; i > 0; i--)
			{
				CreateParticle(Name, in_Position, (float)PeldezaMath.Rand.NextDouble());
			}
		}

		public void AddParticles(string Name, Vector3 in_Position, float Amount)
		{
			// The count is ParticleUpdateSpeed times Amount, rounded up the same way; 1 times 4.2
			// makes five.
			for (float i = ParticleUpdateSpeed * Amount; i > 0; i--)
			{
				CreateParticle(Name, in_Position, (float)PeldezaMath.Rand.NextDouble());
			}
		}

		/// <summary>
		/// PsFlames: small orange sparks that rise and fade fast; PsSmoke: grey puffs that rise slowly and grow;
		/// PsDirt: brown bits thrown out of a dug block that fall back.
		/// </summary>
		private void CreateParticle(string Name, Vector3 in_Position, float in_Rand)
		{
			// Once the cap is reached, new particles are dropped.
			if (Particles.Count >= MaxParticles)
				return;

			// Each part of Spread lies in [-0.5, 0.5); the first part comes from the caller's
			// random value.
			Vector3 Spread = new Vector3(in_Rand - 0.5f, (float)PeldezaMath.Rand.NextDouble() - 0.5f, (float)PeldezaMath.Rand.NextDouble() - 0.5f);
			Particle P = new Particle();
			P.Position = in_Position;

			switch (Name)
			{
				case "PsFlames":
					P.Position += Spread * 0.06f;
					P.Velocity = new Vector3(Spread.X * 0.1f, 0.5f, Spread.Z * 0.1f);
					P.Life = 0.4f;
					P.Size = 0.05f;
					P.Tint = new Color(255, 160, 40);
					break;
				case "PsSmoke":
					P.Position += Spread * 0.06f;
					P.Velocity = new Vector3(Spread.X * 0.2f, 0.4f, Spread.Z * 0.2f);
					P.Life = 1.5f;
					P.Size = 0.06f;
					P.Tint = new Color(90, 90, 90);
					break;
				case "PsDirt":
					// Adding 0.5 and a spread of up to half a unit starts dirt inside the unit
					// cube that begins at in_Position.
					P.Position += new Vector3(0.5f) + Spread;
					P.Velocity = Spread * 3f + new Vector3(0, 1.5f, 0);
					P.Gravity = 9.8f;
					P.Life = 1.0f;
					P.Size = 0.05f;
					P.Tint = new Color(110, 75, 40);
					break;
				// An unknown name adds nothing.
				default:
					return;
			}

			Particles.Add(P);
		}

		/// <summary>
		/// Draws each particle as a small square facing the camera, fading out over its life.
		/// </summary>
		public void Render(GameTime in_GameTime, ref Matrix ViewMatrix, ref Matrix ProjectionMatrix, ref Vector3 CameraPosition, ref Vector3 CameraForward)
		{
			if (!ParticleRenderEnabled || Particles.Count == 0)
				return;

			if (ParticleEffect == null)
				LoadContent();

			// The inverse view matrix gives the camera's world axes, and building each square from
			// its Right and Up keeps it facing the camera.
			Matrix CameraWorld = Matrix.Invert(ViewMatrix);
			Vector3 Right = CameraWorld.Right;
			Vector3 Up = CameraWorld.Up;
			int Count = 0;

			for (int i = 0; i < Particles.Count; i++)
			{
				Particle P = Particles[i];
				// Halfway through its life a particle is at half colour and alpha and one and a
				// half times its size; at the end it is twice its size.
				float Fade = 1f - P.Age / P.Life;
				float Size = P.Size * (1f + P.Age / P.Life);
				Color C = P.Tint * Fade;
				Vector3 R = Right * Size;
				Vector3 U = Up * Size;

				// Two triangles per particle, so Count ends at six times the number of particles.
				ParticleVertices[Count++] = new VertexPositionColor(P.Position - R - U, C);
				ParticleVertices[Count++] = new VertexPositionColor(P.Position - R + U, C);
				ParticleVertices[Count++] = new VertexPositionColor(P.Position + R + U, C);
				ParticleVertices[Count++] = new VertexPositionColor(P.Position - R - U, C);
				ParticleVertices[Count++] = new VertexPositionColor(P.Position + R + U, C);
				ParticleVertices[Count++] = new VertexPositionColor(P.Position + R - U, C);
			}

			ParticleEffect.World = Matrix.Identity;
			ParticleEffect.View = ViewMatrix;
			ParticleEffect.Projection = ProjectionMatrix;

			GraphicsDevice Device = g_Camera2D.Device;
			Device.BlendState = BlendState.AlphaBlend;
			// Depth is tested but not written, so particles are hidden by the world but not by
			// each other; no culling means winding order does not matter.
			Device.DepthStencilState = DepthStencilState.DepthRead;
			Device.RasterizerState = RasterizerState.CullNone;

			ParticleEffect.CurrentTechnique.Passes[0].Apply();
			// Count / 3 is the number of triangles, two for each particle.
			Device.DrawUserPrimitives(PrimitiveType.TriangleList, ParticleVertices, 0, Count / 3);
		}
	}
}
