/*
 * Options menu that edits the shared Settings.GameSettings values. The constructor builds sliders
 * and toggles, seeds each one from the current settings and binds it both ways: OnUpdate reads the
 * setting and OnChange writes it back. The quality toggle's handlers are attached on the first
 * Update instead. Draw lays the entries out, routes mouse clicks to them and, outside gameplay,
 * shows a support link. On Back the screen saves settings, sends an analytics event and either
 * returns to the main menu or just removes itself. The static FromGameplay flag, set by whoever
 * opens the screen, switches between these two modes.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.CONTROLLERS;
using NORTALOR.RENDERING_2D;
using NORTALOR.MATH;
using NORTALOR.GENERAL;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using mtiks = com.mtiks.winmobile.mtiks;
using Microsoft.Phone.Tasks;
using static NortaLor.Source.HazzahGame;
using Craft_World.WorldEngine;
#endregion

namespace GameStateManagement
{
   public class OptionsScreen : MenuScreen
   {
       /// <summary>
       /// Points at the most recently constructed instance; each construction overwrites it.
       /// </summary>
       public static OptionsScreen GET;

       MessageBoxScreen ExitMessageBox;
       /// <summary>
       /// Static so the caller can set it before the screen is created. It changes the backdrop,
       /// hides the support link, disables the quality toggle and decides how Back leaves. Back
       /// resets it to false.
       /// </summary>
       public static bool FromGameplay = false;

       /// <summary>
       /// Kept as a field because its handlers are attached in Update rather than in the
       /// constructor.
       /// </summary>
       MenuEntryToggleEnum Entry3ToggleQuality;

       /// <summary>
       /// Recomputed in Draw only when not opened from gameplay, then used there to hit-test clicks
       /// on the support text.
       /// </summary>
       Rectangle ClickSupportRect;
       Vector2 TextPos;

       /// <summary>
       /// Guards the one-time attachment of the quality toggle's handlers in Update.
       /// </summary>
       public bool hasLoaded=false;

       #region Initialization

       /// <summary>
       /// Constructor.
       /// </summary>
       public OptionsScreen()
           : base("---")
       {
           GET = this;
     
           MenuEntrySlider MusicVolumeSlider = new MenuEntrySlider("Music Volume");
           MenuEntrySlider AudioVolumeSlider = new MenuEntrySlider("Audio Volume");
           MenuEntrySlider LookSlider = new MenuEntrySlider("Look U/D");
           MenuEntrySlider LookLRSlider = new MenuEntrySlider("Look L/R");


           Entry3ToggleQuality = new MenuEntryToggleEnum("Quality",
              EnumHelper.GetEnumValues(typeof(PhoneQualitySettings)) //Array of enums
          );

           MenuEntryToggleButton ToggleInvertLook = new MenuEntryToggleButton("Invert Look");
           MenuEntryToggleButton EnableVibration = new MenuEntryToggleButton("Vibration");

           // Each control is seeded from the stored settings before its handlers are wired, so the
           // first frame already shows the saved values.
           MusicVolumeSlider.MyValue = Craft_World.WorldEngine.Settings.GameSettings.MusicVolume;
           AudioVolumeSlider.MyValue = Craft_World.WorldEngine.Settings.GameSettings.FXVolume;
           LookSlider.MyValue = Craft_World.WorldEngine.Settings.GameSettings.LookYSensitivity;
           LookLRSlider.MyValue = Craft_World.WorldEngine.Settings.GameSettings.LookXSensitivity;
           Entry3ToggleQuality.MyValue = (int)Craft_World.WorldEngine.Settings.GameSettings.PhoneQuality;
           ToggleInvertLook.MyValue = Craft_World.WorldEngine.Settings.GameSettings.InvertY;
           EnableVibration.MyValue = Craft_World.WorldEngine.Settings.GameSettings.EnableVibration;

           // OnUpdate hands the control the live setting, so changes made elsewhere show up.
           // OnChange writes the user's value straight into GameSettings. Nothing is persisted
           // until Back calls Save.
           MusicVolumeSlider.OnUpdate += delegate()
           {
               return Craft_World.WorldEngine.Settings.GameSettings.MusicVolume;
           };

           MusicVolumeSlider.OnChange += delegate(float in_F)
           {
               Craft_World.WorldEngine.Settings.GameSettings.MusicVolume = in_F;
           };


           AudioVolumeSlider.OnUpdate += delegate()
           {
               return Craft_World.WorldEngine.Settings.GameSettings.FXVolume;
           };

           AudioVolumeSlider.OnChange += delegate(float in_F)
           {
                       Craft_World.WorldEngine.Settings.GameSettings.FXVolume = in_F;
           };


           LookSlider.OnUpdate += delegate()
           {
               return Craft_World.WorldEngine.Settings.GameSettings.LookYSensitivity;
           };

           LookSlider.OnChange += delegate(float in_F)
           {
                       Craft_World.WorldEngine.Settings.GameSettings.LookYSensitivity = in_F;
           };



           LookLRSlider.OnUpdate += delegate()
           {
               return Craft_World.WorldEngine.Settings.GameSettings.LookXSensitivity;
           };

           LookLRSlider.OnChange += delegate(float in_F)
           {
               Craft_World.WorldEngine.Settings.GameSettings.LookXSensitivity = in_F;
           };


           ToggleInvertLook.OnUpdate += delegate()
           {
               return Craft_World.WorldEngine.Settings.GameSettings.InvertY;

           };

           ToggleInvertLook.OnChange += delegate(bool in_F)
           {
               Craft_World.WorldEngine.Settings.GameSettings.InvertY=in_F; ;

           };


           EnableVibration.OnUpdate += delegate()
           {
               return Craft_World.WorldEngine.Settings.GameSettings.EnableVibration;


           };

           EnableVibration.OnChange += delegate(bool in_F)
           {
               Craft_World.WorldEngine.Settings.GameSettings.EnableVibration = in_F; ;

           };

           // The order of addition fixes the on-screen order and the indices used later:
           // AudioVolume 0, Look 1, LookLR 2, Quality 3, InvertLook 4, Vibration 5.
           MenuEntries.Add(AudioVolumeSlider);
           MenuEntries.Add(LookSlider);
           MenuEntries.Add(LookLRSlider);
          
           MenuEntries.Add(Entry3ToggleQuality);
           MenuEntries.Add(ToggleInvertLook);
           MenuEntries.Add(EnableVibration);

           TransitionOnTime = TimeSpan.FromSeconds(1.5);
           TransitionOffTime = TimeSpan.FromSeconds(1.5);
           hasLoaded = false;
       }


       /// <summary>
       /// Load graphics content for the screen.
       /// </summary>
       public override void LoadContent()
       {
       }

       #endregion
       public  override void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
       {
           // Without this flag, every frame would add another pair of delegates to the quality
           // toggle.
           if (!hasLoaded) 
           {
               hasLoaded = true;


               Entry3ToggleQuality.OnUpdate += delegate()
               {
                   return Craft_World.WorldEngine.Settings.GameSettings.PhoneQuality;

               };

               Entry3ToggleQuality.OnChange += delegate(Enum in_F)
               {

                   Craft_World.WorldEngine.Settings.GameSettings.PhoneQuality = (PhoneQualitySettings)in_F; ;
                   // Switching quality only flags the device settings for reapplication instead of
                   // applying them inside this callback.
                   Craft_World.WorldEngine.Settings.GameSettings.SetDeviceSettingsOnNextFrame = true;
               };
           }
           base.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);

           // The rest of Update is skipped only when the screen is both unfocused and covered. An
           // unfocused screen that is not covered still checks Back.
           if (otherScreenHasFocus)
           { if (coveredByOtherScreen) { return; } }

           // Index 3 is the quality toggle, so quality cannot be changed from inside a running
           // game.
           if (OptionsScreen.FromGameplay)
           {
               MenuEntries[3].Enabled = false;
           }
           else
           {
               MenuEntries[3].Enabled = true;
           }

           // From the main menu, Back queues MainMenuScreen through the loading screen and
           // transitions off. From gameplay, the screen is removed at once. That also lets
           // g_ScreenManager pass input to GameplayScreen again, because it withholds that input
           // while any OptionsScreen is in its list.
           if (g_Controller.GET.IsKeyDown(Keys.Back) || g_Controller.GET.IsButtonDown(Button.Back))
           {
               if (!FromGameplay)
               {
                   LoadingScreenCraftWorld.LoadScreen(typeof(MainMenuScreen), true);
                   ExitScreen();
               }
               else
               {
                   g_ScreenManager.GET.RemoveScreen(this);
               }

               // Resetting here means the next opening defaults to menu mode unless the caller
               // sets the flag again.
               FromGameplay = false;
               MenuEntries[3].Enabled = true;
               Craft_World.WorldEngine.Settings.GET.Save();

               // The analytics event records the chosen quality and invert-look values as strings.
               Dictionary<string, string> eventAttributes = new Dictionary<string, string>();

               eventAttributes.Add("Quality",
                   Craft_World.WorldEngine.Settings.GameSettings.PhoneQuality.ToString());
               eventAttributes.Add("Inverted", Craft_World.WorldEngine.Settings.GameSettings.InvertY.ToString());

               mtiks.Instance.postEventAttributes("Has left options screen", eventAttributes);
           }
       }



       /// <summary>
       /// Opens the phone's email compose UI, addressed to the support address, with the given
       /// subject and an empty body. It then blocks the calling thread for 300 ms.
       /// </summary>
       public static void SendEmail(string subject)
       {
           EmailComposeTask emailTask = new EmailComposeTask();
           emailTask.To = "support@studio.example";
           emailTask.Subject = subject;
           emailTask.Body = "";
           emailTask.Show();
           System.Threading.Thread.Sleep(300);
       }


       public override void Draw(GameTime in_GameTime)
       {
           g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);

           // The audio manager's sound volume is refreshed on every draw, so moving the audio
           // slider takes effect immediately.
           NortaLor.Source.HazzahGame.GameAudioManager.SoundVolume = Craft_World.WorldEngine.Settings.GameSettings.FXVolume;






           Vector2 rightMid;


           // In gameplay the menu sits on a grey-tinted panel. The panel is placed 45 scaled units
           // below MenuItemPositions plus CurrentTransitionOffset*512 scaled units, so it slides
           // with the entries. MenuItemPositions still holds the value computed in the previous
           // Draw.
           if (FromGameplay)
           {
               rightMid = new Vector2(0, 45 * MenuEntryBase.GetScreenScaleVS800by480().Y) + MenuItemPositions;
               if (this.ScreenState == ScreenState.TransitionOn)
               {
                   rightMid += new Vector2(0, CurrentTransitionOffset * 512 * MenuEntryBase.GetScreenScaleVS800by480().Y);
               }
               else
               {
                   rightMid += new Vector2(-0, CurrentTransitionOffset * 512 * MenuEntryBase.GetScreenScaleVS800by480().Y);
               }



               Rectangle onScreenHalfRightRect = new Rectangle(g_EngineConstants.BBWidthDiv2, (int)(g_EngineConstants.BBHeightDiv2 + rightMid.Y - 130 * MenuEntryBase.GetScreenScaleVS800by480().Y), 0, 0);
               onScreenHalfRightRect = MyExtensions.Inflate(onScreenHalfRightRect, 320 * MenuEntryBase.GetScreenScaleVS800by480().X, 220 * MenuEntryBase.GetScreenScaleVS800by480().Y);

               g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.OptionsBackground, onScreenHalfRightRect, new Microsoft.Xna.Framework.Color(200, 200, 200, 255), 0.0f);
           }

           // The support hit area is centred under TextPos. On an 800x480 screen at scale 1:
           // TextPos is (400,456), X becomes 400-200=200, width 400, height 60 and Y 426.
           // Inflating by 40 then widens it to X 160, width 480.
           if (!FromGameplay)
           {
               TextPos = new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeight * 0.95f);

               ClickSupportRect = new Rectangle((int)TextPos.X, (int)TextPos.Y, 0, 0);
               ClickSupportRect.X -= (int)g_Camera2D.ScreenWidthDiv2 / 2;
               ClickSupportRect.Width = (int)g_Camera2D.ScreenWidthDiv2;
               ClickSupportRect.Height = (int)(60 * MenuEntryBase.GetScreenScaleVS800by480().Y);
               ClickSupportRect.Y -= ClickSupportRect.Height / 2;
               ClickSupportRect.Inflate(40, 0);
           }


           // The layout starts at HazzahMath.GetScreenCoord(0, 1) and moves up by each entry's
           // full height. Six entries of height 60 start 360 above that point.
           MenuItemPositions = HazzahMath.GetScreenCoord(0, 1);

           for (int i = 0; i < MenuEntries.Count; i++)
           {
               MenuItemPositions -= new Vector2(0, MenuEntries[i].GetHeight());
           }




           // Text alpha follows TransitionAlpha, so the support line fades with the screen
           // transition.
           Microsoft.Xna.Framework.Color color = new Microsoft.Xna.Framework.Color(255, 255, 255, (int)TransitionAlpha);

           if (!FromGameplay)
           {
               g_Camera2D.RenderTextCentered(
               "Support: support@studio.example", TextPos, 1 * MenuEntryBase.GetScreenScaleVS800by480().X, color);
           }
           // The email task opens on every Draw in which the left button is down over the support
           // rectangle.
           if (!FromGameplay && ClickSupportRect.Contains(g_Controller.GET.MousePositionOnScreen))
           {
               if (g_Controller.GET.IsButtonDown(MouseButton.Left))
               {
                   SendEmail("CraftWorld Feedback");
               }
           }





           // Both transition states add the same 512*CurrentTransitionOffset vertical slide.
           Vector2 position = new Vector2(0, 0) + MenuItemPositions;

           // Make the menu slide into place during transitions.
           if (this.ScreenState == ScreenState.TransitionOn)
           {
               position += new Vector2(0, CurrentTransitionOffset * 512);
           }
           else
           {
               position += new Vector2(0, CurrentTransitionOffset * 512);
           }
           // Draw each menu entry in turn.
           for (int i = 0; i < MenuEntries.Count; i++)
           {
               MenuEntryBase menuEntry = MenuEntries[i];

               // False is passed for every entry, so no entry is drawn in its selected style.
               bool isSelected = false;

               // The rectangle each entry returns is what mouse hit-testing uses.
               Rectangle entryRect = menuEntry.Draw(this, position, isSelected, in_GameTime);

               // Clicks are honoured only while the screen is active, and they are reported as
               // player one.
               if (IsActive && g_Controller.GET.IsButtonDown(MouseButton.Left)
                         && entryRect.Contains(g_Controller.GET.MousePositionOnScreen.ToPoint()))
               {
                   OnSelectEntry(i, PlayerIndex.One);
               }

               // Entries advance by only 90% of their height, so six entries of height 60 span 324
               // units of the 360 reserved above.
               position.Y += menuEntry.GetHeight() * 0.9f;
           }



           g_Camera2D.EndRender();
       }

   }

}
