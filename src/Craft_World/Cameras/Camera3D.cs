/*
 * Builds the first person camera's matrices: yaw and pitch make rotationMatrix, which with
 * Position and a random shake offset makes View, while Projection is rebuilt from the screen's
 * aspect and CurrentFarPlane. Update advances the shake and the pad vibration first, then rebuilds
 * Projection before View. The order matters because UpdateView refreshes the frustum from View *
 * Projection. Initialize creates that frustum; until it has run, UpdateView skips the frustum.
 */
using System;
using Microsoft.Xna.Framework;
using NORTALOR.RENDERING_2D;

namespace Craft_World.Cameras
{
    /// <summary>
    /// The first person game camera: yaw/pitch give rotationMatrix, which with Position gives View.
    /// Projection comes from the field of view, the screen's aspect and the far plane.
    /// </summary>
    public class Camera3D
    {
        public const float FieldOfView = MathHelper.PiOver4;
        public const float NearPlane = 0.05f;
        public const float SkyBoxNearPlane = 0.1f;
        public const float SkyBoxFarPlane = 1000f;

        /// Shake magnitudes are given in hundredths of a block.
        private const float ShakeToWorldUnits = 0.01f;

        public float UpDownRotation;
        public float LeftRightRotation;
        /// <summary>
        /// Projection clamps this to at least 1, so 0 or a negative value gives a far plane of 1.
        /// </summary>
        public float CurrentFarPlane = 100;

        public Matrix rotationMatrix = Matrix.Identity;
        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;
        public Matrix SkyBoxProjection = Matrix.Identity;

        public Frustum _frustum;

        private Vector3 internalPosition;
        /// <summary>
        /// Stays 4:3 until g_Camera2D reports a device with a screen height above zero.
        /// </summary>
        private float AspectRatio = 4f / 3f;
        private float ProjectionFarPlane;

        private float ShakeMagnitude;
        private float ShakeDuration;
        private float ShakeTimeLeft;
        private Vector3 ShakeOffset;
        private readonly Random ShakeRandom = new Random();

        /// <summary>Setting the position rebuilds the view at once, so what is drawn this frame sees it.</summary>
        public Vector3 Position
        {
            get
            {
                return internalPosition;
            }
            set
            {
                internalPosition = value;
                UpdateView();
            }
        }

        public void Initialize(float in_FarPlane)
        {
            CurrentFarPlane = in_FarPlane;
            _frustum = new Frustum();
            // Projection comes before View so the first frustum is built from a real projection
            // and not from Identity.
            UpdateProjection();
            UpdateView();
        }

        public void Update(GameTime in_GameTime)
        {
            float dt = (float)in_GameTime.ElapsedGameTime.TotalSeconds;

            UpdateShake(dt);
            CameraShake.VibrationManager.Update(dt);

            // If these two were swapped, the frustum would be built from last frame's projection,
            // for example right after a resize.
            UpdateProjection();
            UpdateView();
        }

        /// <summary>Shakes the camera by in_Magnitude (hundredths of a block), fading out over in_Duration seconds.</summary>
        public void Shake(float in_Magnitude, float in_Duration)
        {
            ShakeMagnitude = in_Magnitude;
            // The floor on ShakeDuration only guards the division in UpdateShake. ShakeTimeLeft
            // keeps the raw value, so a duration of 0 or less gives no shake at all.
            ShakeDuration = Math.Max(in_Duration, 0.0001f);
            ShakeTimeLeft = in_Duration;
        }

        /// <summary>Turns the camera to look from its position at in_Target.</summary>
        public void LookAt(Vector3 in_Target)
        {
            Vector3 direction = in_Target - internalPosition;

            // When the target sits on the camera, there is no direction, and Normalize would give
            // NaN angles. The old angles are kept instead.
            if (direction.LengthSquared() < 0.000001f)
                return;

            direction.Normalize();

            // An unrotated camera looks down -Z. A target along -Z gives atan2(0, 1) = 0, and one
            // along -X gives atan2(1, 0) = PiOver2, which turns forward onto -X.
            LeftRightRotation = (float)Math.Atan2(-direction.X, -direction.Z);
            // The clamp keeps float drift just past ±1 from making Asin return NaN.
            UpDownRotation = (float)Math.Asin(MathHelper.Clamp(direction.Y, -1f, 1f));

            UpdateView();
        }

        private void UpdateShake(float in_Dt)
        {
            // While the script flag is set, any running shake is cancelled and the offset cleared,
            // so the eye sits exactly at Position.
            if (ShakeTimeLeft <= 0 || FirstPersonCamera.AutoFlyModeHack)
            {
                ShakeTimeLeft = 0;
                ShakeOffset = Vector3.Zero;
                return;
            }

            ShakeTimeLeft -= in_Dt;

            // The strength fades linearly to zero. For example, magnitude 50, duration 2 and 1
            // second left give 50 * 0.01 * 0.5 = 0.25 world units.
            float strength = ShakeMagnitude * ShakeToWorldUnits * MathHelper.Clamp(ShakeTimeLeft / ShakeDuration, 0f, 1f);

            // Each axis gets an independent random value in [-strength, strength], chosen fresh
            // every frame.
            ShakeOffset = new Vector3((float)ShakeRandom.NextDouble() * 2f - 1f,
                                      (float)ShakeRandom.NextDouble() * 2f - 1f,
                                      (float)ShakeRandom.NextDouble() * 2f - 1f) * strength;
        }

        private void UpdateProjection()
        {
            if (g_Camera2D.Device != null && g_Camera2D.ScreenHeight > 0)
                AspectRatio = (float)g_Camera2D.ScreenWidth / g_Camera2D.ScreenHeight;

            ProjectionFarPlane = Math.Max(CurrentFarPlane, 1f);

            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlane, ProjectionFarPlane);
            // The skybox uses fixed near and far planes, so it is not clipped by a short
            // CurrentFarPlane.
            SkyBoxProjection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, SkyBoxNearPlane, SkyBoxFarPlane);
        }

        private void UpdateView()
        {
            // With XNA's row-vector order, the pitch about X is applied before the yaw about Y.
            rotationMatrix = Matrix.CreateRotationX(UpDownRotation) * Matrix.CreateRotationY(LeftRightRotation);

            // The shake moves only the eye. Target and eye move together, so the view shifts
            // without turning.
            Vector3 eye = internalPosition + ShakeOffset;
            View = Matrix.CreateLookAt(eye, eye + rotationMatrix.Forward, rotationMatrix.Up);

            if (_frustum != null)
                _frustum.SetMatrix(View * Projection);
        }
    }
}
