using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NORTALOR.RENDERING_3D
{
    /// <summary>
    /// Draws the sky as the backdrop of each 3D frame: advances the time of day and
    /// draws the SkyDome around the camera behind everything else.
    /// </summary>
    public class g_PhoneSkyBox
    {
        public static g_PhoneSkyBox GET = new g_PhoneSkyBox();

        private GraphicsDevice Device;

        public void Startup(GraphicsDevice in_Device)
        {
            Device = in_Device;
        }

        /// <summary>
        /// Draws the sky with the camera's view and sky box projection. The clouds texture, the
        /// reflection flag and the player position are taken for a cloud layer this sky does not draw.
        /// </summary>
        public void Render(ref Matrix in_View, ref Matrix in_Projection, GameTime in_GameTime, bool in_IsReflection, Texture2D in_Clouds, Vector3 in_PlayerPosition)
        {
            if (Device == null)
                return;

            // The time of day advances on every call to Render.
            SkyDome.GET.Update(in_GameTime);

            Device.BlendState = BlendState.Opaque;
            // With no depth test or depth write, the dome never hides anything drawn after it,
            // whatever its size. With no culling, it shows from inside.
            Device.DepthStencilState = DepthStencilState.None;
            Device.RasterizerState = RasterizerState.CullNone;

            SkyDome.GET.Draw(in_View, in_Projection);

            // This puts back the default depth and culling for the rest of the 3D frame.
            Device.DepthStencilState = DepthStencilState.Default;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
