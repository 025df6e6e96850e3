/*
 * Keeps one SpriteBatch, created lazily, and draws one texture per call inside its own Begin and
 * End. Each call is complete on its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Craft_World.Save
{
    /// <summary>
    /// Draws a texture into a screen rectangle with the plain sprite pipeline (no custom effect).
    /// </summary>
    public static class ShaderFunctions
    {
        private static SpriteBatch Batch;

        public static void RenderSpriteWithoutShader(Rectangle in_Destination, Texture2D in_Texture)
        {
            // A white tint draws the texture in its own colours.
            RenderSpriteWithoutShader(in_Destination, in_Texture, Color.White);
        }

        public static void RenderSpriteWithoutShader(Rectangle in_Destination, Texture2D in_Texture, Color in_Color)
        {
            // The batch is recreated when it is missing or belongs to a different graphics device
            // than the texture.
            if (Batch == null || Batch.GraphicsDevice != in_Texture.GraphicsDevice)
            {
                Batch = new SpriteBatch(in_Texture.GraphicsDevice);
            }

            // Draws with point sampling and no depth testing or culling, so the sprite appears
            // over whatever was drawn before.
            Batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            Batch.Draw(in_Texture, in_Destination, in_Color);
            Batch.End();
        }
    }
}
