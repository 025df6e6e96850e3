/*
 * Runs six player checks (walking, jumping, falling, swimming, mouse look, death and respawn) in a
 * single visit to the world, on a 9x9 rock floor at height FloorY built near the player. Every
 * block placed is recorded in Built, so each check can remove what it added while the floor stays.
 * Before every check the player is stood at the same spot facing +X; afterwards the keys are
 * released. A fixed time step keeps frames comparable, and the finally block restores it, removes
 * every built block and leaves the world even when a check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Craft_World;
using Craft_World.Network;
using Craft_World.WorldEngine;
using GameStateManagement;
using LanraVan;
using LanraVan.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NortaLor.Source;
using NORTALOR;
using NORTALOR.MATH;
using Xunit;

namespace CraftWorld.Tests
{
    /// <summary>
    /// The player's jobs in one visit to World 1 (tests of other classes may run between two visits),
    /// past its intro, on a 9x9 floor built in the sky where the player stands and taken away before leaving.
    /// </summary>
    public class PlayerTests
    {
        const int FloorY = 100;
        /// <summary>
        /// The floor's corner, set from the player's position when the test starts; Built keeps the
        /// cells in build order so the newest can be removed first.
        /// </summary>
        static int X0, Z0;
        static readonly List<Point3D> Built = new List<Point3D>();

        static void Build(BlockType in_Type, int in_X, int in_Y, int in_Z)
        {
            World.GET.AddBlock(X0 + in_X, FloorY + in_Y, Z0 + in_Z, in_Type);
            Built.Add(new Point3D(X0 + in_X, FloorY + in_Y, Z0 + in_Z));
        }

        static void RemoveBuiltFrom(int in_Index)
        {
            // Cells are removed from the end down to in_Index, so passing the count taken before a
            // check keeps the floor, and 0 removes everything.
            for (int i = Built.Count - 1; i >= in_Index; i--)
            {
                World.GET.AddBlock(Built[i].X, Built[i].Y, Built[i].Z, BlockType.None);
                Built.RemoveAt(i);
            }
        }

        /// <summary>Stands the player on the floor, still, facing +X.</summary>
        static void StandAt(MainGame in_Game, float in_X, float in_Z)
        {
            // FloorY + 2.45 is the height at which the fall check expects the player to come to
            // rest on the floor. Rotation -PiOver2 faces +X, and running frames for 0.5 with a
            // condition that is never true lets the player settle.
            Player.GET.Position = new Vector3(X0 + in_X, FloorY + 2.45f, Z0 + in_Z);
            Player.GET.Velocity = Vector3.Zero;
            PeldezaGame.GameCamera.LeftRightRotation = -MathHelper.PiOver2;
            PeldezaGame.GameCamera.UpDownRotation = 0;
            GameHost.RunFramesUntil(in_Game, () => false, 0.5);
        }

        static void Frames(MainGame in_Game, int in_Count)
        {
            for (int i = 0; i < in_Count; i++)
                in_Game.RunOneFrame();
        }

        [Fact]
        public void ThePlayerWalksJumpsFallsSwimsLooksDiesAndRespawns()
        {
            GameHost.Run(game =>
            {
                GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen && s.ScreenState == ScreenState.Active), 30);
                GameHost.EnterWorld(game);
                // as the intro leaves them when it ends
                GameplayScreen.GET.IsNewGame = false;
                Player.GET.PlayerHeadHeight = 0.3f;
                // The region corner plus 4 keeps the 9 floor cells inside one region: a player at
                // x = 37.6 gives 32 + 4 = 36, so the floor spans x 36 to 44 of the region 32 to
                // 47.
                X0 = (int)Player.GET.Position.X / 16 * 16 + 4;
                Z0 = (int)Player.GET.Position.Z / 16 * 16 + 4;
                // The floor is built only once the region under it exists and has finished
                // generating.
                Assert.True(GameHost.RunFramesUntil(game, () => World.GET.RegionsInMemory[X0 / 16 * 16, Z0 / 16 * 16] != null
                    && World.GET.RegionsInMemory[X0 / 16 * 16, Z0 / 16 * 16].AsyncGeneratingDone, 30));
                for (int x = 0; x < 9; x++)
                    for (int z = 0; z < 9; z++)
                        Build(BlockType.Rock, x, 0, z);
                game.IsFixedTimeStep = true; // the same step every frame, so speeds compare frame for frame
                try
                {
                    foreach (Action<MainGame> job in new Action<MainGame>[] { WalkingIntoAWallStopsAtIt, ADoubleTapOfSpaceJumpsFromTheGroundButNotUnderABlock,
                        AFallFromHeightCostsHealth, WaterSlowsWalking, TheMouseTurnsTheCameraAndItsPitchStopsStraightUp, AtNoHealthThePlayerDiesAndRespawnsWithFullHealth })
                    {
                        // Built.Count here marks where the floor ends, so the cleanup after the
                        // check removes only that check's blocks.
                        int floor = Built.Count;
                        StandAt(game, 1.5f, 4.5f);
                        job(game);
                        GameHost.HoldKeys();
                        RemoveBuiltFrom(floor);
                    }
                }
                finally
                {
                    game.IsFixedTimeStep = false;
                    GameHost.HoldKeys();
                    RemoveBuiltFrom(0);
                    GameHost.LeaveWorld(game);
                }
            });
        }

        static void WalkingIntoAWallStopsAtIt(MainGame in_Game)
        {
            // A two-high wall stands at cell x = 5 across the player's row z = 4.
            Build(BlockType.Rock, 5, 1, 4);
            Build(BlockType.Rock, 5, 2, 4);
            float startY = Player.GET.Position.Y;

            GameHost.HoldKeys(Keys.W);
            Frames(in_Game, 180);

            // After 180 frames of W the player stops 0.2 to 0.3 short of the wall face at x = 5,
            // without drifting sideways or climbing.
            Assert.InRange(Player.GET.Position.X - X0, 4.7f, 4.8f);
            Assert.InRange(Player.GET.Position.Z - Z0, 4.45f, 4.55f);
            Assert.Equal(startY, Player.GET.Position.Y, 2);

            // turned off the wall's normal, the walk slides along it
            PeldezaGame.GameCamera.LeftRightRotation += 0.5f;
            Frames(in_Game, 10);
            Assert.InRange(Player.GET.Position.X - X0, 4.7f, 4.8f);
            Assert.InRange(Player.GET.Position.Z - Z0, 4.2f, 4.45f);
        }

        static float JumpPeak(MainGame in_Game)
        {
            float start = Player.GET.Position.Y, peak = start;
            // Two presses of Space make the double tap; the highest y over the following 90 frames
            // is kept, and the player must be back on the floor by the end.
            GameHost.Press(in_Game, Keys.Space);
            GameHost.Press(in_Game, Keys.Space);
            for (int i = 0; i < 90; i++)
            {
                in_Game.RunOneFrame();
                peak = Math.Max(peak, Player.GET.Position.Y);
            }
            Assert.Equal(start, Player.GET.Position.Y, 2);
            return peak - start;
        }

        static void ADoubleTapOfSpaceJumpsFromTheGroundButNotUnderABlock(MainGame in_Game)
        {
            Assert.InRange(JumpPeak(in_Game), 0.3f, 1.2f);

            // A block at height 3 over the player's cell (1, 4) must hold the jump to at most
            // 0.05.
            Build(BlockType.Rock, 1, 3, 4);
            Assert.InRange(JumpPeak(in_Game), 0f, 0.05f);
        }

        static void AFallFromHeightCostsHealth(MainGame in_Game)
        {
            Player.GET.GameplayStats.Health = Player.GET.GameplayStats.MaxHealth;
            // A drop of 3 must land back on the floor and cost some health without killing,
            // leaving Health between 1 and 99; full health is then restored.
            Player.GET.Position += new Vector3(0, 3, 0);
            Frames(in_Game, 90);

            Assert.Equal(FloorY + 2.45f, Player.GET.Position.Y, 2);
            Assert.InRange(Player.GET.GameplayStats.Health, 1f, 99f);
            Player.GET.GameplayStats.Health = Player.GET.GameplayStats.MaxHealth;
        }

        static void WaterSlowsWalking(MainGame in_Game)
        {
            GameHost.HoldKeys(Keys.W);
            Frames(in_Game, 30);
            // The dry speed is read after 30 frames of walking; the check below needs a fixed time
            // step so the two speeds are read at the same point.
            float dry = Player.GET.Velocity.X;
            GameHost.HoldKeys();

            // Water fills height 2 of the player's row from x = 1 to 8, and walking through it
            // must go at 0.75 of the dry speed, to 2 decimals.
            for (int x = 1; x < 9; x++)
                Build(BlockType.Water, x, 2, 4);
            StandAt(in_Game, 1.5f, 4.5f);
            GameHost.HoldKeys(Keys.W);
            Frames(in_Game, 30);

            Assert.Equal(0.75f, Player.GET.Velocity.X / dry, 2);
        }

        static void TheMouseTurnsTheCameraAndItsPitchStopsStraightUp(MainGame in_Game)
        {
            Point centre = new Point(g_EngineConstants.BBWidthDiv2, g_EngineConstants.BBHeightDiv2);
            for (int i = 0; i < 20; i++)
            {
                // Each frame the mouse is put 20 pixels right of and 200 above the centre: the yaw
                // must fall more than 0.2 below -PiOver2, and the pitch must stop at exactly
                // PiOver2.
                Mouse.SetPosition(centre.X + 20, centre.Y - 200);
                in_Game.RunOneFrame();
            }

            Assert.True(PeldezaGame.GameCamera.LeftRightRotation < -MathHelper.PiOver2 - 0.2f);
            Assert.Equal(MathHelper.PiOver2, PeldezaGame.GameCamera.UpDownRotation, 4);
        }

        static void AtNoHealthThePlayerDiesAndRespawnsWithFullHealth(MainGame in_Game)
        {
            // a resurrection stone's spawn on the floor (the default spawn's height over the world's random ground may cost a fall)
            Player.GET.HasPlacedResurrectionStone = true;
            Player.GET.SpawnPosition = new Vector3(X0 + 4, FloorY + 1, Z0 + 4);
            // The respawn is expected half a cell into the spawn cell in x and z.
            Vector3 spawn = Player.GET.SpawnPosition + new Vector3(.5f);
            Player.GET.GameplayStats.Health = 0;

            // At zero health the death overlay must appear within the limit of 10, full health
            // must return within 30 at the spawn, and once the recent-death flag clears the
            // overlay must be fully transparent.
            Assert.True(GameHost.RunFramesUntil(in_Game, () => Player.GET.DEATHbackgroundAlpha.A > 0, 10));
            Assert.True(GameHost.RunFramesUntil(in_Game, () => Player.GET.GameplayStats.Health == Player.GET.GameplayStats.MaxHealth, 30));
            Assert.Equal(spawn.X, Player.GET.Position.X, 2);
            Assert.Equal(spawn.Z, Player.GET.Position.Z, 2);
            Assert.True(GameHost.RunFramesUntil(in_Game, () => !Player.GET.HasPlayerDiedInTheLast10Seconds, 30));
            Assert.Equal(0, Player.GET.DEATHbackgroundAlpha.A);
            Assert.Equal(Player.GET.GameplayStats.MaxHealth, Player.GET.GameplayStats.Health);
            Player.GET.HasPlacedResurrectionStone = false;
        }
    }
}
