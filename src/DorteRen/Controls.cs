/*
 * Base class for on-screen controls that open and close, react to the mouse through optional
 * callbacks, and hand their drawing to per-layer render delegates. A control is centered on
 * Position with extent Size, and ResetDestRect turns those into the DestRectangle used for every
 * hit test. Each frame HandleInput runs the close and open predicates. Only while the control is
 * open, it then detects hold, tap, click or release, enter and exit, and drags from the shared
 * g_Controller input state. Update advances OpenTime, which the render calls pass on for timing
 * effects, and opening or closing also registers the rectangle in g_Controller's MenuRects.
 */
using Microsoft.Xna.Framework;
using NORTALOR.MATH;
using Microsoft.Xna.Framework.Input;
using NORTALOR.CONTROLLERS;
using System.Collections.Generic;
using System;

namespace DorteRen
{
    /// <summary>
    /// Receives the control's Title, its DestRectangle, its open flag (passed as in_HasFocus) and
    /// its OpenTime in seconds.
    /// </summary>
    public delegate void ControlRender(String in_WindowTitle, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime);

    public delegate void OnClick();
    public delegate bool OnEvaluateTrue();

    public enum RenderingLayer
    {
        Background,
        Middleground,
        Foreground,
    }
    public abstract class Control
    {
        public String Title = "";

        /// <summary>
        /// Cursor travel in pixels: a move from press to release shorter than this still counts as
        /// a tap, and a held press must move farther than this before dragging starts.
        /// </summary>
        public const float DragDist = 17.0f;

        /// <summary>
        /// Milliseconds the left button must stay held, after a press inside the rectangle, before
        /// OnMouseLeftHold fires.
        /// </summary>
        public const int HoldTimeMS = 600;

        protected bool IsOpen = false;
        protected float OpenTime = 0;

        /// <summary>
        /// Containment result from the previous input pass, compared with the current one so that
        /// OnMouseEnterRect and OnMouseExitRect fire only on the change.
        /// </summary>
        bool PreviouslyContainedTouch = false;

        public Vector2 Position;
        protected Rectangle DestRectangle;

        public Vector2 Size;

        public OnEvaluateTrue OnOpen = null; // Return true to open the dialog

        public OnEvaluateTrue OnClose = null; // Return true to close the dialog
        public OnClick OnDrag = null;
        public OnClick OnMouseExitRect = null;
        public OnClick OnMouseEnterRect = null;
        public OnClick OnTap = null;
        public OnClick OnMouseLeftClick = null;
        public OnClick OnMouseLeftRelease = null;
        public OnClick OnMouseLeftHold = null;

        float HoldTimeLeftMouse = 0;

        public ControlRender OnBackgroundRender = null;
        public ControlRender OnMiddlegroundRender = null;
        public ControlRender OnForegroundRender = null;

        public bool GetIsOpen
        {
            get { return IsOpen; }
        }
        /// <summary>
        /// Opening adds DestRectangle to g_Controller's MenuRects, and closing removes the entry
        /// equal to the current DestRectangle. The add runs on every true assignment, even when the
        /// control is already open.
        /// </summary>
        public bool SetIsOpen
        {
            set
            {
                IsOpen = value;
                if (value)
                {
                    NORTALOR.CONTROLLERS.g_Controller.GET.MenuRects.Add(DestRectangle);
                }
                else
                {
                    g_Controller.GET.MenuRects.Remove(DestRectangle);
                }
            }
        }
        public float GetOpenTime
        {
            get { return OpenTime; }
        }
        public Rectangle GetDestRect
        {
            get { return DestRectangle; }
        }
        public Rectangle SetDestRect
        {
            set { DestRectangle = value; }
        }
        public Control(Vector2 in_CentralPosition, Vector2 in_Size)
        {
            Position = in_CentralPosition;
            Size = in_Size;
            ResetDestRect();
        }

        /// <summary>
        /// After manipulating a control directly, call this to snap rects to the new positions
        /// </summary>
        public void ResetDestRect()
        {
            DestRectangle.X = (int)(Position.X - (Size.X / 2.0f));
            DestRectangle.Y = (int)(Position.Y - (Size.Y / 2.0f));
            DestRectangle.Width = (int)Size.X;
            DestRectangle.Height = (int)Size.Y;
        }

