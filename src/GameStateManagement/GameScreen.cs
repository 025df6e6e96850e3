using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// It transitions on and off, and is removed by the g_ScreenManager once it has exited.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        /// <summary>
        /// Set on every Update and read by IsActive.
        /// </summary>
        bool OtherScreenHasFocus;

        Texture2D backgroundImage;

        #endregion

        #region Properties

        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// From zero (fully on, no transition) to one (fully off).
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1;

        /// <summary>
        /// From 255 (fully on) to 0 (fully off).
        /// </summary>
        public byte TransitionAlpha
        {
            // A position of 0.5 gives 255 - 127.5, which the cast takes down to 127.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// How far the screen slides out during a transition.
        /// </summary>
        public float CurrentTransitionOffset
        {
            // Squared so the slide starts slowly: a position of 0.5 gives 0.25.
            get { return (float)Math.Pow(TransitionPosition, 2); }
        }

        public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;

        /// <summary>
        /// True once ExitScreen has been called: the screen transitions off, then is removed.
        /// </summary>
        public bool IsExiting { get; set; }

        /// <summary>
        /// False while transitioning off or hidden, so an exiting screen is never active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !OtherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn ||
                        ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// The screen loaded when this one is removed (null for none).
        /// </summary>
        public Type ScreenToQuitTo { get; protected set; }

        public bool UserDidQuit;
        public string MenuTitle;
        public bool ScreenSleeping;
        public bool IsForceExiting;

        /// <summary>
        /// The most recent background image given to any screen.
        /// </summary>
        public static Texture2D BackgroundImage1;

        public Texture2D BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                backgroundImage = value;
                // Every screen's setter overwrites this shared static.
                BackgroundImage1 = value;
            }
        }

        #endregion

        #region Initialization

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the transitions; unlike HandleInput, this is called whether or not the screen has focus.
        /// </summary>
        public virtual void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            OtherScreenHasFocus = otherScreenHasFocus;

            // Exiting wins over being covered. The screen is removed on the update where its off
            // transition reaches 1.
            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(in_GameTime, TransitionOffTime, 1))
                {
                    g_ScreenManager.GET.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // A covered screen slides off and stays Hidden at 1. Once uncovered, it comes back
                // through TransitionOn.
                if (UpdateTransition(in_GameTime, TransitionOffTime, 1))
                    ScreenState = ScreenState.TransitionOff;
                else
                    ScreenState = ScreenState.Hidden;
            }
            else
            {
                if (UpdateTransition(in_GameTime, TransitionOnTime, -1))
                    ScreenState = ScreenState.TransitionOn;
                else
                    ScreenState = ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position; returns false when the transition is done.
        /// </summary>
        bool UpdateTransition(GameTime in_GameTime, TimeSpan in_Time, int in_Direction)
        {
            float transitionDelta;

            // A zero duration finishes the transition in one update. Otherwise each step is the
            // frame's share of the duration: 16 ms frames over 500 ms move 0.032 each and finish
            // in 32 updates.
            if (in_Time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(in_GameTime.ElapsedGameTime.TotalMilliseconds / in_Time.TotalMilliseconds);

            TransitionPosition += transitionDelta * in_Direction;

            if (((in_Direction < 0) && (TransitionPosition <= 0)) ||
                ((in_Direction > 0) && (TransitionPosition >= 1)))
            {
                // Clamped only once past the end, so the last step's overshoot is dropped.
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        public virtual void HandleInput(GameTime in_GameTime) { }

        public virtual void PreDraw(GameTime in_GameTime) { }

        public virtual void Draw(GameTime in_GameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tells the screen to go away: at once when it has no off-transition, otherwise once the transition is over.
        /// </summary>
        public void ExitScreen()
        {
            // With no off time IsExiting is never set, and the screen goes at once.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                g_ScreenManager.GET.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }

        #endregion
    }
}
