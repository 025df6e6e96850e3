/*
 * A Control that owns a grid of MenuButtons laid out by its constructor plus an open-ended list of
 * extra buttons, and adds itself to MenuManager's window list on construction. While open it
 * passes input and update to its buttons and itself, and draws itself and then its buttons on each
 * layer. While closed it only runs its own open and close checks and draws nothing. Its focus type
 * decides, in MenuManager, whether the open window takes the mouse, pauses the game or collapses
 * on an outside click.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NORTALOR.CONTROLLERS;
using Microsoft.Xna.Framework.Graphics;
using DorteRen.Buttons;

namespace DorteRen.Windows
{
    /// <summary>
    /// MenuManager.Update maps Passive to no focus, TakeMouse to mouse focus, PauseGame to game
    /// focus and every other value to both. MenuManager.HandleInput also closes an open
    /// SelfCollapseOnLossOfFocus window on a left press outside it.
    /// </summary>
    public enum WindowFocusType
    {
        Passive,
        TakeMouse,
        PauseGame,
        Both,                       // takes the mouse and pauses the game
        Modal,                      // takes the mouse and pauses the game
        Full,                       // takes the mouse and pauses the game
        SelfCollapseOnLossOfFocus,  // as Both, and closes on a click outside it
        MAX_TYPES,
    }
    public class MenuWindow : Control
    {
        /// <summary>
        /// Indexed [column, row], sized by the horizontal and vertical button counts.
        /// </summary>
        public MenuButton[,] ButtonArray;
        /// <summary>
        /// Extra buttons placed by other code. They are handled, updated and drawn with the grid,
        /// but the three-argument AttachRendering leaves them alone.
        /// </summary>
        public List<MenuButton> ButtonList;

        /// <summary>
        /// Holds the same counts as ArrayBounds; MenuManager reads this one, while the loops here
        /// read ArrayBounds.
        /// </summary>
        protected Point ArraySize; // For Buttonmap



        public Point GetArraySize
        {
            get { return ArraySize; }
        }

        protected WindowFocusType FocusType;

        protected Point Index = Point.Zero;

        public WindowFocusType GetFocusType
        {
            get { return FocusType; }
        }

        protected Point ArrayBounds; 

        /// <summary>
        /// Set only by HandleInput while open, so it keeps its last value after the window closes;
        /// MenuManager pairs it with GetIsOpen.
        /// </summary>
        protected bool WindowContainsMouse = false;

        public bool GetContainsMouse
        {
            get { return WindowContainsMouse; }
        }

        /// <summary>
        /// Sizes the window to fit the grid: each axis is count * (ButtonSize + ButtonMargin) +
        /// ButtonMargin. With 70-pixel buttons, zero margin, three columns, two rows and centre
        /// (400, 300), the size is 210 by 140 and the upper corner is (295, 230). Button [0, 0] is
        /// then centered at (330, 265) and button [2, 1] at (470, 335).
        /// </summary>
        public MenuWindow(String in_Title, Vector2 in_CentralPosition, int in_HorizontalButtons, int in_VerticalButtons,
            WindowFocusType in_FocusType) : base(in_CentralPosition, new Vector2(in_HorizontalButtons * (MenuManager.ButtonSize.X + MenuManager.ButtonMargin), in_VerticalButtons * (MenuManager.ButtonSize.Y + MenuManager.ButtonMargin))
            + new Vector2(MenuManager.ButtonMargin))
        {
            Title = in_Title;
            ButtonList = new List<MenuButton>();
            ArraySize = new Point(in_HorizontalButtons, in_VerticalButtons);
            FocusType = in_FocusType;
            ButtonArray = new MenuButton[in_HorizontalButtons, in_VerticalButtons];
            ArrayBounds = new Point(in_HorizontalButtons, in_VerticalButtons);
            Vector2 UpperCorner = in_CentralPosition - (Size / 2);
            for (int x = 0; x < ArrayBounds.X; x++)
            {
                for (int y = 0; y < ArrayBounds.Y; y++)
                {
                    Vector2 UpperLeftButtonCenter = new Vector2(MenuManager.ButtonMargin) + (MenuManager.ButtonSize/2);

                    UpperLeftButtonCenter.X += x * (MenuManager.ButtonSize.X + MenuManager.ButtonMargin);
                    UpperLeftButtonCenter.Y += y * (MenuManager.ButtonSize.Y + MenuManager.ButtonMargin);

                    UpperLeftButtonCenter += UpperCorner;

                    ButtonArray[x, y] = new MenuButton(UpperLeftButtonCenter, MenuManager.ButtonSize);
                }
            }
            MenuManager.GET.GameWindows.Add(this);
        }

        /// <summary>
        /// Keeps the given size and centers the grid inside it. With size 400 by 300, centre (400,
        /// 300), 70-pixel buttons, zero margin and a 3 by 2 grid, ButtonBounds is half the grid,
        /// (105, 70), and CenterOffset is (95, 80). The corner becomes (295, 230), then (330, 265)
        /// after the half-button step, which is the center of button [0, 0].
        /// </summary>
        public MenuWindow(String in_Title, Vector2 in_CentralPosition, Vector2 in_Size, int in_HorizontalButtons, int in_VerticalButtons,
            WindowFocusType in_FocusType) : base(in_CentralPosition, in_Size)
        {

            Title = in_Title;
            ButtonList = new List<MenuButton>();
            ArraySize = new Point(in_HorizontalButtons, in_VerticalButtons);
            FocusType = in_FocusType;
            ButtonArray = new MenuButton[in_HorizontalButtons, in_VerticalButtons];
            ArrayBounds = new Point(in_HorizontalButtons, in_VerticalButtons);
            Vector2 UpperLeftCorner = in_CentralPosition - (Size / 2);
            Vector2 ButtonBounds = new Vector2((in_HorizontalButtons * (MenuManager.ButtonSize.X + MenuManager.ButtonMargin)), in_VerticalButtons * (MenuManager.ButtonSize.Y + MenuManager.ButtonMargin)) ;
            ButtonBounds /= 2;
            ButtonBounds -= new Vector2(MenuManager.ButtonMargin * 2);
            Vector2 CenterOffset = (in_Size / 2) - ButtonBounds;
            UpperLeftCorner += CenterOffset;
            UpperLeftCorner += (MenuManager.ButtonSize / 2) - new Vector2(MenuManager.ButtonMargin);
            for (int x = 0; x < ArrayBounds.X; x++)
            {
                for (int y = 0; y < ArrayBounds.Y; y++)
                {
                    Vector2 UpperLeftButtonCenter = new Vector2(MenuManager.ButtonMargin) + (MenuManager.ButtonSize / 2);
                    // Each center is the shifted corner plus the index times the button pitch,
                    // since the corner already carries the centering and half-button offsets.
                    UpperLeftButtonCenter.X = x * (MenuManager.ButtonSize.X + MenuManager.ButtonMargin);
                    UpperLeftButtonCenter.Y = y * (MenuManager.ButtonSize.Y + MenuManager.ButtonMargin);

                    UpperLeftButtonCenter += UpperLeftCorner;

                    ButtonArray[x, y] = new MenuButton(UpperLeftButtonCenter, MenuManager.ButtonSize);
                }
            }
            MenuManager.GET.GameWindows.Add(this);
        }

        /// <summary>
        /// A closed window still runs the base checks so that its OnOpen predicate can open it.
        /// While open, buttons handle input before the window's own base pass, so their callbacks
        /// run before the window's close check in the same frame.
        /// </summary>
        public override void HandleInput(GameTime in_GameTime)
        {
            if (GetIsOpen == false)
            {
                base.HandleInput(in_GameTime);
                return;
            }

            if (ContainsMouse())
            {
                WindowContainsMouse = true;
            }
            else
            {
                WindowContainsMouse = false;
            }

            for (int i = 0; i < ArrayBounds.X; i++)
            {
                for (int j = 0; j < ArrayBounds.Y; j++)
                {
                    ButtonArray[i, j].HandleInput(in_GameTime);
                }
            }

            for (int i = 0; i < ButtonList.Count; i++)
            {
                ButtonList[i].HandleInput(in_GameTime);
            }

            base.HandleInput(in_GameTime);
        }

        /// <summary>
        /// The base runs first even while the window is closed, so OpenTime resets; buttons are
        /// updated only while the window is open.
        /// </summary>
        public override void Update(GameTime in_GameTime)
        {
            base.Update(in_GameTime);

            if (GetIsOpen == false)
            {
                return;
            }
            for (int i = 0; i < ArrayBounds.X; i++)
            {
                for (int j = 0; j < ArrayBounds.Y; j++)
                {
                    ButtonArray[i,j].Update(in_GameTime);
                }
            }
            for (int i = 0; i < ButtonList.Count; i++)
            {
                ButtonList[i].Update(in_GameTime);
            }
        }
        /// <summary>
        /// Within each layer the window draws first and its buttons after it, grid before list.
        /// </summary>
        public override void RenderBackground(GameTime in_GameTime)
        {
            if (GetIsOpen == false)
            {
                return;
            }
            base.RenderBackground(in_GameTime);
            for (int i = 0; i < ArrayBounds.X; i++)
            {
                for (int j = 0; j < ArrayBounds.Y; j++)
                {
                    ButtonArray[i, j].RenderBackground(in_GameTime);
                }
            }
            for (int i = 0; i < ButtonList.Count; i++)
            {
                ButtonList[i].RenderBackground(in_GameTime);
            }
        }
        public override void RenderMiddleground(GameTime in_GameTime)
        {
            if (GetIsOpen == false)
            {
                return;
            }
            base.RenderMiddleground(in_GameTime);
            for (int i = 0; i < ArrayBounds.X; i++)
            {
                for (int j = 0; j < ArrayBounds.Y; j++)
                {
                    ButtonArray[i, j].RenderMiddleground(in_GameTime);
                }
            }
            for (int i = 0; i < ButtonList.Count; i++)
            {
                ButtonList[i].RenderMiddleground(in_GameTime);
            }
        }
        public override void RenderForeground(GameTime in_GameTime)
        {
            if (GetIsOpen == false)
            {
                return;
            }
            base.RenderForeground(in_GameTime);
            for (int i = 0; i < ArrayBounds.X; i++)
            {
                for (int j = 0; j < ArrayBounds.Y; j++)
                {
                    ButtonArray[i, j].RenderForeground(in_GameTime);
                }
            }
            for (int i = 0; i < ButtonList.Count; i++)
            {
                ButtonList[i].RenderForeground(in_GameTime);
            }
        }

        /// <summary>
        /// Sets the window's renderer, and one shared renderer for every grid button, on the same
        /// layer, replacing any earlier ones.
        /// </summary>
        public virtual void AttachRendering(ControlRender in_WindowRender, ControlRender in_ButtonRender, RenderingLayer in_Layer)
        {
            AttachRendering(in_WindowRender, in_Layer);
            for (int i = 0; i < ArrayBounds.X; i++)
            {
                for (int j = 0; j < ArrayBounds.Y; j++)
                {
                    ButtonArray[i, j].AttachRendering(in_ButtonRender, in_Layer);
                }
            }
        }
    }
}