        /// <summary>
        /// Cursor position of the last press that began inside the rectangle; (-1, -1) marks that
        /// no such press is recorded.
        /// </summary>
        Vector2 FirstClick = new Vector2(-1, -1);

        bool IsDragging = false;

        /// <summary>
        /// Do things like open, close, or move
        /// </summary>
        public virtual void HandleInput(GameTime in_GameTime)
        {
            // Stops a control whose OnClose and OnOpen are both true in the same call from
            // reopening right after it closes.
            bool ClosedThisFrame = false;
            if (OnClose != null && GetIsOpen)
            {
                if (OnClose())
                {
                    SetIsOpen = false;
                    ClosedThisFrame = true;
                }
            }
            if (OnOpen != null && OnOpen()
                && GetIsOpen == false && ClosedThisFrame == false)
            {
                SetIsOpen = true;
            }

            // A closed control only evaluates its open predicate: no mouse callbacks, hover
            // tracking or dragging happen until it opens.
            if (GetIsOpen == false)
            {
                return;
            }

            if (ContainsMouse())
            {
                // Hold time accumulates only for presses that began inside the rectangle.
                // ElapsedGameTime.Milliseconds is the whole-millisecond part, so at 16 ms frames
                // the 38th held frame reaches 608 and fires. The counter then restarts at zero, so
                // a longer hold fires again every 600 ms.
                if (OnMouseLeftHold != null
                    && DestRectangle.Contains(FirstClick))
                {
                    if (g_Controller.GET.IsButtonHeld(MouseButton.Left))
                    {
                        HoldTimeLeftMouse += in_GameTime.ElapsedGameTime.Milliseconds;
                        if (HoldTimeLeftMouse >= HoldTimeMS)
                        {
                            OnMouseLeftHold();
                            HoldTimeLeftMouse = 0.0f;
                            return;
                        }
                    }
                    else if (g_Controller.GET.IsButtonReleased(MouseButton.Left))
                    {
                        HoldTimeLeftMouse = 0.0f;
                    }
                }


                // Handle taps
                if (OnTap != null)
                {
                    // MouseStates[0] is the current state, and higher indices are read as older
                    // frames. On a frame where the button is up, the scan walks back through
                    // frames with the button down. At the first one whose older neighbour was up
                    // (the press), OnTap fires if the press and current positions are under
                    // DragDist apart. The next iteration reaches that released state and breaks,
                    // so OnTap fires at most once per call.
                    MouseState CurrentState = g_Controller.GET.MouseStates[0];
                    if (CurrentState.LeftButton == ButtonState.Released)
                    {
                        // The look-back window grows with frame rate: at 60 fps, 60 / 20 = 3 gives
                        // 15 frames, and at 30 fps it gives 13, before CapValue with bounds 4 and
                        // 27. A press held down through the whole window is not a tap.
                        int AssumedFPS = (int)(1.0f / in_GameTime.GetElapsedSeconds());
                        AssumedFPS /= 20;
                        int TapWindow = 12 + AssumedFPS;
                        PeldezaMath.CapValue(ref TapWindow, 4, 27);
                        // Count must exceed TapWindow + 2 so that index TapWindow + 1, the oldest
                        // one read, exists.
                        if (g_Controller.GET.MouseStates.Count > TapWindow + 2)
                        {
                            for (int PrevMouseIndex = 1; PrevMouseIndex < 1 + TapWindow; PrevMouseIndex++)
                            {
                                MouseState PrevState = g_Controller.GET.MouseStates[PrevMouseIndex];
                                if (PrevState.LeftButton == ButtonState.Released)
                                {
                                    break;
                                }
                                if (g_Controller.GET.MouseStates[PrevMouseIndex + 1].LeftButton == ButtonState.Released)
                                {
                                    if (Vector2.Distance(g_Controller.GET.MouseStates[PrevMouseIndex + 1].GetPosition(),
                                        g_Controller.GET.MouseStates[0].GetPosition()) < DragDist)
                                    {
                                        OnTap();
                                    }
                                }
                            }
                        }
                    }
                }

                // A click is checked before a release, and whichever callback runs ends the call.
                if(OnMouseLeftClick != null && g_Controller.GET.IsButtonDown(MouseButton.Left))
                {
                    OnMouseLeftClick();
                    return;
                }
                else if(OnMouseLeftRelease != null && g_Controller.GET.IsButtonReleased(MouseButton.Left))
                {
                    OnMouseLeftRelease();
                    return;
                }
            }
            // Hover tracking runs only while the control is open, so OnMouseExitRect cannot fire
            // for a closed control.
            if (ContainsMouse())
            {
                if (PreviouslyContainedTouch == false
                    && OnMouseEnterRect != null)
                {
                    OnMouseEnterRect();
                }
            }
            else if (PreviouslyContainedTouch
                && OnMouseExitRect != null)
            {
                OnMouseExitRect();
            }
            PreviouslyContainedTouch = ContainsMouse();

            // Drag
            if (IsDragging == false)
            {
                if (g_Controller.GET.IsButtonDown(MouseButton.Left))
                {
                    if (ContainsMouse())
                    {
                        FirstClick = g_Controller.GET.GetCursorPosition();
                    }
                }
                else if (g_Controller.GET.IsButtonHeld(MouseButton.Left)
                    && DestRectangle.Contains(FirstClick)
                    && DestRectangle.Contains(g_Controller.GET.GetCursorPosition())
                    && Vector2.Distance(FirstClick, g_Controller.GET.GetCursorPosition()) > DragDist)
                {
                    IsDragging = true;
                }
            }
            else
            {
                if (g_Controller.GET.IsButtonHeldOrDown(MouseButton.Left) == false)
                {
                    IsDragging = false;
                }
                else if (OnDrag != null)
                {
                    OnDrag();
                }
            }

            // A single-touch screen release ends any drag and clears the recorded press.
            if (g_Controller.GET.IsScreenReleased(TouchCount.One))
            {
                IsDragging = false;
                FirstClick = new Vector2(-1, -1);
            }
        }
        /// <summary>
        /// Cursor coordinates are truncated to whole pixels before the hit test against
        /// DestRectangle.
        /// </summary>
        public bool ContainsMouse()
        {
            return DestRectangle.Contains(new Point((int)g_Controller.GET.GetCursorPosition().X, (int)g_Controller.GET.GetCursorPosition().Y));
        }

