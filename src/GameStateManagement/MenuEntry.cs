/*
 * Provides menu entries that draw as text buttons scaled against an 800 by 480 reference screen
 * and raise events when chosen. MenuEntryBase keeps a selection fade that Update moves toward 1 or
 * 0 each frame, and DrawCentered uses it to tint and pulse the text. The Draw overloads and
 * RenderMainButtonPart instead draw a button sprite sized by GetButtonMainRect and return its
 * rectangle for hit testing. SingleBenchmarkOption rebuilds its text from an on/off flag before
 * each update. The two toggle entries draw a label button and a value button side by side, poll
 * the left mouse button inside Draw, and report changes through a callback fired by their value
 * property.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Craft_World;
using Microsoft.Xna.Framework.Content;
using NORTALOR.CONTENT;
using NORTALOR;
using NORTALOR.RENDERING_2D;
using NORTALOR.MATH;
using NORTALOR.CONTROLLERS;
using static NortaLor.Source.PeldezaGame;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// draws the entry as a text button, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntryBase
    {
        #region Fields
        /// <summary>
        /// Ranges from 0 for the deselected look to 1 for the selected look; Update clamps it to
        /// that range.
        /// </summary>
        float SelectionFade;
        public string Text = null;
        public bool Enabled = false;

        /// <summary>
        /// Built from buttonScalex and buttonScaley on each read, so changing either field shows on
        /// the next draw.
        /// </summary>
        public Vector2 buttonScale
        {
            get
            {
                return new Vector2(buttonScalex, buttonScaley);
            }
        }
        public float buttonScalex = 1.1f;
        public float buttonScaley = 1.1f;
        #endregion
        #region Events


        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;
        public event EventHandler<PlayerIndexWithDirectionEventArgs> LeftOrRightSelected;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntryBase(string text)
        {
            Text = text;
        }
        #endregion

        #region Handle Input


        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
       
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex, int entryIndex)
        {
            // Benchmark options pass themselves in the event args; every other entry passes its
            // index in the menu.
            if (this is SingleBenchmarkOption)
            {
                if (Selected != null)
                    Selected(this, new PlayerIndexEventArgs(playerIndex, this as SingleBenchmarkOption));
            }
            else
            {
                if (Selected != null)
                    Selected(this, new PlayerIndexEventArgs(playerIndex, entryIndex));
            }
        }

        protected internal virtual void OnLeftOrRightSelectEntry( PlayerIndex playerIndex, ButtonPressDirection Direction)
        {
            if (LeftOrRightSelected != null)
                LeftOrRightSelected(this, new PlayerIndexWithDirectionEventArgs(playerIndex, Direction));
        }
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime in_GameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)in_GameTime.ElapsedGameTime.TotalSeconds * 4.0f;

            if (isSelected)
                SelectionFade = Math.Min(SelectionFade + fadeSpeed, 1);
            else
                SelectionFade = Math.Max(SelectionFade - fadeSpeed, 0);
        }
        #endregion

        #region Draw


        /// <summary>
        /// Draws this menu entry.
        /// </summary>
        public virtual void DrawCentered(MenuScreen screen, Vector2 position,
                                           bool isSelected, GameTime in_GameTime)
        {
            // An entry with no text draws nothing.
            if (String.IsNullOrEmpty(Text))
                return;
            // Draw text, centered on the middle of each line.
            Color color = Color.White;
            // Gray at fade 0, white at fade 1, halfway between them at 0.5.
            color = Color.Lerp(Color.Gray, Color.White, SelectionFade);

            double time = in_GameTime.TotalGameTime.TotalSeconds;
            // pulsate runs from 0 to 2 with a period of about 1.05 seconds, so a fully selected
            // entry's width swings between 1 and 1.1 times, a deselected one stays at 1, and the
            // height is not scaled.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            Vector2 scale = new Vector2(1 + pulsate * 0.05f * SelectionFade, 1);
            // Keeps the colour but takes the alpha from the screen's transition, so the text fades
            // with the screen.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            g_Camera2D.RenderTextCentered(Text, position, scale * buttonScale, color);
        }
        /// <summary>
        /// Ignores the given X and centres the button across the back buffer; returns the sprite
        /// rectangle for hit testing, or Rectangle.Empty when there is no text.
        /// </summary>
        public virtual Rectangle Draw(MenuScreen screen, Vector2 position,
                                            bool isSelected, GameTime in_GameTime)
        {
            if (String.IsNullOrEmpty(Text))
                return Rectangle.Empty;

            // Draw text, centered on the middle of each line.
            Color color = Color.White;
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);
            position.X = g_EngineConstants.BBWidthDiv2;
            Rectangle Space = GetButtonMainRect();
            Space = Space.SetCenter(position.ToPoint());
            g_Camera2D.RenderSpriteRect( g_ContentLoader.GET.DefaultTextButton, Space, color);

            // Text scale example: on a 1600 by 960 buffer it is 1.1 × 2 × 1.2 = 2.64 on each axis.
            g_Camera2D.RenderTextCentered(Text, position, buttonScale * GetScreenScaleVS800by480() * 1.2f, color);
            return Space;
        }
        /// <summary>
        /// Same as the screen-based Draw but takes the alpha directly, so it works without a
        /// MenuScreen, as the message box uses it with 255.
        /// </summary>
        public virtual Rectangle Draw(byte TransitionAlpha, Vector2 position,
                                            bool isSelected, GameTime in_GameTime)
        {
            if (String.IsNullOrEmpty(Text))
                return Rectangle.Empty;

            // Draw text, centered on the middle of each line.
            Color color = Color.White;
            color = new Color(color.R, color.G, color.B, TransitionAlpha);
            position.X = g_EngineConstants.BBWidthDiv2;
            Rectangle Space = GetButtonMainRect();
            Space = Space.SetCenter(position.ToPoint());
            g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, Space, color);

            g_Camera2D.RenderTextCentered(Text, position, buttonScale * GetScreenScaleVS800by480()* 1.2f, color);
            return Space;
        }

        /// <summary>
        /// Unlike Draw, this keeps the caller's X. A selected entry is tinted (200,170,170). With
        /// in_RenderText false it draws BigTextButton and no text, but the returned rectangle is
        /// still sized from DefaultTextButton.
        /// </summary>
        public Rectangle RenderMainButtonPart(MenuScreen screen, Vector2 position, bool isSelected, GameTime in_GameTime , bool in_RenderText)
        {

            Color color = Color.White;
            if( isSelected)
                color = new Color(200, 170,170,255);
                
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);
            Rectangle Space = GetButtonMainRect();
            Space = Space.SetCenter(position.ToPoint());

            if(in_RenderText)
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, Space, color);
            else
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.BigTextButton, Space, color);

            if(in_RenderText)
                g_Camera2D.RenderTextCentered(Text, position, buttonScale * GetScreenScaleVS800by480()* 1.2f, color);
            return Space;
        }
        #endregion

        /// <summary>
        /// Returns only a size at (0,0); callers place it with SetCenter. A 200 by 60 sprite at
        /// scale 1.1 on an 800 by 480 buffer gives 209 by 56, since 56.1 is truncated.
        /// </summary>
        public Rectangle GetButtonMainRect()
        {
            Vector2 ButtonScale = new Vector2(buttonScalex * 0.95f * g_ContentLoader.GET.DefaultTextButton.Width, buttonScaley * 0.85f *g_ContentLoader.GET.DefaultTextButton.Height);
            ButtonScale *= GetScreenScaleVS800by480();
            return new Rectangle(0, 0, (int)ButtonScale.X , (int)ButtonScale.Y);
        }
        /// <summary>
        /// Ratio of the back buffer to 800 by 480; a 1280 by 720 buffer gives (1.6, 1.5).
        /// </summary>
        public static Vector2 GetScreenScaleVS800by480()
        {
            return new Vector2(g_EngineConstants.BBWidth / 800f, g_EngineConstants.BBHeight / 480f);
        }

        /// <summary>
        /// Two font line spacings times the vertical scale, rounded before the screen scale and
        /// then truncated; line spacing 20 at scale 1.1 gives 44, and at screen scale 1.5 that is
        /// 66.
        /// </summary>
        public virtual int GetHeight()
        {
            return (int)(Math.Round(g_ContentLoader.GET.DefaultFont.LineSpacing * buttonScaley * 2) * GetScreenScaleVS800by480().Y);
        }
        public virtual int GetWidth()
        {
            // The measured text width is rounded first, then scaled and truncated.
            return (int)(Math.Round(g_ContentLoader.GET.DefaultFont.MeasureString(Text).X) * buttonScalex * GetScreenScaleVS800by480().X);
        }
    }
    /// <summary>
    /// Its Enabled field hides the base field of the same name, so code holding a MenuEntryBase
    /// reference reads the base field, not this one.
    /// </summary>
    public class SingleBenchmarkOption : MenuEntryBase
    {
        public bool Enabled;
        public string Name;
        public Type ScreenToWorkWith;
        /// <summary>
        /// The name also becomes the initial Text until the first Update rewrites it.
        /// </summary>
        public SingleBenchmarkOption(bool in_Enabled, string in_Name, Type in_Type) : base(in_Name)
        {
            Enabled = in_Enabled;
            Name = in_Name;
            ScreenToWorkWith = in_Type;
        }

        public override void Update(MenuScreen screen, bool isSelected, GameTime in_GameTime)
        {
            // Text is rebuilt every update as the name followed by ": ON" or ": OFF", so edits to
            // Enabled show on the next frame.
            if (Enabled)
                Text = Name + ": ON";
            else
                Text = Name + ": OFF";

            base.Update(screen, isSelected, in_GameTime);
        }
    }
    public class MenuEntryToggleButton : MenuEntryBase
    {
        /// <summary>
        /// Called every frame in Update, before the fade step.
        /// </summary>
        public UpdateDataSetBool OnUpdate;
        public ReturnDataSetBool OnChange;

        private bool internalValue;
        public bool MyValue
        {
            get { return internalValue; }
            // Every assignment fires OnChange, including one that stores the same value.
            set
            {
                internalValue = value;

                if (OnChange != null)
                    OnChange(value);
            }
        }
        
        public MenuEntryToggleButton(string text)
            : base(text)
        {

        }

        public override void Update(MenuScreen screen, bool isSelected, GameTime in_GameTime)
        {
            if (OnUpdate != null)
                OnUpdate();

            base.Update(screen, isSelected, in_GameTime);
        }

        /// <summary>
        /// The label button is placed left of the centre point and the value button right of it,
        /// each 3% of the screen width from centre; position.Y minus half the back-buffer height is
        /// added to the centre point's Y.
        /// </summary>
        public override Rectangle Draw(MenuScreen screen, Vector2 position,
                                            bool isSelected, GameTime in_GameTime)
        {
            Vector2 BasePointToUseToFitWithProperPositioned = PeldezaMath.GetScreenCoord(0.5f, 0.5f);
            float Offset = PeldezaMath.GetScreenCoord(0.03f, 0).X;
            Rectangle SpaceUp = GetButtonMainRect();
            SpaceUp = SpaceUp.SetCenter((BasePointToUseToFitWithProperPositioned + new Vector2(Offset + (SpaceUp.Width / 2f), position.Y - NORTALOR.g_EngineConstants.BBHeightDiv2)).ToPoint());
            RenderMainButtonPart(screen, BasePointToUseToFitWithProperPositioned + new Vector2(-Offset - (SpaceUp.Width / 2f), position.Y - NORTALOR.g_EngineConstants.BBHeightDiv2), isSelected, in_GameTime,true);

            // The click is polled in Draw, so the value flips on each drawn frame where
            // IsButtonDown is true over the value button; a select sound plays with a random pitch
            // between -0.5 and 0.5.
            if (g_Controller.GET.IsButtonDown(MouseButton.Left) && SpaceUp.Contains(g_Controller.GET.MousePositionOnScreen) )
            {
                MyValue = !MyValue;
                GameAudioManager.PlaySound(SoundEffects.SelectSound, 0.4f, PeldezaMath.Rand.NextFloat(-0.5f, 0.5f));
            }
            g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, SpaceUp, new Color(255, 255, 255, 255));
            g_Camera2D.RenderTextCenteredVertical(MyValue ? "Yes" : "No", SpaceUp.GetCenterLeft().ToVector2() + new Vector2(20, 3) * GetScreenScaleVS800by480(), 1.25f * GetScreenScaleVS800by480().X, Color.White);

            // Callers get an empty rectangle, so hit testing for this entry happens only inside
            // Draw.
            return Rectangle.Empty;
        }
    }
    public class MenuEntryToggleEnum : MenuEntryBase
    {
        public UpdateDataSetEnum OnUpdate;
        public ReturnDataSetEnum OnChange;

        /// <summary>
        /// Equals the number of values; the setter wraps against it.
        /// </summary>
        public int MaxEnumValue;
        public Enum[] Values;
        private int internalValue;
        public int MyValue
        {
            get { return internalValue; }
            set
            {
                internalValue = value;
                // Values at or past the count wrap to 0: with three values, 2 + 1 = 3 becomes 0. A
                // negative value is stored as given.
                if (internalValue >= MaxEnumValue)
                    internalValue = 0;

                if(OnChange != null)
                    OnChange( Values[internalValue]);
            }
        }
        public MenuEntryToggleEnum(string text, Enum[] in_Values)
            : base (text)
        {
            MaxEnumValue = in_Values.Length;
            Values = in_Values;
        }

        public override void Update(MenuScreen screen, bool isSelected, GameTime in_GameTime)
        {
            if (OnUpdate != null)
                OnUpdate();

            base.Update(screen, isSelected, in_GameTime);
        }
        public override Rectangle Draw(MenuScreen screen, Vector2 position,
                                            bool isSelected, GameTime in_GameTime)
        {
            Vector2 BasePointToUseToFitWithProperPositioned = PeldezaMath.GetScreenCoord(0.5f, 0.5f);
            float Offset = PeldezaMath.GetScreenCoord(0.03f, 0).X;
            Rectangle SpaceUp = GetButtonMainRect();
            SpaceUp = SpaceUp.SetCenter((BasePointToUseToFitWithProperPositioned + new Vector2(Offset + (SpaceUp.Width / 2f), position.Y - NORTALOR.g_EngineConstants.BBHeightDiv2)).ToPoint());
            RenderMainButtonPart(screen, BasePointToUseToFitWithProperPositioned + new Vector2(-Offset - (SpaceUp.Width / 2f), position.Y - NORTALOR.g_EngineConstants.BBHeightDiv2), isSelected, in_GameTime, true);

            // Enabled starts false in the base class, so the value is drawn greyed at
            // (120,120,120) and clicks are ignored until a caller sets it to true.
            if (Enabled)
            {
                if (g_Controller.GET.IsButtonDown(MouseButton.Left) && SpaceUp.Contains(g_Controller.GET.MousePositionOnScreen) )
                {
                    // The increment goes through the setter, so it wraps and fires OnChange with
                    // the new enum value.
                    MyValue++;
                    GameAudioManager.PlaySound(SoundEffects.SelectSound, 0.4f, PeldezaMath.Rand.NextFloat(-0.5f, 0.5f));
                }
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, SpaceUp, new Color(255, 255, 255, 255));
                g_Camera2D.RenderTextCenteredVertical(Values[MyValue].ToString(), SpaceUp.GetCenterLeft().ToVector2() + new Vector2(20, 3) * GetScreenScaleVS800by480(), 1.25f * GetScreenScaleVS800by480().X, new Color(255, 255, 255, 255));
            }
            else
            {
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.DefaultTextButton, SpaceUp, new Color(120, 120, 120, 255));
                g_Camera2D.RenderTextCenteredVertical(Values[MyValue].ToString(), SpaceUp.GetCenterLeft().ToVector2() + new Vector2(20, 3) * GetScreenScaleVS800by480(), 1.25f * GetScreenScaleVS800by480().X, new Color(120, 120, 120, 255));
            }
            return Rectangle.Empty;
        }

    }
}
