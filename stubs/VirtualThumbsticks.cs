// Stands in for TouchThumbsticks.VirtualThumbsticks (the XNA touch-thumbsticks sample): Render() draws a stick
// under each finger while the screen is touched. A desktop without touch input has nothing to draw.
// The game hands it its SpriteBatch (already begun when Render is called) and a stick texture.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace TouchThumbsticks
{
    public static class VirtualThumbsticks
    {
        public static SpriteBatch SpriteBatch;
        public static Texture2D StickTexture;

        public static void Render()
        {
            if (SpriteBatch == null || StickTexture == null)
                return;

            TouchCollection touches = TouchPanel.GetState();
            foreach (TouchLocation touch in touches)
            {
                if (touch.State == TouchLocationState.Invalid || touch.State == TouchLocationState.Released)
                    continue;

                Vector2 origin = new Vector2(StickTexture.Width / 2f, StickTexture.Height / 2f);
                SpriteBatch.Draw(StickTexture, touch.Position, null, new Color(255, 255, 255, 160), 0f, origin, 1f, SpriteEffects.None, 0f);
            }
        }
    }
}
