/*
 * Colours a sphere around the camera by the time of day. Update advances Theta, the hour, and
 * SunHeight and Daylight derive from it. GetSkyColor mixes night, day and sunset colours by
 * elevation. Draw recolours every ring of the mesh each frame from GetSkyColor and draws it with
 * the view's translation removed, and it rebuilds the mesh when Parameters.NumSamples changes.
 * Startup must run first, since Draw returns early while the effect is null. LoadContent resets
 * Theta and the parameters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaLor.Source;

namespace NORTALOR.RENDERING_3D
{
    /// <summary>
    /// The sky around the camera: a dome coloured by the time of day.
    /// Theta is the hour of the day (0 to 24); it advances while PeldezaGame.TimeOfDayEnabled.
    /// </summary>
    public class SkyDome
    {
        public static SkyDome GET = new SkyDome();

        public const float DefaultTheta = 10f;
        /// <summary>
        /// One full 24-hour cycle takes 1200 real seconds, which is 50 seconds per game hour.
        /// </summary>
        public const float DayLengthInSeconds = 1200f;
        private const int Slices = 16;
        private const float Radius = 100f;

        /// <summary>
        /// Kept within [0, 24) by WrapHours whenever Update advances it.
        /// </summary>
        public float Theta = DefaultTheta;
        public SkyDomeParameters Parameters = new SkyDomeParameters();

        private GraphicsDevice Device;
        private BasicEffect Effect;
        private VertexPositionColor[] Vertices;
        private short[] Indices;
        /// <summary>
        /// The sample count the current mesh was built with, compared in Draw to detect a changed
        /// setting.
        /// </summary>
        private int BuiltSamples;

        private static readonly Color NightZenith = new Color(2, 4, 18);
        private static readonly Color NightHorizon = new Color(12, 16, 40);
        private static readonly Color DayZenith = new Color(60, 120, 230);
        private static readonly Color DayHorizon = new Color(175, 210, 245);
        private static readonly Color SunsetHorizon = new Color(250, 140, 70);

        /// <summary>The time of day as hh:mm.</summary>
        public string GetDayTime
        {
            get
            {
                // Theta 10.75 gives 645 minutes, which prints as "10:45".
                int minutes = (int)(WrapHours(Theta) * 60f);
                return (minutes / 60).ToString("00") + ":" + (minutes % 60).ToString("00");
            }
        }

        /// <summary>Height of the sun, -1 at midnight, 0 at 6:00 and 18:00, 1 at noon.</summary>
        public float SunHeight
        {
            get
            {
                // The hour is shifted by 6 and mapped onto a full sine period. Theta 12 gives
                // sin(π/2) = 1, and Theta 0 gives sin(-π/2) = -1.
                return (float)Math.Sin((WrapHours(Theta) - 6f) / 24f * MathHelper.TwoPi);
            }
        }

        /// <summary>0 at night to 1 in full day.</summary>
        public float Daylight
        {
            get
            {
                // Reaches 0.3 at sunrise, full daylight once SunHeight ≥ 0.233, and 0 once
                // SunHeight ≤ -0.1.
                return MathHelper.Clamp(SunHeight * 3f + 0.3f, 0f, 1f);
            }
        }

        /// <summary>A new world starts in the morning with the default sky; a saved player sets Theta afterwards.</summary>
        public void LoadContent()
        {
            Theta = DefaultTheta;
            // Replacing the object also drops any values set from the console.
            Parameters = new SkyDomeParameters();
        }

        public void Startup(GraphicsDevice in_Device)
        {
            Device = in_Device;
            Effect = new BasicEffect(in_Device);
            Effect.VertexColorEnabled = true;
            Effect.LightingEnabled = false;
            Effect.TextureEnabled = false;
            // Needs Parameters for its ring count and creates the Vertices array that Draw
            // recolours.
            BuildDome();
        }

        public void Update(GameTime in_GameTime)
        {
            // At 60 frames per second each frame adds 24 / 1200 / 60 ≈ 0.00033 hours.
            if (PeldezaGame.TimeOfDayEnabled)
                Theta = WrapHours(Theta + (float)in_GameTime.ElapsedGameTime.TotalSeconds * 24f / DayLengthInSeconds);
        }

        /// <summary>The sky's colour at an elevation from -1 (straight down) to 1 (straight up).</summary>
        public Color GetSkyColor(float in_Elevation)
        {
            float daylight = Daylight;
            // Equals 1 when the sun is at the horizon and fades to 0 once |SunHeight| reaches
            // 0.25, so it peaks at dawn and dusk.
            float sunset = MathHelper.Clamp(1f - Math.Abs(SunHeight) * 4f, 0f, 1f);

            Color zenith = Color.Lerp(NightZenith, DayZenith, daylight);
            Color horizon = Color.Lerp(NightHorizon, DayHorizon, daylight);
            // Pulls the horizon at most 60% of the way toward the sunset orange.
            horizon = Color.Lerp(horizon, SunsetHorizon, sunset * 0.6f);

            Color result;
            if (in_Elevation >= 0)
            {
                // Raising elevation to FogDensity with an exponent below 1 lifts the blend toward
                // the zenith colour: with 0.5, elevation 0.25 gives 0.5. The floor of 0.01 keeps
                // the exponent positive.
                float haze = (float)Math.Pow(in_Elevation, Math.Max(Parameters.FogDensity, 0.01f));
                result = Color.Lerp(horizon, zenith, haze);
            }
            else
            {
                // Below the horizon the colour darkens linearly to 60% of the horizon colour
                // straight down.
                result = Color.Lerp(horizon, horizon * 0.6f, -in_Elevation);
            }

            // Exposure scales all three channels, which are clamped to [0, 1] so a value above 1
            // saturates rather than wraps.
            Vector3 exposed = Vector3.Clamp(result.ToVector3() * Parameters.Exposure, Vector3.Zero, Vector3.One);
            return new Color(exposed);
        }

        /// <summary>Draws the dome centred on the camera (the view's translation is dropped).</summary>
        public void Draw(Matrix in_View, Matrix in_Projection)
        {
            if (Effect == null)
                return;

            // Uses the same floor of 2 as BuildDome, so the comparison matches BuiltSamples
            // whenever the setting is unchanged.
            if (Math.Max(Parameters.NumSamples, 2) != BuiltSamples)
                BuildDome();

            // NumSamples 16 gives 33 rings; ring 16 is the horizon, ring 0 is straight down and
            // ring 32 is straight up.
            int rings = BuiltSamples * 2 + 1;
            for (int ring = 0; ring < rings; ring++)
            {
                // This is the ring's fraction of 90°, linear in the ring index, not the sine of
                // the angle that BuildDome uses for height.
                float elevation = (ring - BuiltSamples) / (float)BuiltSamples;
                Color color = GetSkyColor(elevation);
                // Each ring has Slices + 1 vertices; the last sits at 2π, on the first one's
                // position, so the seam closes.
                for (int slice = 0; slice <= Slices; slice++)
                    Vertices[ring * (Slices + 1) + slice].Color = color;
            }

            // Matrix is a struct, so this only changes the local copy. Dropping the translation
            // keeps the dome centred on the camera so it can never be approached.
            in_View.Translation = Vector3.Zero;
            Effect.World = Matrix.Identity;
            Effect.View = in_View;
            Effect.Projection = in_Projection;

            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, Vertices, 0, Vertices.Length, Indices, 0, Indices.Length / 3);
            }
        }

        /// <summary>A sphere of rings from straight down to straight up, NumSamples rings above the horizon.</summary>
        private void BuildDome()
        {
            // At least 2 rings per hemisphere keep the mesh valid when NumSamples is 0 or
            // negative.
            BuiltSamples = Math.Max(Parameters.NumSamples, 2);
            int rings = BuiltSamples * 2 + 1;

            Vertices = new VertexPositionColor[rings * (Slices + 1)];
            for (int ring = 0; ring < rings; ring++)
            {
                // Runs from -π/2 at ring 0 to π/2 at the top ring, and y and r place the ring on a
                // sphere of Radius.
                float angle = (ring - BuiltSamples) / (float)BuiltSamples * MathHelper.PiOver2;
                float y = (float)Math.Sin(angle) * Radius;
                float r = (float)Math.Cos(angle) * Radius;
                for (int slice = 0; slice <= Slices; slice++)
                {
                    float around = slice / (float)Slices * MathHelper.TwoPi;
                    Vertices[ring * (Slices + 1) + slice] = new VertexPositionColor(
                        new Vector3((float)Math.Cos(around) * r, y, (float)Math.Sin(around) * r), Color.White);
                }
            }

            // 33 rings give 32 × 16 × 6 = 3072 indices. Short indices reach vertex 32767, which 17
            // vertices per ring allow up to NumSamples 963.
            Indices = new short[(rings - 1) * Slices * 6];
            int i = 0;
            for (int ring = 0; ring < rings - 1; ring++)
            {
                for (int slice = 0; slice < Slices; slice++)
                {
                    // a and b are neighbours on this ring, and c and d sit at the same slices on
                    // the next ring up.
                    short a = (short)(ring * (Slices + 1) + slice);
                    short b = (short)(a + 1);
                    short c = (short)(a + Slices + 1);
                    short d = (short)(c + 1);
                    Indices[i++] = a; Indices[i++] = c; Indices[i++] = b;
                    Indices[i++] = b; Indices[i++] = c; Indices[i++] = d;
                }
            }
        }

        private static float WrapHours(float in_Hours)
        {
            // C#'s % keeps the sign of the dividend, so -1 gives -1 and is shifted to 23; 25 gives
            // 1.
            in_Hours %= 24f;
            return in_Hours < 0 ? in_Hours + 24f : in_Hours;
        }
    }
}
