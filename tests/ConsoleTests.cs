/*
 * Tests of the in-game console run against a live game. Run executes a line the way Enter does and
 * returns what the command wrote to the console. It swaps Console.Out for a buffer and always
 * restores it. One test types a command character by character through the window's text-input
 * event, and checks that keys pressed while the console has focus do not reach the game. The
 * others check teleport and block commands against the world, fog and far-plane settings, ball
 * commands, the Startup script, the wrong-argument messages, and how quoted text splits into
 * arguments. Each test that changes world, player or settings puts them back before leaving.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Craft_World.Inventory;
using Craft_World.WorldEngine;
using LanraVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NORTALOR.RENDERING_3D;
using NortaLor.Source;
using Xunit;

namespace CraftWorld.Tests
{
    /// <summary>The in-game console and the commands CommandManager registers on it.</summary>
    public class ConsoleTests
    {
        /// <summary>Runs a line as the console does on Enter; returns what it echoed.</summary>
        static string Run(string in_Line)
        {
            // Output is captured by swapping Console.Out, since the commands echo through the
            // console writer.
            StringWriter output = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(output);
            try
            {
                PeldezaGame.GameDebug.DebugCommandUI.ExecuteCommand(in_Line);
            }
            finally
            {
                // Restored in finally, so a throwing command does not leave later output going to
                // this buffer.
                Console.SetOut(old);
            }
            return output.ToString();
        }

        static int Held(BlockType in_Type)
        {
            // Total quantity of in_Type across belt and backpack, so a give can be checked by the
            // change however it was split over stacks.
            return Inventory.GET.PlayerBelt.Cast<InventoryStack>().Concat(Inventory.GET.PlayerInventory.Cast<InventoryStack>())
                .Where(s => s.MyBlockType == in_Type).Sum(s => s.StackQuantity);
        }

        [Fact]
        public void TypedLineRunsOnEnterAndTheGameIgnoresTheKeysWhileOpen()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                // OnTextInput is non-public; invoking it per character feeds the console as OS
                // text input would.
                MethodInfo textInput = typeof(GameWindow).GetMethod("OnTextInput", BindingFlags.Instance | BindingFlags.NonPublic);
                int before = Held(BlockType.Gold);

                GameHost.Press(game, Keys.OemTilde);
                // The tilde key gives the console focus.
                Assert.True(PeldezaGame.GameDebug.DebugCommandUI.Focused);
                foreach (char c in "give gold 3")
                    textInput.Invoke(game.Window, new object[] { new TextInputEventArgs(c, Keys.None) });
                GameHost.Press(game, Keys.I);
                GameHost.Press(game, Keys.Enter);

                // Enter ran "give gold 3", adding exactly three gold.
                Assert.Equal(before + 3, Held(BlockType.Gold));
                Assert.False(Inventory.GET.InventoryWindow.GetIsOpen);
                GameHost.Press(game, Keys.OemTilde);
                Assert.False(PeldezaGame.GameDebug.DebugCommandUI.Focused);
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void TeleportMovesThePlayerAndBlockCommandsChangeTheWorld()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Vector3 start = Player.GET.Position;
                int x = (int)start.X, z = (int)start.Z;

                Run("teleportplayer " + (x + 0.5f) + " 100 " + (z + 0.5f));
                // Teleport sets the exact position, with the half-block offsets kept.
                Assert.Equal(new Vector3(x + 0.5f, 100, z + 0.5f), Player.GET.Position);

                // The last two numbers give the opposite corner, so bricks fill from (x, 90) to
                // (x+1, 91); the far corner is checked.
                Run("addblocks " + x + " 90 " + z + " " + (x + 1) + " 91 " + z + " Brick");
                Assert.Equal(BlockType.Brick, World.GET.BlockAtSafe(x + 1, 91, z));
                Run("addblock " + x + " 92 " + z);
                // With no type given, addblock places Rock.
                Assert.Equal(BlockType.Rock, World.GET.BlockAtSafe(x, 92, z));
                Run("digblock " + x + " 92 " + z);
                Assert.Equal(BlockType.None, World.GET.BlockAtSafe(x, 92, z));
                // -5 lies in a region that is not loaded, and the command reports it instead of
                // placing.
                Assert.Contains("No region loaded", Run("addblock -5 60 3"));

                // Clears the filled box and puts the player back for later tests.
                Run("addblocks " + x + " 90 " + z + " " + (x + 1) + " 91 " + z + " None");
                Player.GET.Position = start;
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void FogAndFarPlaneChangeTheSettings()
        {
            GameHost.Run(game =>
            {
                // The current settings are saved so the last two commands can put them back.
                int near = Settings.FogNear, far = Settings.FogFar, plane = Settings.FarPlane;
                Run("fog false 5 20");
                Assert.False(Settings.FogEnabled);
                // The fog command takes enabled, near and far in that order.
                Assert.Equal(20, Settings.FogFar);
                Run("farplane 30");
                Assert.Equal(30, Settings.FarPlane);
                Run("fog true " + near + " " + far);
                Run("farplane " + plane);
            });
        }

        [Fact]
        public void ABallAddedCanBeMovedAndRemoved()
        {
            GameHost.Run(game =>
            {
                Run("addball 1 2 3 42");
                Assert.Contains("Moved", Run("moveball 42 4 5 6"));
                // The ball is found by the ID given as the fourth argument of addball.
                Assert.Equal(new Vector3(4, 5, 6), BallManager.GET.Balls.Single(b => b.ID == 42).Position);
                Run("removeball 42");
                Assert.DoesNotContain(BallManager.GET.Balls, b => b.ID == 42);

                int count = BallManager.GET.Balls.Count;
                // A short addball echoes its format and adds no ball.
                Assert.Contains("Expected format", Run("addball 1"));
                Assert.Equal(count, BallManager.GET.Balls.Count);
            });
        }

        [Fact]
        public void StartupScriptRunsItsLines()
        {
            GameHost.Run(game =>
            {
                PeldezaGame.TimeOfDayEnabled = false;
                // The Startup script turns time of day back on.
                Run("script Startup");
                Assert.True(PeldezaGame.TimeOfDayEnabled);
            });
        }

        [Fact]
        public void AWrongArgumentCountEchoesTheFormat()
        {
            GameHost.Run(game =>
            {
                // Each command echoes its own accepted argument layouts when the count is wrong.
                Assert.Contains("Expected format of [string]", Run("script"));
                Assert.Contains("Expected format of [] or [Blocktype, int]", Run("give rock"));
                Assert.Contains("Expected format of [] or [int, int, int]", Run("digblock 1"));
                Assert.Contains("Expected format of [int, int, int, int, int, int]", Run("addblocks 1 2 3"));
            });
        }

        [Fact]
        public void QuotedTextIsOneArgumentAndSpacesSplitTheRest()
        {
            GameHost.Run(game =>
            {
                // Quotes keep a whole segment, inner spaces included; runs of spaces outside
                // quotes only split, so "two  words", "and" and " more" are joined back with
                // single spaces.
                Assert.Contains("[console] two  words and  more", Run("echo   \"two  words\"   and \" more\""));
            });
        }
    }
}
