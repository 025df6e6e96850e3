/*
 * Turns right-thumbstick input into first-person camera rotation on each update, but only while
 * gameplay owns the view. ProcessInput checks, in order, the debug command console, player death,
 * menu mouse focus, window activity and an open book. Every gate except death makes the mouse
 * cursor visible, and each one returns before any rotation. Past the gates, unless the player is
 * in debug mode, the squared stick axes turn yaw and pitch, scaled by elapsed time, ROTATIONSPEED
 * and the user's look sensitivities.
 */
using System;
using NORTALOR.CONTROLLERS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Craft_World.WorldEngine;
using DorteRen;
using Craft_World.BookSystem;
using NortaLor.Source;
using NORTALOR.MATH;
using LanraVan;

namespace Craft_World.Controllers
{
	public class FirstPersonCameraController
	{
		public static FirstPersonCameraController GET = new FirstPersonCameraController();

		/// <summary>
		/// Scales all stick rotation; as a float field it starts at 0, so the camera does not turn
		/// until it is assigned.
		/// </summary>
		public float ROTATIONSPEED;
		MouseState MouseMoveState = new MouseState();
		
		public void Update(GameTime in_GameTime)
		{
			ProcessInput(in_GameTime);
		}

		public void ProcessInput( GameTime in_GameTime )
		{
			if (g_Controller.GET.IsKeyDown(Keys.F))
            {
			}

			if (PeldezaGame.GameDebug != null && PeldezaGame.GameDebug.DebugCommandUI.Focused)
			{
				MainGame.GET.IsMouseVisible = true;
				return;
			}
			
			if (Player.GET != null && Player.GET.GameplayStats != null && Player.GET.GameplayStats.Health <= 0)
			{
				return;
			}

			if (MenuManager.GET.GetWindowMouseFocus)
			{
				MainGame.GET.IsMouseVisible = true;
				return;
			}

			if (!MainGame.GET.IsActive)
			{
				MainGame.GET.IsMouseVisible = true;
				return;
			}
			
			if (BookManagerBase.GET.IsBookOpen())
			{
				MainGame.GET.IsMouseVisible = true;
				return;
			}

			if (Player.GET == null || !Player.GET.isDebug)
			{
				// Squaring drops the stick's sign, so the branch puts it back: stick right (X > 0)
				// lowers LeftRightRotation and stick left raises it. Example: X = 0.5 gives 0.25 ×
				// 3 × dt × speed × sensitivity, a quarter of full-tilt speed, which damps small
				// movements.
				if (g_Controller.GET.RightThumbStick().X > 0)
                    PeldezaGame.GameCamera.LeftRightRotation -= g_Controller.GET.RightThumbStick().X * g_Controller.GET.RightThumbStick().X * 3 * in_GameTime.GetElapsedSeconds() * ROTATIONSPEED * Settings.GameSettings.LookXSensitivity;
				else
                    PeldezaGame.GameCamera.LeftRightRotation += g_Controller.GET.RightThumbStick().X * g_Controller.GET.RightThumbStick().X * 3 * in_GameTime.GetElapsedSeconds() * ROTATIONSPEED * Settings.GameSettings.LookXSensitivity;

				if (g_Controller.GET.RightThumbStick().Y > 0)
                    PeldezaGame.GameCamera.UpDownRotation += g_Controller.GET.RightThumbStick().Y * g_Controller.GET.RightThumbStick().Y * 3 * in_GameTime.GetElapsedSeconds() * ROTATIONSPEED * Settings.GameSettings.LookYSensitivity;
				else
                    PeldezaGame.GameCamera.UpDownRotation -= g_Controller.GET.RightThumbStick().Y * g_Controller.GET.RightThumbStick().Y * 3 * in_GameTime.GetElapsedSeconds() * ROTATIONSPEED * Settings.GameSettings.LookYSensitivity;

                // Keeps pitch within ±π/2 so the view cannot tip past straight up or straight
                // down.
                PeldezaGame.GameCamera.UpDownRotation = PeldezaMath.CapValue(PeldezaGame.GameCamera.UpDownRotation, -MathHelper.PiOver2, MathHelper.PiOver2);
			}
		}
	}
}
