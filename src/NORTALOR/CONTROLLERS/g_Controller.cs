using System;
using System.Collections.Generic;
using DorteRen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NORTALOR.CONTROLLERS
{
    /// <summary>
    /// Reads the keyboard, mouse and pad once a frame (Update, called by the host).
    /// Down = pressed this frame, Held = pressed this frame and the last, Released = let go this frame.
    /// A desktop without a pad gets keys (and the mouse) for the pad's buttons and sticks:
    /// left stick = W/A/S/D; right stick = mouse movement while the mouse is captured.
    /// The mouse is captured (held at the screen centre, under the crosshair) while the game reads the right stick
    /// each frame (first person play) and Left Alt is not held, and free otherwise (menus, open windows, books, console),
    /// so the HUD's buttons can be clicked while Left Alt is held.
    /// WorldTouchScreen = where a mouse button is held: the centre while captured, else the cursor outside the MenuRects.
    /// </summary>
    public class g_Controller
    {
        public static g_Controller GET = new g_Controller();

        /// <summary>
        /// Index 0 is this frame and 1 the last; the mouse Down, Held and Released checks read
        /// both, so this must stay at least 2.
        /// </summary>
        public const int MouseStatesKept = 60;
        // Radians of camera turn per pixel of mouse movement (before the look sensitivity setting)
        public const float MouseLookRadiansPerPixel = 0.004f;

        // Newest first
        public List<MouseState> MouseStates = new List<MouseState>();
        // Parts of the screen the UI covers: touches there are not world touches
        public List<Rectangle> MenuRects = new List<Rectangle>();
        public bool InvertRightY = false;
        public Vector2 MousePositionOnScreen = Vector2.Zero;
        // Where the world is being touched, (-1,-1) = not touched
        public Vector2 WorldTouchScreen = new Vector2(-1, -1);

        private KeyboardState CurrentKeys, PreviousKeys;
        private GamePadState CurrentPad, PreviousPad;

        private Vector2 MouseLookStick = Vector2.Zero;
        // The host may hide the cursor while this is on
        public bool IsMouseCaptured { get; private set; }
        private bool RightStickReadSinceUpdate = false;

        private readonly List<OnTryInput> TryInputs = new List<OnTryInput>();
        private readonly List<OnDoIfInput> DoIfInputs = new List<OnDoIfInput>();

        private readonly List<char> TypedSinceLastFrame = new List<char>();
        private readonly List<char> TypedThisFrame = new List<char>();

        public g_Controller()
        {
            // Prefilled so MouseStates[1] exists from the first frame; Update inserts one and
            // removes one, so the count never changes.
            for (int i = 0; i < MouseStatesKept; i++)
            {
                MouseStates.Add(new MouseState());
            }
        }

        /// <summary>
        /// Typed text comes from the window's TextInput (see GetKeyboardTyping).
        /// </summary>
        public void Startup(GameWindow in_Window)
        {
            // Characters arrive between Updates and wait in TypedSinceLastFrame; Update moves them
            // to TypedThisFrame, so every reader in one frame sees the same text.
            in_Window.TextInput += (in_Sender, in_Args) => TypedSinceLastFrame.Add(in_Args.Character);
        }

        #region Update
        public void Update(GameTime in_GameTime)
        {
            // Previous takes the old current before the new read, so Down and Held compare
            // consecutive Updates. A second Update in one frame would end every press after one
            // call.
            PreviousKeys = CurrentKeys;
            CurrentKeys = Keyboard.GetState();
            PreviousPad = CurrentPad;
            CurrentPad = GamePad.GetState(g_EngineConstants.ControllingPlayer);

            MouseState Mouse_ = Mouse.GetState();
            MouseStates.Insert(0, Mouse_);
            MouseStates.RemoveAt(MouseStates.Count - 1);
            MousePositionOnScreen = new Vector2(Mouse_.X, Mouse_.Y);

            // Must run before the world touch below: while captured it sets MousePositionOnScreen
            // to the centre, which becomes the touch point.
            UpdateMouseCapture(Mouse_, (float)in_GameTime.ElapsedGameTime.TotalSeconds);

            WorldTouchScreen = new Vector2(-1, -1);
            if (Mouse_.LeftButton == ButtonState.Pressed || Mouse_.RightButton == ButtonState.Pressed)
            {
                // While captured, MenuRects are ignored and every click is a world touch.
                if (IsMouseCaptured || IsOverMenu(Mouse_.Position) == false)
                {
                    WorldTouchScreen = MousePositionOnScreen;
                }
            }

            TypedThisFrame.Clear();
            TypedThisFrame.AddRange(TypedSinceLastFrame);
            TypedSinceLastFrame.Clear();

            // The events may add or clear events while they run
            OnTryInput[] Tries = TryInputs.ToArray();
            // Index i of Tries pairs with index i of Does. Events added during this loop first run
            // next frame; events cleared during it still run this frame.
            OnDoIfInput[] Does = DoIfInputs.ToArray();
            for (int i = 0; i < Tries.Length; i++)
            {
                if (Tries[i]())
                {
                    Does[i]();
                }
            }
        }

        /// <summary>
        /// While captured the cursor is put back at the centre each frame and its movement turns the right stick,
        /// scaled so the camera turns MouseLookRadiansPerPixel per pixel whatever the frame rate.
        /// </summary>
        private void UpdateMouseCapture(MouseState in_Mouse, float in_Seconds)
        {
            bool WasCaptured = IsMouseCaptured;
            // Capture follows whether the right stick was read since the last Update, so it lags
            // one frame behind the game starting or stopping reading it.
            IsMouseCaptured = RightStickReadSinceUpdate && CurrentKeys.IsKeyUp(Keys.LeftAlt);
            RightStickReadSinceUpdate = false;
            // Zeroed so a free or unmoved mouse adds nothing to the right stick.
            MouseLookStick = Vector2.Zero;
            if (IsMouseCaptured == false)
            {
                return;
            }

            Point Center = new Point(g_EngineConstants.BBWidthDiv2, g_EngineConstants.BBHeightDiv2);
            Point Delta = in_Mouse.Position - Center;
            MousePositionOnScreen = Center.ToVector2();
            // No SetPosition when the cursor is already at the centre.
            if (Delta == Point.Zero)
            {
                return;
            }
            Mouse.SetPosition(Center.X, Center.Y);
            if (WasCaptured == false)
            {
                // Where the free cursor was is no movement
                return;
            }
            // A zero elapsed time would divide by zero; a 1/60 s frame is assumed instead.
            if (in_Seconds <= 0)
            {
                in_Seconds = 1f / 60f;
            }
            // The camera turns 3 * stick^2 * seconds
            MouseLookStick.X = Math.Sign(Delta.X) * (float)Math.Sqrt(Math.Abs(Delta.X) * MouseLookRadiansPerPixel / (3f * in_Seconds));
            // Negated because screen Y grows down while stick up is +Y.
            MouseLookStick.Y = -Math.Sign(Delta.Y) * (float)Math.Sqrt(Math.Abs(Delta.Y) * MouseLookRadiansPerPixel / (3f * in_Seconds));
        }

        private bool IsOverMenu(Point in_Position)
        {
            foreach (Rectangle Rect in MenuRects)
            {
                if (Rect.Contains(in_Position))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Keys
        public bool IsKeyDown(Keys in_Key)
        {
            return CurrentKeys.IsKeyDown(in_Key) && PreviousKeys.IsKeyUp(in_Key);
        }

        public bool IsKeyHeld(Keys in_Key)
        {
            return CurrentKeys.IsKeyDown(in_Key) && PreviousKeys.IsKeyDown(in_Key);
        }

        /// <summary>
        /// Appends what was typed this frame to in_Text; backspace removes the last character.
        /// </summary>
        public void GetKeyboardTyping(ref string in_Text)
        {
            // A null string is treated as empty.
            if (in_Text == null)
            {
                in_Text = "";
            }
            foreach (char Typed in TypedThisFrame)
            {
                // Backspace on empty text is ignored.
                if (Typed == '\b')
                {
                    if (in_Text.Length > 0)
                    {
                        in_Text = in_Text.Substring(0, in_Text.Length - 1);
                    }
                }
                else if (char.IsControl(Typed) == false)
                {
                    // Only non-control characters are appended; Enter, Tab and Escape add nothing.
                    in_Text += Typed;
                }
            }
        }
        #endregion

        #region Pad Buttons
        /// <summary>
        /// A pad button, or the desktop key standing for it.
        /// </summary>
        private static bool IsPressed(Button in_Button, KeyboardState in_Keys, GamePadState in_Pad)
        {
            // One key can stand for several buttons (Escape, Enter, pad A), and one press answers
            // all of them. Keys A and D also move LeftThumbStick, and LeftControl also drives
            // LeftTrigger.
            switch (in_Button)
            {
                case Button.A: return in_Pad.IsButtonDown(Buttons.A) || in_Keys.IsKeyDown(Keys.Space);
                case Button.B: return in_Pad.IsButtonDown(Buttons.B) || in_Keys.IsKeyDown(Keys.Back);
                case Button.Back: return in_Pad.IsButtonDown(Buttons.Back) || in_Keys.IsKeyDown(Keys.Escape);
                case Button.MenuRight: return in_Pad.IsButtonDown(Buttons.Start) || in_Keys.IsKeyDown(Keys.Escape);
                case Button.Action: return in_Pad.IsButtonDown(Buttons.A) || in_Keys.IsKeyDown(Keys.Enter);
                case Button.Enter: return in_Pad.IsButtonDown(Buttons.A) || in_Keys.IsKeyDown(Keys.Enter);
                case Button.DPadUp: return in_Pad.IsButtonDown(Buttons.DPadUp) || in_Keys.IsKeyDown(Keys.Up);
                case Button.DPadDown: return in_Pad.IsButtonDown(Buttons.DPadDown) || in_Keys.IsKeyDown(Keys.Down);
                case Button.DpadLeft: return in_Pad.IsButtonDown(Buttons.DPadLeft) || in_Keys.IsKeyDown(Keys.Left);
                case Button.DpadRight: return in_Pad.IsButtonDown(Buttons.DPadRight) || in_Keys.IsKeyDown(Keys.Right);
                case Button.Left: return in_Pad.IsButtonDown(Buttons.LeftThumbstickLeft) || in_Keys.IsKeyDown(Keys.A);
                case Button.Right: return in_Pad.IsButtonDown(Buttons.LeftThumbstickRight) || in_Keys.IsKeyDown(Keys.D);
                case Button.LeftShoulder: return in_Pad.IsButtonDown(Buttons.LeftShoulder) || in_Keys.IsKeyDown(Keys.Q);
                case Button.RightShoulder: return in_Pad.IsButtonDown(Buttons.RightShoulder) || in_Keys.IsKeyDown(Keys.E);
                case Button.LeftTrigger: return in_Pad.IsButtonDown(Buttons.LeftTrigger) || in_Keys.IsKeyDown(Keys.LeftControl);
                case Button.RightTrigger: return in_Pad.IsButtonDown(Buttons.RightTrigger) || in_Keys.IsKeyDown(Keys.RightControl);
            }
            // An unlisted value is never pressed.
            return false;
        }

        public bool IsButtonDown(Button in_Button)
        {
            // Pad and key count as one button: pressing one while the other is already held is not
            // a new Down.
            return IsPressed(in_Button, CurrentKeys, CurrentPad) && !IsPressed(in_Button, PreviousKeys, PreviousPad);
        }

        public bool IsButtonHeld(Button in_Button)
        {
            return IsPressed(in_Button, CurrentKeys, CurrentPad) && IsPressed(in_Button, PreviousKeys, PreviousPad);
        }

        public bool IsButtonHeldOrDown(Button in_Button)
        {
            return IsPressed(in_Button, CurrentKeys, CurrentPad);
        }

        public bool IsButtonReleased(Button in_Button)
        {
            return !IsPressed(in_Button, CurrentKeys, CurrentPad) && IsPressed(in_Button, PreviousKeys, PreviousPad);
        }
        #endregion

        #region Mouse Buttons
        private static bool IsPressed(MouseButton in_Button, MouseState in_Mouse)
        {
            if (in_Button == MouseButton.Right)
            {
                return in_Mouse.RightButton == ButtonState.Pressed;
            }
            return in_Mouse.LeftButton == ButtonState.Pressed;
        }

        public bool IsButtonDown(MouseButton in_Button)
        {
            // Only Update fills MouseStates, so repeated calls in one frame give the same answer.
            return IsPressed(in_Button, MouseStates[0]) && !IsPressed(in_Button, MouseStates[1]);
        }

        public bool IsButtonHeld(MouseButton in_Button)
        {
            return IsPressed(in_Button, MouseStates[0]) && IsPressed(in_Button, MouseStates[1]);
        }

        public bool IsButtonHeldOrDown(MouseButton in_Button)
        {
            return IsPressed(in_Button, MouseStates[0]);
        }

        public bool IsButtonReleased(MouseButton in_Button)
        {
            return !IsPressed(in_Button, MouseStates[0]) && IsPressed(in_Button, MouseStates[1]);
        }

        /// <summary>
        /// On a desktop one finger is the left mouse button.
        /// </summary>
        public bool IsScreenReleased(TouchCount in_Count)
        {
            // in_Count is not read; every count means the left button being let go.
            return IsButtonReleased(MouseButton.Left);
        }

        public Vector2 GetCursorPosition()
        {
            return MousePositionOnScreen;
        }
        #endregion

        #region Game Inputs
        private static bool IsPressed(GameInputType in_Input, KeyboardState in_Keys, GamePadState in_Pad)
        {
            switch (in_Input)
            {
                case GameInputType.MENU_UP:
                    return in_Keys.IsKeyDown(Keys.Up) || in_Pad.IsButtonDown(Buttons.DPadUp) || in_Pad.IsButtonDown(Buttons.LeftThumbstickUp);
                case GameInputType.MENU_DOWN:
                    return in_Keys.IsKeyDown(Keys.Down) || in_Pad.IsButtonDown(Buttons.DPadDown) || in_Pad.IsButtonDown(Buttons.LeftThumbstickDown);
                case GameInputType.MENU_LEFT:
                    // Page keys and shoulders step left and right, unlike Button.DpadLeft and
                    // DpadRight, which use the arrow keys.
                    return in_Keys.IsKeyDown(Keys.PageUp) || in_Pad.IsButtonDown(Buttons.LeftShoulder);
                case GameInputType.MENU_RIGHT:
                    return in_Keys.IsKeyDown(Keys.PageDown) || in_Pad.IsButtonDown(Buttons.RightShoulder);
                case GameInputType.GameInput_PictureModeScreenshotkeydown:
                    return in_Keys.IsKeyDown(Keys.F12);
            }
            return false;
        }

        public bool IsGameInputPressed(GameInputType in_Input)
        {
            // True only on the first frame of the press; IsGameInputHeld covers the frames after.
            return IsPressed(in_Input, CurrentKeys, CurrentPad) && !IsPressed(in_Input, PreviousKeys, PreviousPad);
        }

        public bool IsGameInputHeld(GameInputType in_Input)
        {
            return IsPressed(in_Input, CurrentKeys, CurrentPad) && IsPressed(in_Input, PreviousKeys, PreviousPad);
        }
        #endregion

        #region Sticks and Triggers
        /// <summary>
        /// Pad style: up is +Y.
        /// </summary>
        public Vector2 LeftThumbStick()
        {
            Vector2 Stick = CurrentPad.ThumbSticks.Left;
            if (CurrentKeys.IsKeyDown(Keys.W)) Stick.Y += 1;
            if (CurrentKeys.IsKeyDown(Keys.S)) Stick.Y -= 1;
            if (CurrentKeys.IsKeyDown(Keys.A)) Stick.X -= 1;
            if (CurrentKeys.IsKeyDown(Keys.D)) Stick.X += 1;
            // Clamped per axis, so W plus a full pad push gives 1, not 2, and W with S cancels. W
            // with D gives (1,1), of length 1.41; the result is not normalised.
            return Vector2.Clamp(Stick, -Vector2.One, Vector2.One);
        }

        /// <summary>
        /// in_StickStyle 1 = the touch-stick style the walking code reads: Y grows down the screen, so forward is -Y.
        /// </summary>
        public Vector2 LeftThumbStick(int in_StickStyle)
        {
            Vector2 Stick = LeftThumbStick();
            if (in_StickStyle == 1)
            {
                // Any style other than 1 is returned in pad style.
                Stick.Y = -Stick.Y;
            }
            return Stick;
        }

        /// <summary>
        /// Pad style (up is +Y, flipped by InvertRightY). Reading it captures the mouse for the next frame (see the class summary).
        /// </summary>
        public Vector2 RightThumbStick()
        {
            // Set even if the caller ignores the result: any read this frame captures the mouse at
            // the next Update unless Left Alt is held.
            RightStickReadSinceUpdate = true;
            // Not clamped: fast mouse movement can push either axis past 1.
            Vector2 Stick = CurrentPad.ThumbSticks.Right + MouseLookStick;
            if (InvertRightY)
            {
                Stick.Y = -Stick.Y;
            }
            return Stick;
        }

        public float LeftTrigger()
        {
            // Left Control gives a full pull whatever the pad trigger reads.
            if (CurrentKeys.IsKeyDown(Keys.LeftControl))
            {
                return 1f;
            }
            return CurrentPad.Triggers.Left;
        }
        #endregion

        #region Input Events
        /// <summary>
        /// Each frame, in_Do runs when in_Try answers true.
        /// </summary>
        public void AddInputEvent(OnTryInput in_Try, OnDoIfInput in_Do)
        {
            // Two parallel lists: adding and clearing must touch both, or the indices stop
            // pairing.
            TryInputs.Add(in_Try);
            DoIfInputs.Add(in_Do);
        }

        public void ClearInputEvents()
        {
            TryInputs.Clear();
            DoIfInputs.Clear();
        }
        #endregion
    }
}
