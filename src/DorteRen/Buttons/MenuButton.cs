/*
 * Opens while the cursor is over its rectangle, and closes on a left-button release or when the
 * cursor leaves it; its HandleInput and Update add nothing to the base Control.
 */
using Microsoft.Xna.Framework;

namespace DorteRen.Buttons
{
    public class MenuButton : Control
    {
        public MenuButton(Vector2 in_CentralPosition, Vector2 in_Size) : base(in_CentralPosition, in_Size)
        {
            OnOpen = ContainsMouse;
            OnMouseLeftRelease = delegate ()
            {
                SetIsOpen = false;
            };
            OnMouseExitRect = delegate ()
            {
                SetIsOpen = false;
            };
        }

        public override void HandleInput(GameTime in_GameTime)
        {
            base.HandleInput(in_GameTime);
        }
        public virtual void Update(GameTime in_GameTime)
        {
            base.Update(in_GameTime);
        }
    }
}