        /// <summary>
        /// Do things like fade in and the like.
        /// </summary>
        /// <param name="in_GameTime"></param>
        public virtual void Update(GameTime in_GameTime)
        {
            if (GetIsOpen)
            {
                OpenTime += in_GameTime.GetElapsedSeconds();
            }
            else
            {
                OpenTime = 0;
            }
        }

        /// <summary>
        /// Each layer call does nothing until a renderer is attached for that layer.
        /// </summary>
        public virtual void RenderBackground(GameTime in_GameTime)
        {
            if (OnBackgroundRender != null)
                OnBackgroundRender(Title, DestRectangle, GetIsOpen, GetOpenTime, in_GameTime);
        }
        public virtual void RenderMiddleground(GameTime in_GameTime)
        {
            if (OnMiddlegroundRender != null)
                OnMiddlegroundRender(Title, DestRectangle, GetIsOpen, GetOpenTime, in_GameTime);
        }
        public virtual void RenderForeground(GameTime in_GameTime)
        {
            if (OnForegroundRender != null)
                OnForegroundRender(Title, DestRectangle, GetIsOpen, GetOpenTime, in_GameTime);
        }
        /// <summary>
        /// Assigning replaces any renderer already on that layer; a null renderer turns the layer
        /// off.
        /// </summary>
        public virtual void AttachRendering(ControlRender in_RenderCall, RenderingLayer in_Layer)
        {
            switch (in_Layer)
            {
                case RenderingLayer.Background:
                    OnBackgroundRender = in_RenderCall;
                    break;
                case RenderingLayer.Middleground:
                    OnMiddlegroundRender = in_RenderCall;
                    break;
                case RenderingLayer.Foreground:
                    OnForegroundRender = in_RenderCall;
                    break;
                default:
                    break;
            }
        }
        public void CloseControl()
        {
            SetIsOpen = false;
        }
        public void OpenControl()
        {
            SetIsOpen = true;
        }
        public void ToggleOpenOrClosed()
        {
            SetIsOpen = !GetIsOpen;
        }
    }
}
