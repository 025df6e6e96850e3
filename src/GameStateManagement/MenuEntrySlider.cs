/*
 * Draws and drives a menu slider whose value is set either by dragging with the left mouse button
 * or by an optional OnUpdate callback polled every Update. Each assignment goes through MyValue,
 * which caps the value and then notifies OnChange. Draw lays out the label part left of screen
 * centre and the bar right of it, handles dragging, throttles a click sound, and renders the
 * filled portion, the value text and the knob.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Tasks;
using NortaLor.Source;
using NORTALOR;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using NORTALOR.CONTENT;
using NORTALOR.CONTROLLERS;

namespace GameStateManagement
{
    public class MenuEntrySlider : MenuEntryBase
    {
        // Members
        public UpdateDataSetFloat OnUpdate;
        /// <summary>
        /// Raised on every assignment to MyValue, even when the value is unchanged, so it fires
        /// each frame while OnUpdate is set.
        /// </summary>
        public ReturnDataSetFloat OnChange;
        private float internalValue;
        /// <summary>
        /// Seconds of value-changing drag accumulated since the last click sound.
        /// </summary>
        private float TimeSinceSound;

        // Constructors
        public MenuEntrySlider(String text) : base(text) { }

        // Properties
        public float MyValue
        {
            get { return internalValue; }
            set
            {
                HazzahMath.CapValue(ref value);
                internalValue = value;
                if (OnChange != null)
                {
                    OnChange(value);
                }
            }
        }

        // Implemented Methods
        public override void Update(MenuScreen screen, bool isSelected, GameTime in_GameTime)
        {
            if (OnUpdate != null)
            {
                // Pulls the externally owned value before the base update, so an external source
                // overrides any earlier drag.
                MyValue = OnUpdate();
            }
            base.Update(screen, isSelected, in_GameTime);
        }
        public override Rectangle Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime in_GameTime)
        {
            Vector2 CenterScreen = HazzahMath.GetScreenCoord(0.5f, 0.5f);
            float Gap = HazzahMath.GetScreenCoord(.03f, 0).X;

            // Main Rect
            Rectangle MainRect = GetButtonMainRect();
            // The bar's left edge sits Gap to the right of screen centre; the label part below
            // mirrors it on the left.
            MainRect = MainRect.SetCenter((CenterScreen + new Vector2(Gap + (MainRect.Width / 2f), position.Y - g_EngineConstants.BBHeightDiv2)).ToPoint());

            // Left Opt
            RenderMainButtonPart(screen, CenterScreen + new Vector2(-Gap - (MainRect.Width / 2f), position.Y - g_EngineConstants.BBHeightDiv2), isSelected, in_GameTime, true);

            // Bar Slider
            Vector2 BarPos = new Vector2((int)(MainRect.Width * MyValue) + MainRect.X, MainRect.GetCenterLeft().Y);
            Point ButtontextImageSize = g_ContentLoader.GET.DefaultTextButton.GetSize().ToPoint();

            // Render
            g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, MainRect, new Color(100, 100, 100, 255), 0);

            // A zero-size rectangle inflated to a knob about 40 units wide (scaled) and GetHeight
            // tall, centred at the bar position.
            Rectangle SliderRect = new Rectangle((int)BarPos.X, (int)BarPos.Y, 0, 0);
            SliderRect.Inflate((int)(20 * GetScreenScaleVS800by480().X), GetHeight() / 2);

            Rectangle FullSlideRect = SliderRect;

            if (g_Controller.GET.IsButtonHeld(MouseButton.Left))
            {
                // Widens the grab area by 20 pixels on each side; dragging only works while the
                // mouse stays near the knob.
                FullSlideRect.Inflate(20, 0);
                if (FullSlideRect.Contains(g_Controller.GET.MousePositionOnScreen))
                {
                    float OldValue = MyValue;

                    SliderRect = new Rectangle((int)g_Controller.GET.MousePositionOnScreen.X, (int)BarPos.Y, 0, 0);
                    SliderRect.Inflate((int)(20 * GetScreenScaleVS800by480().X), GetHeight() / 2);

                    int AdjWidth = SliderRect.Center.X - MainRect.Left;
                    // Example: Left 400, Width 200, mouse at 450 gives 50 / 200 = 0.25.
                    float Percentage = (float)AdjWidth / MainRect.Width;

                    // Only the knob is pinned to the bar's ends here; the stored value is capped
                    // by the MyValue setter.
                    if (Percentage > 1.0)
                    {
                        SliderRect = SliderRect.SetCenter(new Point(MainRect.Right, SliderRect.Center.Y));
                    }
                    if (Percentage < 0.0)
                    {
                        SliderRect = SliderRect.SetCenter(new Point(MainRect.Left, SliderRect.Center.Y));
                    }

                    MyValue = Percentage;
                    if (Math.Abs(OldValue - MyValue) > 0.0001f)
                    {
                        // Time is added only on frames where the value moved, so a sound plays
                        // after about 0.1 s of continuous dragging.
                        TimeSinceSound += in_GameTime.GetElapsedSeconds();
                        if (TimeSinceSound > 0.1f)
                        {
                            HazzahGame.GameAudioManager.PlaySound(SoundEffects.UI_ONCLICK, 1.0f
                                                                    , HazzahMath.Rand.NextFloat(-0.5F, 0.5F), 1);
                            TimeSinceSound = 0;
                        }
                    }
                }
            }

            // Shrinks the bar to the filled fraction and crops the texture's source by the same
            // fraction, so the image is cut rather than squashed.
            MainRect.Width = (int)(MainRect.Width * MyValue);
            g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, MainRect, new Rectangle(0, 0, (int)(ButtontextImageSize.X * MyValue), ButtontextImageSize.Y), new Color(255, 255, 255, 255), 0);

            g_Camera2D.RenderTextCenteredVertical(MyValue.ToDecimalPlace(1).ToString(), MainRect.GetCenterLeft().ToVector2() + new Vector2(20, 3) * GetScreenScaleVS800by480(), 1.25f * GetScreenScaleVS800by480().X, Color.White);
            g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultSliderButton, SliderRect, new Color(255, 255, 255, 255), 0);
            return Rectangle.Empty;
        }
    }
}
