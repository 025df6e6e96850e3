/*
 * Holds the one shared list of menu windows and drives it each frame: input, update and the three
 * render layers go to every window in list order. Update also derives whether any open window
 * takes the mouse or pauses the game, which callers read through GetWindowMouseFocus and
 * GetWindowGameFocus. Windows join the list by constructing themselves. The remaining queries
 * close or test windows by focus type or by cursor position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NORTALOR.CONTROLLERS;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.RENDERING_2D;
using DorteRen.Windows;
using NortaLor.Source;

namespace DorteRen
{
    public class MenuManager
    {
        /// <summary>
        /// Instance that every MenuWindow constructor adds its window to.
        /// </summary>
        public static MenuManager GET = new MenuManager();

        public const float SafeAreaX = 1.0f; // Percent of screen button region will be defined as
        public const float SafeAreaY = 1.0f; // Percent of screen button region will be defined as

        /// <summary>
        /// Read by the MenuWindow constructors and by LoadContent, so changes apply only to windows
        /// built and layouts computed afterwards.
        /// </summary>
        public static Vector2 ButtonSize = new Vector2(70, 70);
        public static float ButtonMargin = 0.0f; // Pixels

        public List<MenuWindow> GameWindows = new List<MenuWindow>();

        public Vector2 LeftWindowSize = Vector2.Zero;
        public Vector2 RightWindowSize = Vector2.Zero;

        public Vector2 LeftSideWindowPosition = Vector2.Zero;
        public Vector2 RightSideWindowPosition = Vector2.Zero;

        private bool WindowHasGameFocus = false;
        private bool WindowHasMouseFocus = false;

        public bool GetWindowMouseFocus { get { return WindowHasMouseFocus; } }
        public bool GetWindowGameFocus { get { return WindowHasGameFocus; } }

        /// <summary>
        /// Fits two side panels between button-wide strips. With a 1280 by 720 screen and 70-pixel
        /// buttons, RemainingX is 1140 and each panel is 570 by 580, both centered at Y 360. The
        /// left panel is centered at X 355 and the right at X 925, so they span 70 to 640 and 640
        /// to 1210.
        /// </summary>
        public void LoadContent()
        {
            Vector2 CameraSize = new Vector2(g_Camera2D.ScreenWidth, g_Camera2D.ScreenHeight);

            float RemainingX = CameraSize.X - (ButtonSize.X * 2);

            LeftWindowSize.X = RemainingX / 2;
            RightWindowSize.X = RemainingX / 2;

            LeftWindowSize.Y = CameraSize.Y - (2 * ButtonSize.Y);
            RightWindowSize.Y = CameraSize.Y - (2 * ButtonSize.Y);

            LeftSideWindowPosition.Y = CameraSize.Y / 2;
            RightSideWindowPosition.Y = CameraSize.Y / 2;

            LeftSideWindowPosition.X = ButtonSize.X + (LeftWindowSize.X / 2);
            RightSideWindowPosition.X = CameraSize.X - ButtonSize.X - (RightWindowSize.X / 2);
        }

        public void HandleInput(GameTime in_GameTime)
        {
            // No window sees input while the debug command line has focus.
            if(PeldezaGame.GameDebug != null && PeldezaGame.GameDebug.DebugCommandUI.Focused)
            {
                return;
            }
            // Count is re-read on every pass because a window's handler can change the list.
            for (int i = 0; i < GameWindows.Count; i++)
            {
                GameWindows[i].HandleInput(in_GameTime);

                // A click outside the window is a loss of focus (a click can also have emptied GameWindows: the pause window's Exit)
                if (i < GameWindows.Count && GameWindows[i].GetFocusType == WindowFocusType.SelfCollapseOnLossOfFocus && GameWindows[i].GetIsOpen
                    && g_Controller.GET.IsButtonDown(MouseButton.Left) && GameWindows[i].ContainsMouse() == false)
                {
                    GameWindows[i].CloseControl();
                }
            }
        }

        public void Update(GameTime in_GameTime)
        {
            // Both flags are rebuilt from scratch on each call, so they go back to false once no
            // qualifying window is open. TakeMouse sets only the mouse flag, PauseGame only the
            // game flag, Passive neither, and every other type sets both.
            WindowHasMouseFocus = false;
            WindowHasGameFocus = false;
            for (int i = 0; i < GameWindows.Count; i++)
            {
                GameWindows[i].Update(in_GameTime);

                if (GameWindows[i].GetIsOpen)
                {
                    if (GameWindows[i].GetFocusType == WindowFocusType.TakeMouse)
                    {
                        WindowHasMouseFocus = true;
                    }
                    else if (GameWindows[i].GetFocusType == WindowFocusType.PauseGame)
                    {
                        WindowHasGameFocus = true;
                    }
                    else if (GameWindows[i].GetFocusType != WindowFocusType.Passive)
                    {
                        WindowHasMouseFocus = true;
                        WindowHasGameFocus = true;
                    }
                }
            }
        }

        /// <summary>
        /// Windows draw in list order within each layer, and each MenuWindow skips itself while
        /// closed.
        /// </summary>
        public void RenderForeground(GameTime in_GameTime)
        {
            for (int i = 0; i < GameWindows.Count; i++)
            {
                GameWindows[i].RenderForeground(in_GameTime);
            }
        }
        public void RenderMiddleground(GameTime in_GameTime)
        {
            for (int i = 0; i < GameWindows.Count; i++)
            {
                GameWindows[i].RenderMiddleground(in_GameTime);
            }
        }
        public void RenderBackground(GameTime in_GameTime)
        {
            for (int i = 0; i < GameWindows.Count; i++)
            {
                GameWindows[i].RenderBackground(in_GameTime);
            }
        }

        /// <summary>
        /// Closes each open window whose type matches any argument; with no arguments nothing
        /// closes.
        /// </summary>
        public void CloseAllWindows(params WindowFocusType[] in_FocusTypes)
        {
            for (int i = 0; i < GameWindows.Count; i++)
            {
                if (GameWindows[i].GetIsOpen)
                {
                    for (int j = 0; j < in_FocusTypes.Length; j++)
                    {
                        if (GameWindows[i].GetFocusType == in_FocusTypes[j])
                        {
                            GameWindows[i].CloseControl();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True if any open window has one of the given types; false when no arguments are given.
        /// </summary>
        public bool AnyWindowHasOpen(params WindowFocusType[] in_FocusTypes)
        {
            for (int i = 0; i < GameWindows.Count; i++)
            {
                if (GameWindows[i].GetIsOpen)
                {
                    for (int j = 0; j < in_FocusTypes.Length; j++)
                    {
                        if (GameWindows[i].GetFocusType == in_FocusTypes[j])
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses each window's containment flag, cached during its last HandleInput while open, not
        /// the live cursor.
        /// </summary>
        public bool IsMouseWithinAnyWindow()
        {
            for (int i = 0; i < GameWindows.Count; i++)
            {
                if (GameWindows[i].GetIsOpen 
                    && GameWindows[i].GetContainsMouse)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// First rules out the case where no open window reported the cursor. It then hit-tests the
        /// grid buttons and then the list buttons of open windows against the live cursor.
        /// </summary>
        public bool IsMouseWithinAnyButtonOnAnyWindow()
        {
            if(!IsMouseWithinAnyWindow())
            {
                return false;
            }
            for (int i = 0; i < GameWindows.Count; i++)
            {
                for (int j = 0; j < GameWindows[i].GetArraySize.X; j++)
                {
                    for (int k = 0; k < GameWindows[i].GetArraySize.Y; k++)
                    {
                        if (GameWindows[i].GetIsOpen && GameWindows[i].ButtonArray[j, k].ContainsMouse())
                        {
                            return true;
                        }
                    }
                }
            }
            for (int i = 0; i < GameWindows.Count; i++)
            {
                for (int j = 0; j < GameWindows[i].ButtonList.Count; j++)
                {
                   if (GameWindows[i].GetIsOpen && GameWindows[i].ButtonList[j].ContainsMouse())
                   {
                       return true;
                   }
                }
            }
            return false;
        }
    }
}
