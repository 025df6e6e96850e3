/*
 * Runs a first-person block-world player: each frame Update reads input, moves the body against
 * solid blocks, applies gravity and fall damage, and casts a short ray from the pointer to find
 * the block being aimed at. Render draws the bare hand with swing and sway and sets its shade from
 * nearby light. DigBlock and PlaceBlock depend on targetPoint, targetPointInt and TouchDistance,
 * which UpdateTargetPoint fills in earlier in the same frame. A health drop to zero or below
 * starts a timed respawn sequence in KillPlayer. SavePlayer and LoadPlayer write and read the
 * inventory, the belt and a player data file under the current world's folder.
 */
namespace LanraVan
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using NortaLor.Source;
    using Craft_World;
    using Craft_World.Cameras;
    using Craft_World.WorldEngine;

    using DorteRen;
    using DorteRen.Windows;

    using NORTALOR.CONTENT;
    using NORTALOR.CONTROLLERS;
    using NORTALOR.MATH;
    using NORTALOR.OUTPUT;
    using NORTALOR.RENDERING_2D;
    using NORTALOR.RENDERING_3D;

    using LanraVan.States;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;


    using Craft_World.MainGame_Extension;
    using Craft_World.Network;

    public class Player
    {
        /// <summary>
        /// Shared instance, created when the type is first used, so the constructor's content load
        /// runs then and the content loader must already be ready.
        /// </summary>
        public static Player GET = new Player();
        /// <summary>
        /// Folder for this player's save files, built from the current world's name, for example
        /// "MyWorld/Player"; the backpack files go in a Backpack subfolder below it.
        /// </summary>
        public static string WorldPlayerSaveFileName
        {
            get
            {
                return GameManager.GET.CurrentWorldSummary.GetCurrentWorldName + "/" + PlayerSaveFileName;
            }
        }

        public const string PlayerSaveFileName = "Player";
        public const string PlayerSaveFileExtension = ".dat";

        public const string PlayerInventoryFileName = "PlayerInventory";
        public const string PlayerBeltFileName = "PlayerBelt";
        public const string PlayerDataFileName = "PlayerData";

        public const string InventoryExtension = ".inv";
        public const string InventoryDirectory = "Backpack";

        #region Player Model

        public Model Hand;

        public bool FlyCamMode;

        public Vector3 LookVector;

        public Vector3 OldPos;

        public Vector3 SpawnPosition;
        public bool HasPlacedResurrectionStone;

        public PlayerStats GameplayStats;

        /// <summary>
        /// Height above Position at which Update places the camera when not in fly mode.
        /// </summary>
        public float PlayerHeadHeight = .3f;

        #endregion

        #region Player Positioning

        #region Position

        public Vector3 Position
        {
            get
            {
                return internalPosition;
            }
            set
            {
                internalPosition = value;
            }
        }

        #endregion
        public bool PushblockMode;
        private bool PlayerJustTriedToJump;
        public bool isTouchingABlock;

        private float TimeTillWalkSound, TimeTillDigSound;
        private bool LeftOrRightStep;

        private Matrix RotationMatrix;
        private static int SaveFileVersion = 1;

        public Vector3 SpeedAtFrameEnd;
        public Vector3 Velocity;

        // ReSharper disable once NotAccessedField.Local
        public bool isDebug;

        public Vector3 targetPoint;
        public Vector3 targetPointInt;
        public Vector3 targetPointPlace;

        #endregion

        #region Jumping

        //Private mem.
        private System.DateTime LastTimeAWasTapped = DateTime.Now;

        /// <summary>
        /// Current shade of the hand model; Render eases it toward a target computed from nearby
        /// light.
        /// </summary>
        private float PlayerBrightness = 1f;

        //Checks.
        private readonly Vector3[] PlayerCheckPositions = new Vector3[HeadFootCheckCount];

        /// <summary>
        /// Each Update fills these from Position in ConstructPositions: foot points sit 1.5 below
        /// Position and head points 0.1 above, each offset to one of the four body corners.
        /// </summary>
        private readonly Vector3[] FootPositions = new Vector3[HeadFootCheckCount];
        private readonly Vector3[] HeadPositions = new Vector3[HeadFootCheckCount];

        /// <summary>
        /// Per-corner result of the last foot check in ApplyGravity; true means that corner stands
        /// on a solid cell.
        /// </summary>
        private readonly bool[] FootOnSolid = new bool[HeadFootCheckCount];

        // Settings
        private const bool PlayerBallDebug = false;

        private const int HeadFootCheckCount = 4;
        private const float PlayerWidth = .2f;
        private const float PlayerHeight = 1.5f;

        /// <summary>
        /// Ray distance at which UpdateTargetPoint last hit a block; PlaceBlock starts stepping
        /// back toward the camera from this distance.
        /// </summary>
        private float TouchDistance;

        #endregion Jumping
        /// <summary>
        /// Read only by TryMove; UpdatePosition sets it true only while it tries the separate Z and
        /// X moves, and false again afterwards.
        /// </summary>
        private bool EnableSliding;

        /// <summary>
        /// Loads the hand model at construction, so building the shared instance needs the content
        /// loader. GameplayStats is created only in LoadContent, which therefore has to run before
        /// Update or Render touch health.
        /// </summary>
        public Player()
        {
            this.Hand = g_ContentLoader.GameContent.Load<Model>("Models/Player/PlayerHand");
        }

        /// <summary>
        /// Stats are created before LoadPlayer because LoadPlayerData loads saved values into
        /// GameplayStats.
        /// </summary>
        public void LoadContent()
        {
            this.GameplayStats = new PlayerStats();
            this.LoadPlayer();
        }

        /// <summary>
        /// Adds a cell to PlayerInsideBlocks unless it is already listed, using a linear scan;
        /// returns false for a duplicate. For example, when all four body corners fall in the same
        /// cell, only one entry per row is kept.
        /// </summary>
        public bool AddToPlayerInsideBlocksList(Point3D in_Position)
        {
            for( int i = 0; i < PlayerInsideBlocks.Count; i++ )
                if( PlayerInsideBlocks[ i ] == in_Position )
                    return false;

            PlayerInsideBlocks.Add( in_Position );
            
            return true;
        }

        #region Render
        
        /// <summary>
        /// Cells the player's body covers, rebuilt in every Update; PlaceBlock refuses to put a
        /// block into any of them.
        /// </summary>
        public List<Point3D> PlayerInsideBlocks = new List<Point3D>( 32 );
        /// <summary>
        /// Walking phase: TryToMoveTo adds six times each move's length, and the camera bob, hand
        /// sway and step sounds are all sines of it.
        /// </summary>
        private double HeadBob = 1D;
       
        /// <summary>
        /// Largest gap in milliseconds between two presses of A that still counts as a double tap
        /// and triggers a jump.
        /// </summary>
        private int MillisecondsPerJump = 600;

        public Vector3 internalPosition;

        public Craft_World.WorldEngine.BlockType CurrentlyTouchingBlock;

        /// <summary>
        /// Phase of the hand swing; it rises by five per second while an item is used and wraps to
        /// zero on reaching 1.
        /// </summary>
        public double Timer;

        /// <summary>
        /// World point near the hand, recomputed by every Render call.
        /// </summary>
        public Vector3 PlayerHandTip;

        public bool IsUsingItem;

        /// <summary>
        /// Set by KillPlayer and cleared by a timer ten seconds later; while it is set, further
        /// KillPlayer calls do nothing.
        /// </summary>
        public bool HasPlayerDiedInTheLast10Seconds;

        /// <summary>
        /// Tint for the death overlay. It starts as fully transparent white, and the KillPlayer
        /// fades blend it between transparent and black.
        /// </summary>
        public Color DEATHbackgroundAlpha = new Color( 1f, 1f, 1f, 0f );
        /// <summary>
        /// Draws the hand and advances its animation. The hand's offset is rotated by camera pitch
        /// and yaw, so the hand stays fixed relative to the view, and a dig sound plays each time
        /// the swing phase completes.
        /// </summary>
        public void Render( GameTime in_GameTime )
        {
            Vector3 handOffset = new Vector3( -0.05f, 0.15f, -0.1f );

            Matrix translate = Matrix.Identity;
            translate *= Matrix.CreateFromAxisAngle( new Vector3( 0, 0, -1 ), PeldezaGame.GameCamera.UpDownRotation - MathHelper.PiOver2 );
            translate *= Matrix.CreateFromAxisAngle( new Vector3( 0, 1, 0 ), PeldezaGame.GameCamera.LeftRightRotation - MathHelper.PiOver2 );
            handOffset =  Vector3.Transform( handOffset, translate );

            // Once started, a swing keeps advancing after the item is released until Timer wraps
            // back to zero, so each swing finishes its cycle instead of freezing partway.
            if( IsUsingItem )
            {
                Timer += in_GameTime.GetElapsedSeconds() * 5f;
            }
            else if( Math.Abs( Timer ) > 0.001f )
            {
                Timer += in_GameTime.GetElapsedSeconds() * 5f;
            }

            // One full swing cycle finished: reset the phase and pick a dig sound by the block
            // under the cursor. Rock, coal and iron reuse the wood sound with a higher pitch
            // range.
            if( Timer >= 1D )
            {
                Timer = 0;


                if( CurrentlyTouchingBlock == BlockType.Wood )
                {
                    PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Dig_Wood, 0.4f, PeldezaMath.Rand.NextFloat( -0.5f, 0.5f ) );
                }
                else if( CurrentlyTouchingBlock == BlockType.Leaves )
                {
                    PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Dig_Leaves, 0.25f, PeldezaMath.Rand.NextFloat( -0.5f, 0.5f ) );
                }
                else if( CurrentlyTouchingBlock == BlockType.Rock || CurrentlyTouchingBlock == BlockType.Coal || CurrentlyTouchingBlock == BlockType.Iron )
                {
                    PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Dig_Wood, 0.4f, PeldezaMath.Rand.NextFloat( 0.5f, 1f ) );
                }
                else if( CurrentlyTouchingBlock == BlockType.None )
                {
                    PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Dig_Dirt, 0.15f, PeldezaMath.Rand.NextFloat( 0.2f, 0.6f ) );
                }
                else
                {
                    PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Dig_Leaves, 0.4f, PeldezaMath.Rand.NextFloat( -0.5f, 0.5f ) );
                }
            }

            // Timer runs from 0 to 1, so the angle Timer * 6 covers almost one full turn of 2π and
            // the hand traces a closed loop each swing.
            float time2 = (float)Math.Sin( Timer * 6D );
            float time1 = (float)Math.Cos( Timer * 6D );

            Vector3 hand =
                new Vector3(
                    time1 * -0.016f, time2 * -0.026f, time2 * -0.006f );

            // The two sway sines run at different rates of HeadBob, so the hand drifts sideways
            // and forward out of step while walking.
            float xSway = (float)Math.Sin( HeadBob * 0.8f ) * 0.02f;
            float ySway = (float)Math.Sin( HeadBob * 1.6 ) * 0.02f;

            Vector3 swayOff = new Vector3( -0.16f * ySway, 0f, -0.5f * xSway );

            hand = Vector3.Transform( hand + new Vector3( -0.01f, -0.04f, 0.0f ) + swayOff, translate );

            // Adds light from the 3×3 cells around the player at the player's height to tint the
            // hand.
            float targetBrightness = 0;

            for( int x = -1; x < 2; x++ )
                for( int z = -1; z < 2; z++ )
                    targetBrightness += World.GET.LightAtSafe( (int)Position.X + x, (int)Position.Y, (int)Position.Z + z );

            // Divides the sum by nine cells times 256 and then squares it. For example, if every
            // cell reports 128, the average gives 0.5 and the squared brightness is 0.25, which
            // darkens dim areas more than linearly.
            targetBrightness /= 9f * 256f;
            targetBrightness *= targetBrightness;

            // Eases the current brightness toward the target with a step scaled by elapsed time,
            // so light changes don't snap.
            PeldezaMath.TweenTowards( ref PlayerBrightness, targetBrightness, 1f * in_GameTime.GetElapsedSeconds() );

            // ReSharper disable once PossibleNullReferenceException
            ((BasicEffect)Hand.Meshes[ 0 ].Effects[ 0 ]).DiffuseColor = new Vector3( PlayerBrightness );

            // The hand model is drawn only when nothing is held, or when the held stack has
            // neither a block type nor an item type.
            if( EquipmentManager.GET.HeldItemStack == null || (EquipmentManager.GET.HeldItemStack.MyBlockType == BlockType.None
                && EquipmentManager.GET.HeldItemStack.MyItemType == Craft_World.Inventory.ItemType.Empty) )
                Hand.Draw( translate * Matrix.CreateTranslation( PeldezaGame.GameCamera.Position + hand ),
                    PeldezaGame.GameCamera.View, PeldezaGame.GameCamera.Projection );

            // Computed even when the hand isn't drawn, so other code can read the tip position
            // every frame.
            PlayerHandTip = PeldezaGame.GameCamera.Position + hand + handOffset;
        }
        #endregion

        #region Death

        /// <summary>
        /// Starts the death and respawn sequence using game timers: fade to black over 0–2 s,
        /// gravity off at 1.5 s, teleport at 1.9 s, health refilled at 2 s, gravity restored and
        /// fade back in from 7 s, and the death flag cleared at 10 s. Teleporting under a black
        /// screen with gravity off hides the jump and avoids a fall at the new spot.
        /// </summary>
        private void KillPlayer()
        {
            // Both guards are needed: Update calls this every frame while health is zero or below,
            // and the flag makes sure only one sequence is queued.
            if( HasPlayerDiedInTheLast10Seconds )
                return;

            if( GameplayStats.Health > 0f )
                return;

            HasPlayerDiedInTheLast10Seconds = true;

            // The gravity value is captured now, so the timer at 7 s puts back whatever was set
            // before death even though gravity is zero meanwhile.
            float OldPlayerGravity = Settings.PlayerGravity;

            // The delay here is the PlayerHeight constant, 1.5 seconds.
            MainGame.GET.GameTimers.Create( PlayerHeight, false, ( in_Timer ) =>
            {
                Settings.PlayerGravity = 0f;
            } );

            #region User Death Alpha Fade Out
            //Phase A Alpha Fade Out 0s to 2s.
            MainGame.GET.GameTimers.Create( 0, false, ( in_Timer ) =>
            {
                MainGame.GET.GameInterpolators.Create( 0, 1, 2, ( in_I ) =>
                {
                    DEATHbackgroundAlpha = Color.Lerp( Color.Transparent, Color.Black, in_I.Value );
                } );
            } );
            #endregion

            // With a resurrection stone, the player goes to the centre of the stone's cell (+0.5
            // on each axis); without one, to the fixed default spawn.
            if( HasPlacedResurrectionStone )
            {
                MainGame.GET.GameTimers.Create( 1.9f, false, ( in_Timer ) =>
                {
                    Position = SpawnPosition + new Vector3( .5f, .5f, .5f );
                } );
            }
            else
            {
                MainGame.GET.GameTimers.Create( 1.9f, false, ( in_Timer ) =>
                {
                    Position = GetDefaultSpawnPosition;
                } );
            }

            // Health is refilled only after the teleport at 1.9 s, so the player doesn't take
            // damage or die again at the old spot.
            MainGame.GET.GameTimers.Create( 2f, false, ( in_Timer ) =>
            {
                GameplayStats.Health = GameplayStats.MaxHealth;
            } );

            MainGame.GET.GameTimers.Create( 7f, false, ( in_Timer ) =>
            {
                Settings.PlayerGravity = OldPlayerGravity;
            } );

            #region User Death Alpha Fade In
            //Phase B Alpha Fade In 7s to 9s.
            MainGame.GET.GameTimers.Create( 7, false, ( in_Timer ) =>
            {
                MainGame.GET.GameInterpolators.Create( 0, 1, 2, ( in_I ) =>
                {
                    DEATHbackgroundAlpha = Color.Lerp( Color.Black, Color.Transparent, in_I.Value );
                } );
            } );
            #endregion

            // Clearing the flag at 10 s, after both fades end, allows a new death.
            MainGame.GET.GameTimers.Create( 10f, false, ( in_Timer ) =>
            {
                HasPlayerDiedInTheLast10Seconds = false;
            } );
        }

        #endregion

        /// <summary>
        /// Per-frame player update. Play time counts even while the debug console has focus.
        /// Gravity then runs in two passes, with positions rebuilt before each pass and after, and
        /// the occupied-cell list and wall push-out are rebuilt from the final positions. After
        /// that the view vector is built, the player walks or the fly camera moves, and the aim
        /// target is refreshed.
        /// </summary>
        public void Update( GameTime in_GameTime )
        {
            // Updated before any early return, so play time still counts while the console is
            // focused or a menu has mouse focus.
            GameManager.GET.CurrentWorldSummary.TotalPlayTime = GameManager.GET.CurrentWorldSummary.TotalPlayTime.Add( in_GameTime.ElapsedGameTime );

            if( PeldezaGame.GameDebug != null && PeldezaGame.GameDebug.DebugCommandUI.Focused )
                return;
            
            // KillPlayer is called every frame while health is zero or below; its own guard makes
            // only the first call count.
            if( GameplayStats.Health <= 0 )
            {
                KillPlayer();
            }

            // Halving delta when the camera is in water slows both gravity passes below; the same
            // check in UpdatePosition also scales walking.
            float delta = (float)in_GameTime.ElapsedGameTime.TotalSeconds;

            // Slows the player if they are affected by water.
            if( World.GET.BlockAtSafe( (int)PeldezaGame.GameCamera.Position.X, (int)PeldezaGame.GameCamera.Position.Y, (int)PeldezaGame.GameCamera.Position.Z )
                == BlockType.Water )
                delta *= .5f;

            // Constructs the positions required to physics etc.
            ConstructPositions();

            // Checks the players ground collision, falling etc.
            ApplyGravity( delta );

            // Constructs the positions required to physics etc.
            ConstructPositions();

            // Checks the players ground collision, falling etc.
            ApplyGravity( delta );

            // Constructs the positions required to physics etc.
            ConstructPositions();

            // Records the cells under each of the four body corners at two rows, Y-1 and Y, so
            // PlaceBlock can refuse to fill a cell the player stands in.
            PlayerInsideBlocks.Clear();

            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 0 ].X), (int)Position.Y - 1, (int)(Position.Z + PlayerCheckPositions[ 0 ].Z) ) );
            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 1 ].X), (int)Position.Y - 1, (int)(Position.Z + PlayerCheckPositions[ 1 ].Z) ) );
            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 2 ].X), (int)Position.Y - 1, (int)(Position.Z + PlayerCheckPositions[ 2 ].Z) ) );
            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 3 ].X), (int)Position.Y - 1, (int)(Position.Z + PlayerCheckPositions[ 3 ].Z) ) );

            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 0 ].X), (int)Position.Y, (int)(Position.Z + PlayerCheckPositions[ 0 ].Z) ) );
            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 1 ].X), (int)Position.Y, (int)(Position.Z + PlayerCheckPositions[ 1 ].Z) ) );
            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 2 ].X), (int)Position.Y, (int)(Position.Z + PlayerCheckPositions[ 2 ].Z) ) );
            AddToPlayerInsideBlocksList( new Point3D( (int)(Position.X + PlayerCheckPositions[ 3 ].X), (int)Position.Y, (int)(Position.Z + PlayerCheckPositions[ 3 ].Z) ) );

            // Each of these four checks looks just past one side of the body, both at head level
            // and one block down. If the cell there is solid, it nudges the player 0.01 away on
            // that axis, pushing the body out of walls little by little over several frames.
            if( World.GET.SolidAt( (int)(Position.X + PlayerWidth), (int)(Position.Y + 0.1f), (int)Position.Z ) || World.GET.SolidAt( (int)(Position.X + PlayerWidth), (int)(Position.Y) - 1, (int)Position.Z ) )
            {
                Position = new Vector3( Position.X - .01f, Position.Y, Position.Z );
            }

            if( World.GET.SolidAt( (int)(Position.X - PlayerWidth), (int)(Position.Y + 0.1f), (int)Position.Z ) || World.GET.SolidAt( (int)(Position.X - PlayerWidth), (int)(Position.Y) - 1, (int)Position.Z ) )
            {
                Position = new Vector3( Position.X + .01f, Position.Y, Position.Z );
            }

            if( World.GET.SolidAt( (int)Position.X, (int)(Position.Y + 0.1f), (int)(Position.Z + PlayerWidth) ) || World.GET.SolidAt( (int)Position.X, (int)(Position.Y) - 1, (int)(Position.Z + PlayerWidth) ) )
            {
                Position = new Vector3( Position.X, Position.Y, Position.Z - .01f );
            }

            if( World.GET.SolidAt( (int)Position.X, (int)(Position.Y + 0.1f), (int)(Position.Z - PlayerWidth) ) || World.GET.SolidAt( (int)Position.X, (int)(Position.Y) - 1, (int)(Position.Z - PlayerWidth) ) )
            {
                Position = new Vector3( Position.X, Position.Y, Position.Z + .01f );
            }

            // Keeps height within 0 to 500, whatever the physics did.
            if( Position.Y > 500 )
                Position = new Vector3( Position.X, 500, Position.Z );
            if( Position.Y < 0 )
                Position = new Vector3( Position.X, 0, Position.Z );

            // Update the position, apply walking physics, collisions, etc.
            if( (PeldezaGame.GameDebug != null
                && PeldezaGame.GameDebug.DebugCommandUI.state == PerformanceUtility.GameDebugTools.State.Full)
                    || MenuManager.GET.GetWindowMouseFocus )
                    return;

            // Builds the look direction from camera pitch and yaw; Forward rotated by pitch then
            // yaw gives a unit vector, and Normalize guards against rounding.
            RotationMatrix = Matrix.CreateRotationX( PeldezaGame.GameCamera.UpDownRotation ) * Matrix.CreateRotationY( PeldezaGame.GameCamera.LeftRightRotation );
            LookVector = Vector3.Transform( Vector3.Forward, RotationMatrix );
            LookVector.Normalize();

            // In walking mode the camera follows the body; in fly mode the camera moves on its own
            // and Position is left as it is.
            if( !FlyCamMode )
            {
                // In a new game, jumping is disabled until the intro timeline passes
                // StartGameText4.
                if( GameplayScreen.GET.TimeInSecondsSinceStart > GameplayScreen.GET.StartGameText4 || !GameplayScreen.GET.IsNewGame )
                    UpdatePlayerJump();
                
                OldPos = Position;

                UpdatePosition( in_GameTime );

                // The camera bob is a sine of the walked distance, so it stops when the player
                // stops walking.
                float bob = (float)Math.Sin(HeadBob * 1.5f) * 0.02f;

                // Creates the illusion that the player is walking by adding a slow, vertical bob to the player.
                PeldezaGame.GameCamera.Position = Position + new Vector3( 0, PlayerHeadHeight + bob, 0 );
            }
            else
            {
                // Fly camera: keys move it 5 units per second, or 15 with Left Shift held (see
                // MoveCamera), along the camera's own axes, so it climbs when looking up.
                KeyboardState state = Keyboard.GetState();

                // Free, on-rails flying camera.
                if( state.IsKeyDown( Keys.W ) )
                {
                    MoveCamera( PeldezaGame.GameCamera.rotationMatrix.Forward * 5, in_GameTime );
                }

                if( state.IsKeyDown( Keys.S ) )
                {
                    MoveCamera( -PeldezaGame.GameCamera.rotationMatrix.Forward * 5, in_GameTime );
                }

                if( state.IsKeyDown( Keys.A ) )
                {
                    MoveCamera( -PeldezaGame.GameCamera.rotationMatrix.Right * 5, in_GameTime );
                }

                if( state.IsKeyDown( Keys.D ) )
                {
                    MoveCamera( PeldezaGame.GameCamera.rotationMatrix.Right * 5, in_GameTime );
                }

                if( state.IsKeyDown( Keys.E ) )
                {
                    MoveCamera( PeldezaGame.GameCamera.rotationMatrix.Up * 5, in_GameTime );
                }

                if( state.IsKeyDown( Keys.Q ) )
                {
                    MoveCamera( -PeldezaGame.GameCamera.rotationMatrix.Up * 5, in_GameTime );
                }

                // Left stick adds 5 units per second, plus up to 10 more scaled by the left
                // trigger; for example, with the stick fully forward and the trigger full, it
                // moves 15 units per second.
                PeldezaGame.GameCamera.Position -= PeldezaGame.GameCamera.rotationMatrix.Backward * 5 * in_GameTime.GetElapsedSeconds() * g_Controller.GET.LeftThumbStick().Y;
                PeldezaGame.GameCamera.Position += PeldezaGame.GameCamera.rotationMatrix.Right * 5 * in_GameTime.GetElapsedSeconds() * g_Controller.GET.LeftThumbStick().X;

                PeldezaGame.GameCamera.Position -= PeldezaGame.GameCamera.rotationMatrix.Backward * 10 * in_GameTime.GetElapsedSeconds() * g_Controller.GET.LeftThumbStick().Y * g_Controller.GET.LeftTrigger();
                PeldezaGame.GameCamera.Position += PeldezaGame.GameCamera.rotationMatrix.Right * 10 * in_GameTime.GetElapsedSeconds() * g_Controller.GET.LeftThumbStick().X * g_Controller.GET.LeftTrigger();
            }

            // Runs in both modes, so aiming, digging and placing work from the fly camera too.
            UpdateTargetPoint( in_GameTime );
        }

        #region Jumping
        /// <summary>
        /// Jumps on a double tap of A: two presses less than 600 ms apart. For example, presses at
        /// 0 ms and 400 ms give a difference of 400 and a jump; presses 700 ms apart only reset the
        /// reference time.
        /// </summary>
        private void UpdatePlayerJump()
        {
            if (MenuManager.GET.AnyWindowHasOpen(WindowFocusType.Full, WindowFocusType.Modal))
                return;

            // Cleared each frame, so one double tap causes at most one jump attempt.
            PlayerJustTriedToJump = false;

            // Checks for a double tap.
            if( g_Controller.GET.IsButtonDown( Button.A ) )
            {
                // The time of every press is stored, so three quick presses make two double taps.
                int difference = (int)(DateTime.Now - LastTimeAWasTapped).TotalMilliseconds;

                if( difference < MillisecondsPerJump )
                    PlayerJustTriedToJump = true;

                LastTimeAWasTapped = DateTime.Now;
            }

            // Checks if the jump is allowed, if it is, Jump!
            if (PlayerJustTriedToJump)
            {
                // The jump is allowed only if some foot corner is on a solid cell; the loop runs
                // once per grounded corner, so Velocity.Y is set again each time and the small
                // upward nudge repeats up to four times.
                for( int footPositionNum = 0; footPositionNum < HeadFootCheckCount; footPositionNum++ )
                {
                    if( World.GET.SolidAt( (int)FootPositions[ footPositionNum ].X, (int)FootPositions[ footPositionNum ].Y, (int)FootPositions[ footPositionNum ].Z ) )
                    {
                        // In water the jump speed is scaled by the underwater multiplier and then
                        // by 0.7 more.
                        if( World.GET.BlockAtSafe( (int)PeldezaGame.GameCamera.Position.X, (int)PeldezaGame.GameCamera.Position.Y, (int)PeldezaGame.GameCamera.Position.Z ) == BlockType.Water )
                        {
                            Velocity.Y = Settings.PlayerJumpSpeed * Settings.PlayerUnderwaterJumpMultiplier;
                        }
                        else
                        {
                            Velocity.Y = Settings.PlayerJumpSpeed;
                        }

                        if( World.GET.BlockAtSafe( (int)PeldezaGame.GameCamera.Position.X, (int)PeldezaGame.GameCamera.Position.Y, (int)PeldezaGame.GameCamera.Position.Z ) == BlockType.Water )
                        {
                            Velocity.Y *= .7f;
                        }

                        // Headroom check: a solid cell 0.7 above a head corner ends the method
                        // before the upward nudge, though Velocity.Y has already been set. A solid
                        // cell 1.7 above only cuts the jump speed by 1.35 and stops the head
                        // checks.
                        for( int headPositionNum = 0; headPositionNum < HeadFootCheckCount; headPositionNum++ )
                        {
                            if( World.GET.SolidAt( (int)HeadPositions[ headPositionNum ].X, (int)(HeadPositions[ headPositionNum ].Y + 0.7f), (int)HeadPositions[ headPositionNum ].Z ) )
                                return;

                            if( World.GET.SolidAt( (int)HeadPositions[ headPositionNum ].X, (int)(HeadPositions[ headPositionNum ].Y + 1.7f), (int)HeadPositions[ headPositionNum ].Z ) )
                            {
                                Velocity.Y /= 1.35f;
                                break;
                            }
                        }

                        // Lifts the body 0.025 so the next gravity pass doesn't find the feet
                        // still planted and cancel the jump.
                        Position = new Vector3( Position.X, Position.Y + 0.025f, Position.Z );
                    }
                }
            }
       }

        #endregion

        /// <summary>
        /// Moves the fly camera by the given per-second vector, three times faster with Left Shift
        /// held (15 instead of 5).
        /// </summary>
        private void MoveCamera( Vector3 in_Forward, GameTime in_GameTime )
        {
            if( g_Controller.GET.IsKeyHeld( Keys.LeftShift ) )
            {
                PeldezaGame.GameCamera.Position += in_Forward * 15 * in_GameTime.GetElapsedSeconds();
            }
            else
            {
                PeldezaGame.GameCamera.Position += in_Forward * 5 * in_GameTime.GetElapsedSeconds();
            }
        }

        #region Mining & Placing blocks

        /// <summary>Digs a block.</summary>
        public BlockType DigBlock( float in_Damage, GameTime in_GameTime )
        {
            // Applies one hit of damage to the aimed block and returns its type if the block
            // breaks, otherwise None. Damage is stored per cell in EquipmentManager's
            // BlockDamages, keyed by the truncated target position, so hits add up over frames.
            // Health starts from BlockHelper's digging data.
            BlockType lookingAt = World.GET.BlockAtSafe( (int)targetPoint.X, (int)targetPoint.Y, (int)targetPoint.Z );

            // None and non-diggable blocks return None without touching the damage table.
            if (lookingAt != BlockType.None && lookingAt.IsDiggable())
            {
                // Called before any damage is applied, with the target cell and type, so
                // BlockHelper's digging data matches this block.
                BlockHelper.DiggingBlockData.IsTargetBlockSame(this.targetPointInt, lookingAt);

                Vector3 pos = new Vector3( (int)targetPoint.X, (int)targetPoint.Y, (int)targetPoint.Z );

                DamageBlock block;

                // An existing entry continues damage already taken. Damage is capped at the
                // remaining health, so health stops at zero and doesn't go below it.
                if( EquipmentManager.GET.BlockDamages.TryGetValue( pos, out block ) )
                {
                    if( in_Damage > block.Health )
                        in_Damage = block.Health;

                    block.Health -= in_Damage;

                    // The entry is dropped if health is back at or above max; otherwise its damage
                    // fraction is updated. For example, health 4 of 10 gives Damage 0.4.
                    if( block.Health >= block.MaxHealth )
                        EquipmentManager.GET.BlockDamages.Remove( pos );
                    else
                    {
                        block.Pos = pos;
                        block.Damage = block.Health / block.MaxHealth;
                        BlockHelper.DiggingBlockData.Health = block.Health;
                    }
                }
                else
                {
                    // First hit on a cell: an entry is created only if the hit lowers health below
                    // max. For example, health 10 of 10 and damage 3 give 7 < 10, so the entry
                    // stores Health 7 and Damage 0.7. A zero-damage hit on a fresh block creates
                    // nothing and leaves block null.
                    float healthLeft = BlockHelper.DiggingBlockData.Health;
                    healthLeft -= in_Damage;
                    float maxHealth = BlockHelper.DiggingBlockData.MaxHealth;

                    if( healthLeft < maxHealth )
                    {
                        block = new DamageBlock();

                        block.Health = BlockHelper.DiggingBlockData.Health;
                        block.MaxHealth = BlockHelper.DiggingBlockData.MaxHealth;

                        if( in_Damage > block.Health )
                            in_Damage = block.Health;

                        block.Health -= in_Damage;

                        block.Pos = pos;

                        block.Damage = block.Health / block.MaxHealth;

                        block.BlockType = lookingAt;

                        BlockHelper.DiggingBlockData.Health = block.Health;

                        EquipmentManager.GET.BlockDamages.Add( pos, block );
                    }
                }

                // Breaking: the cell becomes air, regions touching the cell's border are marked
                // and rebuilt, and the placement worker is woken. Then the ray is cast again so
                // the selection box moves off the removed block this frame.
                if (block != null && block.Health <= 0)
                {
                    EquipmentManager.GET.BlockDamages.Remove( pos );

                    Region myRegion = World.GET.AddBlock( (int) targetPoint.X, (int) targetPoint.Y, (int) targetPoint.Z, BlockType.None );
                    World.GetDirtyBorderRegions( myRegion, new Point3D( (int) targetPoint.X, (int) targetPoint.Y, (int) targetPoint.Z ) );
                    World.RebuildDirtyNeighbours( myRegion );
                    World.GET.IsMicroPipeAsleep = false;
                    World.GET.PlacementSignaler.Set();

                    // Allows us to remove the selection box.
                    UpdateTargetPoint( in_GameTime );

                    return lookingAt;
                }

                return BlockType.None;
            }

            return BlockType.None;
        }

        /// <summary>The type of block the player is looking at. BlockType.None if they are not looking at any block.</summary>
        public BlockType BlockAtLook()
        {
            return World.GET.BlockAtSafe( (int)targetPoint.X, (int)targetPoint.Y, (int)targetPoint.Z );
        }

        /// <summary>Places a block.</summary>
        public bool PlaceBlock( BlockType in_BlockType )
        {
            // Places a block into the first empty cell found by stepping back toward the camera
            // from TouchDistance. Placement is refused near the top of the region height, when
            // there is no pointer, when the aimed block can't be attached to, or when the chosen
            // cell is one the player occupies.
            if( (int)targetPoint.Y >= Settings.RegionSizeY - 2 )
            {
                return false;
            }

            BlockType lookingAt = World.GET.BlockAtSafe( (int)targetPoint.X, (int)targetPoint.Y, (int)targetPoint.Z );

            // (-1, -1) marks that no pointer position is available, and then nothing is aimed at.
            if( g_Controller.GET.WorldTouchScreen == new Vector2( -1, -1 ) )
            {
                isTouchingABlock = false;
                return false;
            }

            // Unprojecting the pointer at depths 0 and 1 gives points on the near and far planes;
            // their normalized difference is the ray direction.
            Viewport vp = g_Camera2D.Device.Viewport;

            Vector3 nearSource = vp.Unproject( new Vector3( g_Controller.GET.WorldTouchScreen.X, g_Controller.GET.WorldTouchScreen.Y, 0f ),
                PeldezaGame.GameCamera.Projection, PeldezaGame.GameCamera.View, Matrix.Identity );

            Vector3 farSource = vp.Unproject( new Vector3( g_Controller.GET.WorldTouchScreen.X, g_Controller.GET.WorldTouchScreen.Y, 1f ),
                PeldezaGame.GameCamera.Projection, PeldezaGame.GameCamera.View, Matrix.Identity );

            Vector3 direction = Vector3.Normalize( farSource - nearSource );

            if( lookingAt != BlockType.None && lookingAt.IsCanAttachTo() )
            {
                // Walks back along the ray in 0.05 steps from the hit distance, stopping before
                // 0.9, so the block lands in the empty cell just in front of the hit face, and
                // never right at the camera.
                for( float Value = TouchDistance; Value > 0.9f; Value -= 0.05f )
                {
                    targetPointPlace = nearSource + (direction * Value);

                    if( World.GET.BlockAtSafe( (int)targetPointPlace.X, (int)targetPointPlace.Y, (int)targetPointPlace.Z ) == BlockType.None )
                    {
                        // Only the first empty cell is tried: if the player occupies it, the
                        // method returns false instead of searching further.
                        foreach( Point3D p in PlayerInsideBlocks )
                            if( new Point3D( (int)targetPointPlace.X, (int)targetPointPlace.Y, (int)targetPointPlace.Z ) == p )
                                return false;

                        World.GET.AddBlock( (int)targetPointPlace.X, (int)targetPointPlace.Y, (int)targetPointPlace.Z, in_BlockType );

                        PeldezaGame.GameAudioManager.PlaySound( SoundEffects.PlaceBlock );

                        World.GET.IsMicroPipeAsleep = false;
                        World.GET.PlacementSignaler.Set();

                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        
        /// <summary>
        /// Casts a ray from the pointer and records the first solid-looking hit in targetPoint,
        /// targetPointInt, TouchDistance and CurrentlyTouchingBlock, and draws a pulsing selection
        /// box around it. The ray is sampled every 0.2 units from 0.51 to 3.51, which is 16
        /// samples, so the reach is about 3.5 blocks and a very thin corner can be skipped between
        /// samples.
        /// </summary>
        public void UpdateTargetPoint( GameTime in_GameTime )
        {
            Color color = Color.Black;

            CurrentlyTouchingBlock = BlockType.None;

            // The ray is rebuilt from the camera and pointer inside each step; the values are the
            // same every step, only the distance VR changes.
            for( float VR = .51f; VR < 3.6f; VR += .2f )
            {
                if( g_Controller.GET.WorldTouchScreen == new Vector2( -1, -1 ) )
                {
                    isTouchingABlock = false;
                    return;
                }
                
                Viewport vp = g_Camera2D.Device.Viewport;
                
                Vector3 nearSource = vp.Unproject( new Vector3( g_Controller.GET.WorldTouchScreen.X, g_Controller.GET.WorldTouchScreen.Y, 0f ),
                    PeldezaGame.GameCamera.Projection, PeldezaGame.GameCamera.View, Matrix.Identity );
                
                Vector3 farSource = vp.Unproject( new Vector3( g_Controller.GET.WorldTouchScreen.X, g_Controller.GET.WorldTouchScreen.Y, 1f ),
                    PeldezaGame.GameCamera.Projection, PeldezaGame.GameCamera.View, Matrix.Identity );
                
                Vector3 direction = Vector3.Normalize( farSource - nearSource );
                
                targetPoint = nearSource + direction * VR;
                targetPointInt = new Vector3( (int)targetPoint.X, (int)targetPoint.Y, (int)targetPoint.Z );
                
                if( g_Controller.GET.IsKeyDown( Keys.L ) )
                    BallManager.GET.AddDebugBall( new Vector3( targetPoint.X, targetPoint.Y, targetPoint.Z ), Color.White.ToVector3(), Vector3.One, PeldezaMath.Rand.Next( 100, 100000 ) );

                BlockType lookingAt = World.GET.BlockAtSafe( (int)targetPoint.X, (int)targetPoint.Y, (int)targetPoint.Z );

                // Only block types ordered after Mushroom in the enum count as hits, so air and
                // types up to Mushroom let the ray pass through.
                if( lookingAt > BlockType.Mushroom )
                {
                    CurrentlyTouchingBlock = lookingAt;
                    // The box is centred on the cell and its size pulses by about ±0.014 around
                    // 1.09 at two radians per second of game time.
                    g_LineManager.AddBox( targetPointInt + Vector3.One / 2f, new Vector3( 1.09f + ( (float)Math.Sin(in_GameTime.TotalGameTime.TotalSeconds * 2) * .014f ) ), color );

                    isTouchingABlock = true;
                    TouchDistance = VR;
                    return;
                }
            }
        }

        #region Player Physics
        /// <summary>
        /// Turns stick input into horizontal velocity and moves the body. The move is tried whole
        /// first; if blocked, it is tried as separate Z and X parts so the player slides along
        /// walls. Movement is skipped while a full or modal window is open or the player is dead.
        /// </summary>
        private void UpdatePosition( GameTime in_GameTime )
        {
            if(MenuManager.GET.AnyWindowHasOpen(WindowFocusType.Full, WindowFocusType.Modal))
                return;

            if( GameplayStats.Health <= 0 )
                return;

            // LeftThumbStick(1) supplies the walking input; the stick's Y maps to the Z direction.
            Vector3 direction = Vector3.Zero;

            direction.X += g_Controller.GET.LeftThumbStick( 1 ).X;
            direction.Z += g_Controller.GET.LeftThumbStick( 1 ).Y;
            
            // New-game intro: no walking before StartGameText4, and a rising scale from
            // SlowLerpCapped between StartGameText4 and StartGameText5.
            if (GameplayScreen.GET.IsNewGame && GameplayScreen.GET.TimeInSecondsSinceStart < GameplayScreen.GET.StartGameText5)
            {
                if( GameplayScreen.GET.TimeInSecondsSinceStart > GameplayScreen.GET.StartGameText4 )
                {
                    float duration = GameplayScreen.GET.StartGameText5 - GameplayScreen.GET.StartGameText4;
                    float currentTime = GameplayScreen.GET.TimeInSecondsSinceStart - GameplayScreen.GET.StartGameText4;

                    float value = PeldezaMath.SlowLerpCapped( currentTime, duration );

                    direction *= value;
                }
                else
                {
                    direction = Vector3.Zero;
                }
            }

            // Step sounds play near the peak of the same sine the hand sway uses, at least 0.2 s
            // apart, and alternate between left and right pan (±0.3).
            if( direction != Vector3.Zero )
            {
                TimeTillWalkSound -= in_GameTime.GetElapsedSeconds();

                float stepWave = (float)Math.Sin( HeadBob * 1.6 );

                if( stepWave > .9f && TimeTillWalkSound <= 0 )
                {
                    LeftOrRightStep = !LeftOrRightStep;

                    if( LeftOrRightStep )
                        PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Step, 0.3f, PeldezaMath.Rand.NextFloat( -0.5f, 0.5f ), 0.3f );
                    else
                        PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Step, 0.3f, PeldezaMath.Rand.NextFloat( -0.5f, 0.5f ), -0.3f );

                    TimeTillWalkSound = 0.2f;
                }

                // Normalizing gives every non-zero input unit length before the speed scaling that
                // follows.
                direction.Normalize();
            }



            if( World.GET.BlockAtSafe( (int)PeldezaGame.GameCamera.Position.X, (int)PeldezaGame.GameCamera.Position.Y, (int)PeldezaGame.GameCamera.Position.Z )
                == BlockType.Water )
                direction *= Settings.PlayerUnderwaterMovementMultiplier;

            direction *= Settings.PlayerMoveSpeed * (float)in_GameTime.ElapsedGameTime.TotalSeconds;

            // Rotates the input by the camera yaw, so forward on the stick means forward in the
            // view.
            Vector3 worldDirection = Vector3.Transform( direction, Matrix.CreateRotationY( PeldezaGame.GameCamera.LeftRightRotation ) );

            Velocity.X += worldDirection.X;
            Velocity.Z += worldDirection.Z;

            // Velocity builds up input and is then damped each frame, so the steady speed is a /
            // (1 - k) - a for damping k. For example, with input a per frame: 0.7 gives about
            // 2.33a, while the 0.8 damping with Left Shift gives 4a, the running speed.
            if (g_Controller.GET.IsKeyHeld( Keys.LeftShift ) )
            {
                Velocity.X *= 0.8f;
                Velocity.Z *= 0.8f;
            }
            else
            {
                Velocity.X *= 0.7f;
                Velocity.Z *= 0.7f;
            }

            // Stored before collision, so it holds the intended speed even when the move is
            // blocked.
            SpeedAtFrameEnd = Velocity;

            Vector3 velVec = new Vector3( Velocity.X, 0.0f, Velocity.Z );

            // Only X and Z are moved here; vertical movement is done in ApplyGravity.
            if( TryToMoveTo( velVec, in_GameTime ) )
                return;
            // We're going to attempt to separate the movement vectors so that if one cannot move (e.g. it hits a white block),
            // the other can still move (like CraftWorld).

            EnableSliding = true;
            // Z is tried first and X second; the X result decides the early return, and in both
            // cases sliding mode is turned off before leaving.
            TryToMoveTo( new Vector3( 0, 0, velVec.Z ), in_GameTime );
            if( TryToMoveTo( new Vector3( velVec.X, 0, 0 ), in_GameTime ) )
            {
                EnableSliding = false;
                return;
            }

            EnableSliding = false;
        }

        // Applies collision to the player. Also adds screen shake etc.
        private void ApplyGravity( float Delta )
        {
            // Runs one gravity and ground-contact step. Gravity is added only when at least one
            // foot corner is off solid ground. Landing on a top surface can cause fall damage.
            // With all four feet planted the body is snapped to stand on the floor, and a solid
            // cell at head corners stops upward motion. The body is then moved by the vertical
            // velocity.
            bool feetPlanted = true;
            for( int i = 0; i < HeadFootCheckCount; i++ )
            {
                FootOnSolid[ i ] = World.GET.SolidAt( (int)FootPositions[ i ].X, (int)FootPositions[ i ].Y, (int)FootPositions[ i ].Z );
                if( !FootOnSolid[ i ] )
                    feetPlanted = false;
            }

            // Keep the player a certain height above the ground.
            if( !feetPlanted )
            {
                Velocity.Y += Settings.PlayerGravity*Delta;
            }

            // Each corner is checked on its own, so the landing, snapping and head checks can all
            // run up to four times in one step.
            for (int i = 0; i < HeadFootCheckCount; i++)
            {
                // Check the players footing.
                if (World.GET.SolidAt((int)FootPositions[i].X, (int)FootPositions[i].Y, (int)FootPositions[i].Z))
                {
                    // Only a solid cell with air above it counts as a landing surface, which keeps
                    // walls from causing fall damage.
                    if (!World.GET.SolidAt((int)FootPositions[i].X, (int)FootPositions[i].Y + 1, (int)FootPositions[i].Z))
                    {
                        if( Velocity.Y < 0 )
                        {
                            // No fall damage, and no zeroing of downward speed here, during the
                            // first 10 seconds of a new game, so the opening drop can't hurt.
                            if( GameplayScreen.GET.TimeInSecondsSinceStart > 10 || !GameplayScreen.GET.IsNewGame )
                            {
                                // A fall speed of five or more hurts. For example, a speed of 10
                                // gives 2, squared to 4, which costs 120 health and shakes the
                                // camera; a speed of 4 gives 0.8 and only stops the fall.
                                float FallDamage = Math.Abs( Velocity.Y / 5 );

                                if( FallDamage >= 1f )
                                {
                                    FallDamage *= FallDamage;

                                    PeldezaGame.GameAudioManager.PlaySound( SoundEffects.Damage );

                                    GameplayStats.Health -= FallDamage * 30;

                                    ShakeCamera( FallDamage );
                                }

                                Velocity.Y = 0;
                            }
                        }
                    }

                    if (feetPlanted)
                    {
                        // Snaps the body so Position is 2.45 above the floor cell's bottom. For
                        // example, a floor cell at y = 10 puts Position.Y at 12.45, which keeps
                        // the feet (1.5 below) inside cell 10.
                        int yFloor = (int) FootPositions[i].Y;
                        Position = new Vector3(Position.X, (float)(yFloor + 1 + 1.45), Position.Z);
                        Velocity.Y = 0;

                        // If all four corner cells one below Position are also solid, the body is
                        // lifted 0.1 so it doesn't stay sunk in a raised floor.
                        if (World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[0].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[0].Z)) &&
                            World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[1].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[1].Z)) &&
                            World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[2].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[2].Z)) &&
                            World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[3].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[3].Z)))
                        {
                            Position = new Vector3(Position.X, Position.Y + 0.1f, Position.Z);
                        }
                    }
                }

                // Ceiling check: a solid cell just above a head corner, with no solid cells below
                // the body's corners, stops upward speed and places Position just under that
                // cell's lower edge.
                if (World.GET.SolidAt((int)HeadPositions[i].X, (int)(HeadPositions[i].Y + 0.02f), (int)HeadPositions[i].Z) &&
                    World.GET.SolidAt((int)HeadPositions[i].X, (int)(HeadPositions[i].Y + 0.02f), (int)HeadPositions[i].Z) &&

                    !World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[0].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[0].Z)) &&
                    !World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[1].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[1].Z)) &&
                    !World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[2].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[2].Z)) &&
                    !World.GET.SolidAt((int)(Position.X + PlayerCheckPositions[3].X), (int)(Position.Y) - 1, (int)(Position.Z + PlayerCheckPositions[3].Z)))
                {
                    int yFloor = (int)HeadPositions[i].Y;
                    Velocity.Y = 0;
                    Position = new Vector3(Position.X, yFloor - 0.01f, Position.Z);
                }
            }

            // Vertical motion from velocity is applied last, after all snapping in this step.
            Position = new Vector3(Position.X, Position.Y + Velocity.Y * Delta, Position.Z);
        }

        /// <summary>
        /// Scales the shake and vibration with fall damage, clamped to fixed ranges. For example,
        /// damage 4 gives shake strength 35 (20 + 15, at the cap) and duration 0.7 (1.6 capped),
        /// and vibration of 0.8 on both motors when enabled.
        /// </summary>
        private void ShakeCamera( float in_FallDamage )
        {
            PeldezaGame.GameCamera.Shake( PeldezaMath.CapValue( in_FallDamage * 5f + 15f, 0.1f, 35f ), PeldezaMath.CapValue( in_FallDamage / 2.5f, 0.1f, 0.7f ) );

            if( Settings.GameSettings.EnableVibration )
                CameraShake.VibrationManager.Vibrate( PlayerIndex.One, PeldezaMath.CapValue( 0.4f + in_FallDamage / 10f, 0.0f, 1.0f ), PeldezaMath.CapValue( 0.4f + in_FallDamage / 10f, 0.0f, 1.0f ), PeldezaMath.CapValue( in_FallDamage / 2.5f, 0.1f, 0.7f ) );
        }

        /// <summary>
        /// Rebuilds the four corner offsets (±PlayerWidth in X and Z, with 0.1 up) and the foot and
        /// head probe points from the current Position. It has to run again whenever Position
        /// changes before the next collision check.
        /// </summary>
        private void ConstructPositions()
        {
            PlayerCheckPositions[0] = new Vector3(PlayerWidth, 0.1f, PlayerWidth);
            FootPositions[0] = Position + new Vector3(0f, -1.6f, 0f) + PlayerCheckPositions[0];
            HeadPositions[0] = Position + PlayerCheckPositions[0];

            PlayerCheckPositions[1] = new Vector3(-PlayerWidth, 0.1f, -PlayerWidth);
            FootPositions[1] = Position + new Vector3(0f, -1.6f, 0f) + PlayerCheckPositions[1];
            HeadPositions[1] = Position + PlayerCheckPositions[1];


            PlayerCheckPositions[2] = new Vector3(-PlayerWidth, 0.1f, PlayerWidth);
            FootPositions[2] = Position + new Vector3(0f, -1.6f, 0f) + PlayerCheckPositions[2];
            HeadPositions[2] = Position + PlayerCheckPositions[2];

            PlayerCheckPositions[3] = new Vector3(PlayerWidth, 0.1f, -PlayerWidth);
            FootPositions[3] = Position + new Vector3(0f, -1.6f, 0f) + PlayerCheckPositions[3];
            HeadPositions[3] = Position + PlayerCheckPositions[3];
        }

        /// <summary>
        /// Moves the body by testVector only if all four corners of the new position pass TryMove,
        /// checked in order and stopping at the first failure. Moves shorter than 0.0001 count as
        /// success and do nothing.
        /// </summary>
        private bool TryToMoveTo(Vector3 testVector, GameTime in_GameTime)
        {
            float d = testVector.Length();

            if (d < 0.0001f)
            {
                return true;
            }

            Vector3 nextPlayerPos = Position + testVector;

            // Each corner is probed at two heights: 0.1 above Position and 1.1 below it.
            Vector3 UpperPoint = nextPlayerPos + new Vector3(PlayerWidth, 0.1f, PlayerWidth);
            Vector3 LowerPoint = nextPlayerPos + new Vector3(PlayerWidth, -1.1f, PlayerWidth);

            if (TryMove(UpperPoint, LowerPoint, nextPlayerPos, testVector))
            {
                UpperPoint = nextPlayerPos + new Vector3(-PlayerWidth, 0.1f, -PlayerWidth);
                LowerPoint = nextPlayerPos + new Vector3(-PlayerWidth, -1.1f, -PlayerWidth);

                if (TryMove(UpperPoint, LowerPoint, nextPlayerPos, testVector))
                {
                    UpperPoint = nextPlayerPos + new Vector3(PlayerWidth, 0.1f, -PlayerWidth);
                    LowerPoint = nextPlayerPos + new Vector3(PlayerWidth, -1.1f, -PlayerWidth);

                    if (TryMove(UpperPoint, LowerPoint, nextPlayerPos, testVector))
                    {
                        UpperPoint = nextPlayerPos + new Vector3(-PlayerWidth, 0.1f, PlayerWidth);
                        LowerPoint = nextPlayerPos + new Vector3(-PlayerWidth, -1.1f, PlayerWidth);

                        if (TryMove(UpperPoint, LowerPoint, nextPlayerPos, testVector))
                        {
                            // A successful move also advances the walk phase by six times its
                            // length; for example, a 0.05 step adds 0.3 to HeadBob.
                            Position += testVector;

                            if( testVector != Vector3.Zero )
                                HeadBob += testVector.Length() * 6f;

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tests one corner of a planned move. It fails if the upper probe is in a solid cell, and
        /// passes if both probes are free. When only the lower probe is blocked, it passes only in
        /// sliding mode and only if the move doesn't bring the player closer to the centre of that
        /// blocked cell (with 0.001 tolerance), so the player can slide along or away from a block
        /// but not into it.
        /// </summary>
        private bool TryMove(Vector3 UpperPoint, Vector3 LowerPoint, Vector3 NewPlayerPos, Vector3 MoveAmount)
        {
            // In sliding mode, a move along one axis keeps the probes at the current position on
            // the other axis, so the unused axis can't hit a block.
            if (this.EnableSliding)
            {
                if( MoveAmount.X == 0 )
                    UpperPoint.X = LowerPoint.X = Position.X;

                if( MoveAmount.Z == 0 )
                    UpperPoint.Z = LowerPoint.Z = Position.Z;
            }

            Vector3 BlockPos;
            float OldDis;
            float NewDis;

            if (!World.GET.SolidAt((int)UpperPoint.X, (int)UpperPoint.Y, (int)UpperPoint.Z))
            {
                if (!World.GET.SolidAt((int)LowerPoint.X, (int)LowerPoint.Y, (int)LowerPoint.Z))
                {
                    return true;
                }
                if (EnableSliding)
                {
                    BlockPos = new Vector3((int)LowerPoint.X, (int)LowerPoint.Y, (int)LowerPoint.Z) + new Vector3(0.5f, 0.5f, 0.5f);
                    OldDis = Vector3.DistanceSquared(BlockPos, Position);
                    NewDis = Vector3.DistanceSquared(BlockPos, NewPlayerPos);

                    if (NewDis >= OldDis - 0.001f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Saving & Loading
        /// <summary>
        /// Queues three saves: inventory and belt into the world's Player/Backpack folder, and
        /// position, view and stats into Player/PlayerData.dat.
        /// </summary>
        public void SavePlayer()
        {
            g_SaveManager.GET.Save( new SaveTask( Craft_World.Inventory.Inventory.GET.SaveInventory ), PlayerInventoryFileName + InventoryExtension, WorldPlayerSaveFileName + "/" + InventoryDirectory, false );

            g_SaveManager.GET.Save( new SaveTask( Craft_World.Inventory.Inventory.GET.SaveBelt ), PlayerBeltFileName + InventoryExtension, WorldPlayerSaveFileName + "/" + InventoryDirectory, false );
            
            g_SaveManager.GET.Save( new SaveTask( SavePlayerData ), PlayerDataFileName + PlayerSaveFileExtension, WorldPlayerSaveFileName, false );
        }

        /// <summary>
        /// Write order is the file format: version, position, pitch, yaw, sky angle, stats, spawn
        /// position, stone flag. LoadPlayerData reads in the same order, so both must change
        /// together.
        /// </summary>
        private void SavePlayerData( StreamWriter sw )
        {
            MyExtensions.WriteLine( SaveFileVersion, sw );

            MyExtensions.WriteLine( Position, sw );
            MyExtensions.WriteLine( PeldezaGame.GameCamera.UpDownRotation, sw );
            MyExtensions.WriteLine( PeldezaGame.GameCamera.LeftRightRotation, sw );
            MyExtensions.WriteLine( SkyDome.GET.Theta, sw );

            GameplayStats.Save( sw );

            MyExtensions.WriteLine( SpawnPosition, sw );
            MyExtensions.WriteLine( HasPlacedResurrectionStone, sw );
        }

        /// <summary>
        /// Default spawn is at the same X and Z, 240 regions in plus 8.5, at height 64. For
        /// example, with a region size of 16 that is 3848.5 on both axes.
        /// </summary>
        public Vector3 GetDefaultSpawnPosition
        {
            get
            {
                return new Vector3((24 * Settings.RegionSizeXZ) * 10 + 8.5f, 64f, (24 * Settings.RegionSizeXZ) * 10 + 8.5f);
            }
        }

        /// <summary>
        /// Resets position and velocity before loading, so they have sensible values if the saved
        /// data is missing or incomplete.
        /// </summary>
        public void LoadPlayerDefaults()
        {
            Position = GetDefaultSpawnPosition;

            Velocity = Vector3.Zero;
        }

        /// <summary>
        /// The order matters: LoadPlayerDefaults first, so saved values loaded after it replace the
        /// defaults.
        /// </summary>
        public void LoadPlayer()
        {
            LoadPlayerDefaults();

            g_SaveManager.GET.Load( new LoadTask( Craft_World.Inventory.Inventory.GET.LoadInventory ), PlayerInventoryFileName + InventoryExtension, WorldPlayerSaveFileName + "/" + InventoryDirectory + "/", true, false );

            g_SaveManager.GET.Load( new LoadTask( Craft_World.Inventory.Inventory.GET.LoadBelt ), PlayerBeltFileName + InventoryExtension, WorldPlayerSaveFileName + "/" + InventoryDirectory + "/", true, false );

            g_SaveManager.GET.Load( new LoadTask( LoadPlayerData ), PlayerDataFileName + PlayerSaveFileExtension, WorldPlayerSaveFileName + "/", true, false );
        }

        /// <summary>
        /// Reads fields in the order SavePlayerData wrote them; the value read first is the version
        /// number.
        /// </summary>
        private void LoadPlayerData( StreamReader sr )
        {
            int version = MyExtensions.Read( int.MaxValue, sr );

            // Any exception while reading position, view, sky angle or stats is ignored, and the
            // values read before it are kept; reading then goes on with the spawn fields from
            // wherever the stream stopped.
            try
            {
                Position = MyExtensions.Read( Position, sr );
                PeldezaGame.GameCamera.UpDownRotation = MyExtensions.Read( float.MinValue, sr );
                PeldezaGame.GameCamera.LeftRightRotation = MyExtensions.Read( float.MinValue, sr );
                SkyDome.GET.Theta = MyExtensions.Read( SkyDome.GET.Theta, sr );

                GameplayStats.Load( sr );
            }
            catch( Exception )
            {
            }

            // Resets the death overlay to transparent on every load.
            DEATHbackgroundAlpha = new Color( 1f, 1f, 1f, 0f );

            SpawnPosition = MyExtensions.Read( Vector3.Zero, sr );
            HasPlacedResurrectionStone = MyExtensions.Read( false, sr );
        }
        #endregion
    }
}
