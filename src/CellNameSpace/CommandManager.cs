/*
 * Debug-console commands: every callback takes a host, the command name and its argument strings,
 * parses those strings with the standard Parse methods, writes the result into shared game state
 * and reports back through host.Echo. The state they write is held by static or singleton objects:
 * Player.GET, Settings, UniversalParticleManager.GET, World.GET, SkyDome.GET, BallManager.GET and
 * the static overlay fields of GameplayScreen. LoadContent hands each callback to
 * DebugCommandUI.RegisterCommand under a console name, and it reads DevMode once to decide which
 * extra commands exist. So DevMode must be set before LoadContent runs. Block editing funnels
 * through two helpers: RandomColumnTop picks a cell near the player and ChangeBlock writes the
 * block and triggers the neighbour rebuild. Malformed numbers, booleans or enum names throw from
 * Parse out of the callback, because no callback here catches exceptions.
 */
#region Using Directives

using Craft_World;
using Craft_World.Cameras;
using Craft_World.Inventory;
using Craft_World.WorldEngine;
using NORTALOR;
using NORTALOR.MANAGERS;
using NORTALOR.MATH;
using NORTALOR.RENDERING_3D;
using NortaLor.Source;
using NortaLor.Source.Types;
using LanraVan;
using Microsoft.Xna.Framework;
using PerformanceUtility.GameDebugTools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Resources;

#endregion Using Directives

namespace CellNameSpace
{
    /// <summary>
    /// Holds only static members, so every command shares one copy of its state, and commands
    /// affect the live game directly rather than working on a copy.
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// Read in two places: LoadContent uses it to register the developer-only commands, and
        /// SetPlayerMoveSpeed uses it to lift the 2.0 speed cap. Changing it after LoadContent has
        /// run still affects the speed cap but does not add or remove registered commands.
        /// </summary>
        public static bool DevMode = false;

        #region  Command Callback Functions

        /// <summary>
        /// Two forms: no arguments gives one of every defined BlockType, and "name count" adds
        /// count blocks of one type; any other count only echoes the usage text.
        /// </summary>
        public static void GiveBlocksToPlayer(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                // With no arguments the method fills the caller's own argument list with the name
                // of each defined BlockType value from 1 to 253, so that list is changed by the
                // call. The loop variable is a byte so it can be passed to Enum.IsDefined.
                for (byte i = 1; i < 254; i++)
                {
                    if (System.Enum.IsDefined(typeof(BlockType), i))
                        arguments.Add(((BlockType)i).ToString());
                }

                for (int i = 0; i < arguments.Count; ++i)
                {
                    // Each name collected above is parsed back to its value with ignoreCase set,
                    // so lowering it first does not change the result. Each type gets a single
                    // AddBlockToInventoryStack call.
                    Inventory.GET.AddBlockToInventoryStack(true, true, (BlockType)System.Enum.Parse(typeof(BlockType), arguments[i].ToLowerInvariant(), true));
                }
            }
            else if (arguments.Count == 2)
            {
                // Enum.Parse also accepts a numeric string, so "give 3 10" parses as the value 3
                // without checking that 3 is defined.
                object result = System.Enum.Parse(typeof(BlockType), arguments[0].ToLowerInvariant(), true);

                // The count is parsed as a float on every pass and compared with the int counter,
                // so a fractional count rounds up: "2.5" runs i = 0, 1 and 2, giving three blocks.
                // A count of zero or less adds nothing.
                for (int i = 0; i < float.Parse(arguments[1], CultureInfo.InvariantCulture); ++i)
                {
                    Inventory.GET.AddBlockToInventoryStack(true, true, (BlockType)result);
                }
            }
            else
                host.Echo(string.Format("Expected format of [] or [Blocktype, int]"));
        }
        /// <summary>
        /// Same two forms as GiveBlocksToPlayer, but for ItemType and scanning values 1 to 249.
        /// </summary>
        public static void GiveItemToPlayer(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                for (byte i = 1; i < 250; i++)
                {
                    if (System.Enum.IsDefined(typeof(ItemType), i))
                        arguments.Add(((ItemType)i).ToString());
                }

                for (int i = 0; i < arguments.Count; ++i)
                {
                    // The no-argument path uses AddItemToNewInventoryStack, while the counted path
                    // below uses AddItemToInventoryStack, so the two forms reach different
                    // Inventory methods.
                    Inventory.GET.AddItemToNewInventoryStack(true, true, (ItemType)System.Enum.Parse(typeof(ItemType), arguments[i].ToLowerInvariant(), true));
                }
            }
            else if (arguments.Count == 2)
            {
                object result = System.Enum.Parse(typeof(ItemType), arguments[0].ToLowerInvariant(), true);

                // As in GiveBlocksToPlayer, a fractional count rounds up: "1.2" adds two items.
                for (int i = 0; i < float.Parse(arguments[1], CultureInfo.InvariantCulture); ++i)
                {
                    Inventory.GET.AddItemToInventoryStack(true, true, (ItemType)result);
                }
            }
            else
                host.Echo(string.Format("Expected format of [] or [Blocktype, int]"));
        }

        /// <summary>
        /// Either three invariant-culture floats for an exact position or no arguments for the
        /// fixed start point; any other count echoes usage and leaves the player untouched.
        /// </summary>
        public static void TeleportPlayer(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Vector3 tempVector = Vector3.Zero;

            if (arguments.Count == 3)
            {

                tempVector.X = float.Parse(arguments[0], CultureInfo.InvariantCulture);
                tempVector.Y = float.Parse(arguments[1], CultureInfo.InvariantCulture);
                tempVector.Z = float.Parse(arguments[2], CultureInfo.InvariantCulture);

                host.Echo(string.Format("Player moved to X:" + tempVector.X + " Y:" + tempVector.Y + " Z:" + tempVector.Z));
            }
            else if (arguments.Count == 0)
            {
                // The default start point is X 0, Y 128, Z 0, written here as literal numbers
                // rather than taken from Settings.RegionSizeY as ResetPlayerHeight does.
                tempVector.X = 0;
                tempVector.Y = 128;
                tempVector.Z = 0;

                host.Echo(string.Format("Player moved to default starting location"));
            }
            else
            {
                host.Echo(string.Format("Expected format of [] or [float, float, float]"));
                return;
            }

            // Velocity is zeroed together with the move, so the player arrives at rest instead of
            // keeping the speed they had before the jump.
            Player.GET.Position = tempVector;
            Player.GET.Velocity = Vector3.Zero;
        }
        /// <summary>
        /// Scales only the horizontal coordinates by ten, so "5 70 -3" lands the player at (50, 70,
        /// -30); Y is used as given.
        /// </summary>
        public static void TeleportPlayerFar(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Vector3 tempVector = Vector3.Zero;

            if (arguments.Count == 3)
            {
                tempVector.X = float.Parse(arguments[0], CultureInfo.InvariantCulture) * 10;
                tempVector.Y = float.Parse(arguments[1], CultureInfo.InvariantCulture);
                tempVector.Z = float.Parse(arguments[2], CultureInfo.InvariantCulture) * 10;
            }
            else
            {
                host.Echo(string.Format("Expected format of [float, float, float]"));
                return;
            }

            Player.GET.Position = tempVector;
            Player.GET.Velocity = Vector3.Zero;
        }

        /// <summary>
        /// Adds the first and third arguments to the current X and Z without scaling, and never
        /// reads the second argument. "10 0 -4" moves the player 10 along X and -4 along Z.
        /// </summary>
        public static void MovePlayerFar(IDebugCommandHost host, string command, IList<string> arguments)
        {
            // Vector3 is a struct, so tempVector is a local copy; the player moves only through
            // the assignment below.
            Vector3 tempVector = Player.GET.Position;

            if (arguments.Count == 3)
            {
                tempVector.X += float.Parse(arguments[0], CultureInfo.InvariantCulture);
                tempVector.Z += float.Parse(arguments[2], CultureInfo.InvariantCulture);
            }

            // Runs for any argument count, so a wrong count leaves the position as it was but
            // still zeroes the velocity.
            Player.GET.Position = tempVector;
            Player.GET.Velocity = Vector3.Zero;
        }


        /// <summary>
        /// Puts the player at Y = Settings.RegionSizeY and keeps X and Z; it ignores all arguments
        /// and zeroes velocity like the teleport commands.
        /// </summary>
        public static void ResetPlayerHeight(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Player.GET.Position = new Vector3(Player.GET.Position.X, Settings.RegionSizeY, Player.GET.Position.Z);
            Player.GET.Velocity = Vector3.Zero;
        }

        /// <summary>
        /// Stores the parsed value unchecked, so negative or zero gravity is accepted.
        /// </summary>
        public static void SetPlayerGravity(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                Settings.PlayerGravity = float.Parse(arguments[0], CultureInfo.InvariantCulture);
                host.Echo("Done");
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        /// <summary>
        /// Caps only the upper end: "40" is stored as 25, while a negative value is stored
        /// unchanged.
        /// </summary>
        public static void SetPlayerJumpSpeed(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                Settings.PlayerJumpSpeed = float.Parse(arguments[0], CultureInfo.InvariantCulture);
                // The clamp runs after the store, so Settings.PlayerJumpSpeed holds the raw value
                // for a moment before it is lowered.
                if (Settings.PlayerJumpSpeed > 25)
                {
                    Settings.PlayerJumpSpeed = 25.0f;
                }
                host.Echo("Done");
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        /// <summary>
        /// Outside DevMode anything above 2.0 is cut to 2.0, and the host then sees both the cap
        /// notice and "Done"; in DevMode any parsed value is kept.
        /// </summary>
        public static void SetPlayerMoveSpeed(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                Settings.PlayerMoveSpeed = float.Parse(arguments[0], CultureInfo.InvariantCulture);
                if (!DevMode && Settings.PlayerMoveSpeed > 2.0f)
                {
                    host.Echo(string.Format("Capped move speed to 2"));
                    Settings.PlayerMoveSpeed = 2.0f;
                }
                host.Echo("Done");
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        /// <summary>
        /// One argument switches fog on or off; three arguments also set near and far. bool.Parse
        /// accepts "true" or "false" in any letter case, and anything else throws.
        /// </summary>
        public static void SetFog(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                Settings.FogEnabled = bool.Parse(arguments[0]);
                if (Settings.FogEnabled)
                {
                    host.Echo("Fog is now enabled");
                }
                else
                {
                    host.Echo("Fog is now disabled");
                }
            }
            else if (arguments.Count == 3)
            {
                Settings.FogEnabled = bool.Parse(arguments[0]);
                // Near and far are parsed with the current culture, unlike most commands here, and
                // then truncated to int, so "12.9" becomes 12. The decimal separator therefore
                // depends on the machine's locale.
                Settings.FogNear = (int)float.Parse(arguments[1]);
                Settings.FogFar = (int)float.Parse(arguments[2]);
                if (Settings.FogEnabled)
                {
                    host.Echo("Fog is now enabled and has a near of " + Settings.FogNear + " and a far of " + Settings.FogFar);
                }
                else
                {
                    host.Echo("Fog is now disabled and has a near of " + Settings.FogNear + " and a far of " + Settings.FogFar);
                }
            }
            else
                host.Echo(string.Format("Expected format of [bool,float,float]"));
        }

        public static void SetFogColor(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 3)
            {
                // The three components are parsed with the current culture and stored as given;
                // nothing clamps them to a colour range, and success is not echoed.
                Settings.FogColor = new Vector3(float.Parse(arguments[0]), float.Parse(arguments[1]), float.Parse(arguments[2]));
            }
            else
                host.Echo(string.Format("Expected format of [float,float,float]"));
        }

        public static void SetCameraFarPlane(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                // Truncates toward zero: "500.7" sets a far plane of 500. There is no bounds
                // check.
                Settings.FarPlane = (int)float.Parse(arguments[0]);
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        public static void SetWorldGravity(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // Only the argument count is checked; the value is never parsed, so this and
                // SetPhysicsSpeed change nothing and only echo the notice.
                host.Echo("Physics is currently disabled.");
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }
        public static void SetPhysicsSpeed(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                host.Echo("Physics is currently disabled.");
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        public static void SetParticleRender(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // The flag is written first and then read back, so the echo shows the value the
                // particle manager actually holds.
                UniversalParticleManager.GET.ParticleRenderEnabled = bool.Parse(arguments[0]);
                if (UniversalParticleManager.GET.ParticleRenderEnabled)
                {
                    host.Echo("Particle rendering is now enabled");
                }
                else
                {
                    host.Echo("Particle rendering is now disabled");
                }
            }
            else
                host.Echo(string.Format("Expected format of [bool]"));
        }

        public static void SetParticleUpdate(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                UniversalParticleManager.GET.ParticleUpdateEnabled = bool.Parse(arguments[0]);
                if (UniversalParticleManager.GET.ParticleUpdateEnabled)
                {
                    host.Echo("Particle updateing is now enabled");
                }
                else
                {
                    host.Echo("Particle updateing is now disabled");
                }
            }
            else
                host.Echo(string.Format("Expected format of [bool]"));
        }

        public static void SetParticleSpeed(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // Parsed with the current culture and stored without bounds; the echo reports the
                // stored value.
                UniversalParticleManager.GET.ParticleUpdateSpeed = float.Parse(arguments[0]);
                host.Echo("Particle speed is now " + (UniversalParticleManager.GET.ParticleUpdateSpeed));
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        public static void SetParticleUpdatesPerSecond(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // Truncated to int, so "29.9" gives 29 updates per second; zero and negative
                // values are not rejected.
                UniversalParticleManager.GET.ParticleUpdatesPerSecond = (int)float.Parse(arguments[0]);
                host.Echo("Particle updates per second is now " + (UniversalParticleManager.GET.ParticleUpdatesPerSecond));
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        public static void SetFountainOn(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // Same set-then-read-back pattern as the other particle switches; this one and
                // SetFireOn take exactly one bool.
                UniversalParticleManager.GET.FountainOn = bool.Parse(arguments[0]);
                if (UniversalParticleManager.GET.FountainOn)
                {
                    host.Echo("Spark fountain is now on");
                }
                else
                {
                    host.Echo("Spark fountain is now off");
                }
            }
            else
                host.Echo(string.Format("Expected format of [bool]"));
        }

        public static void SetFireOn(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                UniversalParticleManager.GET.FireOn = bool.Parse(arguments[0]);
                if (UniversalParticleManager.GET.FireOn)
                {
                    host.Echo("Fireballs are now on");
                }
                else
                {
                    host.Echo("Fireballs are now off");
                }
            }
            else
                host.Echo(string.Format("Expected format of [bool]"));
        }

        public static void GetBlockCount(IDebugCommandHost host, string command, IList<string> arguments)
        {
        }

        public static void RebuildAllRegionsGraphics(IDebugCommandHost host, string command, IList<string> arguments)
        {
        }

        public static void RebuildAllRegionsLight(IDebugCommandHost host, string command, IList<string> arguments)
        {
        }
        public static void RemoveAllRegions(IDebugCommandHost host, string command, IList<string> arguments)
        {
        }
        /// <summary>
        /// With three ints it digs that cell; with no arguments it digs the topmost solid block of
        /// a random column near the player. Digging means writing BlockType.None through
        /// ChangeBlock.
        /// </summary>
        public static void DigBlock(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Point3D position;

            if (arguments.Count == 3)
            {
                position = new Point3D(int.Parse(arguments[0], CultureInfo.InvariantCulture), int.Parse(arguments[1], CultureInfo.InvariantCulture), int.Parse(arguments[2], CultureInfo.InvariantCulture));
            }
            else if (arguments.Count == 0)
            {
                // in_Above 0 selects the block itself rather than the empty cell above it, which
                // is what AddBlock asks for.
                position = RandomColumnTop(0);
            }
            else
            {
                host.Echo(string.Format("Expected format of [] or [int, int, int]"));
                return;
            }

            ChangeBlock(host, position, BlockType.None);
        }
        /// <summary>
        /// Accepted forms: no arguments, [type], [x y z] or [x y z type]; Rock is used when no type
        /// is given. A count of 2 or 5 and above only echoes usage.
        /// </summary>
        public static void AddBlock(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Point3D position;
            BlockType type = BlockType.Rock;

            // Three or four arguments mean an explicit position, and the fourth, if present, is
            // the type.
            if (arguments.Count == 3 || arguments.Count == 4)
            {
                position = new Point3D(int.Parse(arguments[0], CultureInfo.InvariantCulture), int.Parse(arguments[1], CultureInfo.InvariantCulture), int.Parse(arguments[2], CultureInfo.InvariantCulture));
            }
            else if (arguments.Count < 2)
            {
                // Zero or one argument means a random position, namely the empty cell over a
                // nearby column top (in_Above 1). With one argument that argument is the type.
                position = RandomColumnTop(1);
            }
            else
            {
                host.Echo(string.Format("Expected format of [], [Blocktype], [int, int, int] or [int, int, int, Blocktype]"));
                return;
            }

            if (arguments.Count == 1 || arguments.Count == 4)
            {
                // arguments[Count - 1] is the type in both cases: index 0 for the [type] form and
                // index 3 for [x y z type]. Enum.Parse ignores case here, so no lowering is
                // needed.
                type = (BlockType)System.Enum.Parse(typeof(BlockType), arguments[arguments.Count - 1], true);
            }

            ChangeBlock(host, position, type);
        }
        /// <summary>
        /// Fills the box between two corners, both ends included, and reports how many cells were
        /// changed.
        /// </summary>
        public static void AddBlocks(IDebugCommandHost host, string command, IList<string> arguments)
        {
            // Exactly six coordinates, optionally followed by a block type, so any other count
            // stops here before anything is parsed.
            if (arguments.Count != 6 && arguments.Count != 7)
            {
                host.Echo(string.Format("Expected format of [int, int, int, int, int, int] or [int, int, int, int, int, int, Blocktype]"));
                return;
            }

            // Order is x1 y1 z1 x2 y2 z2: indices 0 and 3 are the X pair, 1 and 4 the Y pair, and
            // 2 and 5 the Z pair.
            int[] corners = new int[6];
            for (int i = 0; i < 6; ++i)
            {
                corners[i] = int.Parse(arguments[i], CultureInfo.InvariantCulture);
            }
            // Without the seventh argument the box is filled with Rock, as in AddBlock.
            BlockType type = arguments.Count == 7 ? (BlockType)System.Enum.Parse(typeof(BlockType), arguments[6], true) : BlockType.Rock;

            int count = 0;
            // Min and Max let the corners come in any order. Corners (2,61,1) and (0,60,0) cover 3
            // × 2 × 2 = 12 cells. Each cell is its own ChangeBlock call and so runs its own
            // neighbour rebuild, which means large boxes cost as many rebuilds as cells.
            for (int x = Math.Min(corners[0], corners[3]); x <= Math.Max(corners[0], corners[3]); ++x)
                for (int y = Math.Min(corners[1], corners[4]); y <= Math.Max(corners[1], corners[4]); ++y)
                    for (int z = Math.Min(corners[2], corners[5]); z <= Math.Max(corners[2], corners[5]); ++z)
                        if (ChangeBlock(null, new Point3D(x, y, z), type))
                            ++count;

            // count only includes cells that ChangeBlock accepted. Cells in unloaded regions, at
            // negative coordinates or above the world are skipped silently, because a null host is
            // passed to ChangeBlock.
            host.Echo(string.Format("Placed " + count + " " + type + " blocks"));
        }

        // A column near the player: in_Above 0 gives its top block, 1 the empty cell over it.
        private static Point3D RandomColumnTop(int in_Above)
        {
            // The column is offset from the player's truncated X and Z by the values Rand.Next
            // returns for the bounds -8 and 9. The (int) cast truncates toward zero, so -3.7
            // becomes -3.
            int x = (int)Player.GET.Position.X + PeldezaMath.Rand.Next(-8, 9);
            int z = (int)Player.GET.Position.Z + PeldezaMath.Rand.Next(-8, 9);
            // The scan starts two cells below Settings.RegionSizeY and walks down while the cell
            // reads BlockType.None.
            int y = Settings.RegionSizeY - 2;
            // The loop stops at y = 0 even when that cell is empty too, so an empty column returns
            // y = in_Above. For example, a column whose highest solid block is at 63 returns 63
            // for dig and 64 for add.
            while (y > 0 && World.GET.BlockAtSafe(x, y, z) == BlockType.None)
                --y;
            return new Point3D(x, y + in_Above, z);
        }

        // Sets one block through World.AddBlock and rebuilds around it, as the player's dig and place do.
        private static bool ChangeBlock(IDebugCommandHost host, Point3D in_Position, BlockType in_Type)
        {
            // Rejects negative coordinates and cells whose region is not loaded. The region key is
            // each coordinate rounded down to a multiple of RegionSizeXZ: with a size of 16, X 37
            // looks up region column 32. Rejecting negatives first keeps integer division from
            // rounding -5 to 0 and matching region 0. The region lookup only runs when all three
            // coordinates are non-negative, because || stops at the first true test.
            if (in_Position.X < 0 || in_Position.Z < 0 || in_Position.Y < 0 || World.GET.RegionsInMemory[(in_Position.X / Settings.RegionSizeXZ) * Settings.RegionSizeXZ, (in_Position.Z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ] == null)
            {
                // A null host silences the messages; AddBlocks relies on this to report a single
                // total instead of one line per cell.
                if (host != null)
                    host.Echo(string.Format("No region loaded at X:" + in_Position.X + " Y:" + in_Position.Y + " Z:" + in_Position.Z));
                return false;
            }

            // World.AddBlock returns the region it wrote to, or null; the echo below treats null
            // as a Y beyond the top of the world.
            Region region = World.GET.AddBlock(in_Position.X, in_Position.Y, in_Position.Z, in_Type);
            if (region == null)
            {
                if (host != null)
                    host.Echo(string.Format("Y:" + in_Position.Y + " is above the world"));
                return false;
            }

            // Neighbour regions that touch the changed cell are marked dirty first and rebuilt
            // second, so a block on a region edge also updates the faces of the region next to it;
            // swapping the two calls would rebuild before anything is marked.
            World.GetDirtyBorderRegions(region, in_Position);
            World.RebuildDirtyNeighbours(region);
            // After the rebuild the world's IsMicroPipeAsleep flag is cleared and its
            // PlacementSignaler is set, which lets whatever waits on them pick up the change.
            World.GET.IsMicroPipeAsleep = false;
            World.GET.PlacementSignaler.Set();

            // The echo says "Dug out" for BlockType.None and "Placed <type>" for every other type.
            if (host != null)
                host.Echo(string.Format((in_Type == BlockType.None ? "Dug out" : "Placed " + in_Type) + " at X:" + in_Position.X + " Y:" + in_Position.Y + " Z:" + in_Position.Z));
            return true;
        }
        /// <summary>
        /// Needs exactly six floats: a camera position followed by the point handed to LookAt. Any
        /// other count does nothing and echoes nothing.
        /// </summary>
        public static void MoveCamera(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Vector3 position;
            Vector3 looking;

                if (arguments.Count == 6)
                {
                    // Fly-camera mode is switched on before the camera is moved, and it stays on
                    // after the command.
                    FirstPersonCamera.AutoFlyModeHack = true;
                    LanraVan.Player.GET.FlyCamMode = true;

                    position = new Vector3(float.Parse(arguments[0], CultureInfo.InvariantCulture),
                        float.Parse(arguments[1], CultureInfo.InvariantCulture),
                        float.Parse(arguments[2], CultureInfo.InvariantCulture));

                    looking = new Vector3(float.Parse(arguments[3], CultureInfo.InvariantCulture),
                        float.Parse(arguments[4], CultureInfo.InvariantCulture),
                        float.Parse(arguments[5], CultureInfo.InvariantCulture));
                    // Position is set before LookAt, so the look direction is worked out from the
                    // new position.
                    HazzahGame.GameCamera.Position = position;
                    HazzahGame.GameCamera.LookAt(looking);
                }
        }

        /// <summary>
        /// [bool] sets border-line rendering on every loaded region; [x z bool] sets it on the
        /// single region stored under that key.
        /// </summary>
        private static void SetRegionDebug(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // The value is parsed again for each region; with no regions loaded the loop body
                // never runs, so even a malformed value raises no error.
                foreach (KeyValuePair<RegionPoint, Region> region in World.GET.RegionsInMemory)
                {
                    region.Value.RenderLines = bool.Parse(arguments[0]);
                }
            }

            else if (arguments.Count == 3)
            {
                // The two ints are used directly as the key. ChangeBlock builds keys by rounding
                // down to a multiple of RegionSizeXZ, so keys that are not such multiples are not
                // the ones ChangeBlock uses.
                World.GET.RegionsInMemory[int.Parse(arguments[0]), int.Parse(arguments[1])].RenderLines = bool.Parse(arguments[2]);
            }
            else
                host.Echo(string.Format("Expected format of [bool] or [int,int,bool]"));
        }

        /// <summary>
        /// With no arguments the mode toggles silently; with one bool it is set and echoed. The
        /// five debug-flag commands below follow the same pattern on g_EngineConstants fields.
        /// </summary>
        private static void ChangeNoClip(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                LanraVan.Player.GET.FlyCamMode = !LanraVan.Player.GET.FlyCamMode;
            }
            else if (arguments.Count == 1)
            {
                LanraVan.Player.GET.FlyCamMode = bool.Parse(arguments[0]);
                host.Echo(LanraVan.Player.GET.FlyCamMode ? "No clip on" : "No clip off");
            }

            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }

        private static void ChangeGeneralDebug(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                // Toggling needs no parsing, so the no-argument form cannot throw.
                g_EngineConstants.DebugGeneralEnabled = !g_EngineConstants.DebugGeneralEnabled;
            }
            else if (arguments.Count == 1)
            {
                g_EngineConstants.DebugGeneralEnabled = bool.Parse(arguments[0]);
                host.Echo(g_EngineConstants.DebugGeneralEnabled ? "Hazzah debug is now on" : "Hazzah debug is now off");
            }

            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }

        private static void ChangeRegion3DTextHelper(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                g_EngineConstants.DebugRegion3DTextHelper = !g_EngineConstants.DebugRegion3DTextHelper;
            }
            else if (arguments.Count == 1)
            {
                g_EngineConstants.DebugRegion3DTextHelper = bool.Parse(arguments[0]);
                host.Echo(g_EngineConstants.DebugRegion3DTextHelper ? "3DText debug is now on" : "3DText debug is now off");
            }

            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }


        private static void ChangeWireframeSunburn(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                g_EngineConstants.DebugWireframeSunburn = !g_EngineConstants.DebugWireframeSunburn;
            }
            else if (arguments.Count == 1)
            {
                g_EngineConstants.DebugWireframeSunburn = bool.Parse(arguments[0]);
                host.Echo(g_EngineConstants.DebugWireframeSunburn ? "Wireframe is now on" : "Wireframe is now off");
            }
            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }

        private static void ChangeCLRMemoryDebug(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                g_EngineConstants.DebugGCEnabled = !g_EngineConstants.DebugGCEnabled;
            }
            else if (arguments.Count == 1)
            {
                g_EngineConstants.DebugGCEnabled = bool.Parse(arguments[0]);
                host.Echo(g_EngineConstants.DebugGCEnabled ? "GC debug is now on" : "GC debug is now off");
            }
            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }

        private static void ChangePhysicsDebug(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                g_EngineConstants.DebugHazzahPhysicsEnabled = !g_EngineConstants.DebugHazzahPhysicsEnabled;
            }
            else if (arguments.Count == 1)
            {
                g_EngineConstants.DebugHazzahPhysicsEnabled = bool.Parse(arguments[0]);
                host.Echo(g_EngineConstants.DebugHazzahPhysicsEnabled ? "Physics debug is now on" : "Physics debug is now off");
            }

            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }

        private static void ChangeSBDebug(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                g_EngineConstants.DebugSunburnEnabled = !g_EngineConstants.DebugSunburnEnabled;
            }
            else if (arguments.Count == 1)
            {
                g_EngineConstants.DebugSunburnEnabled = bool.Parse(arguments[0]);
                host.Echo(g_EngineConstants.DebugSunburnEnabled ? "Sunburn debug is now on" : "Sunburn debug is now off");
            }

            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }

        /// <summary>
        /// Runs each line of a packaged script as if it had been typed into the console.
        /// </summary>
        private static void RunScript(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count != 1)
            {
                host.Echo(string.Format("Expected format of [string]"));
                return;
            }
            // The name is joined as "Scripts\<name>.script", so "script setup" reads
            // Scripts\setup.script; a name that contains path separators is used as it stands.
            string filename = "Scripts\\" + arguments[0] + ".script";
            using (StreamReader reader = GetPlatformAgnosticStreamReader(filename))
            {
                // Lines run while HistoryAddOn is false, so script lines are not added to command
                // history.
                DebugCommandUI.HistoryAddOn = false;
                while (!reader.EndOfStream)
                {
                    // A line can itself be a "script" command; the inner run sets HistoryAddOn
                    // back to true when it finishes, so the outer script's remaining lines then
                    // run with history on.
                    HazzahGame.GameDebug.DebugCommandUI.ExecuteCommand(reader.ReadLine(), false);
                }
            }
            // This reset follows the using block, so it runs only when every line completed
            // without throwing.
            DebugCommandUI.HistoryAddOn = true;
        }

        /// <summary>
        /// Returns a reader over an application resource stream; the caller owns the reader and
        /// must dispose it, as RunScript does with using.
        /// </summary>
        public static StreamReader GetPlatformAgnosticStreamReader(string FilePath)
        {
            // The path is made into a relative Uri because Application.GetResourceStream resolves
            // resources by Uri rather than by file path.
            var uri = new System.Uri(FilePath, UriKind.Relative);
            StreamResourceInfo resource = Application.GetResourceStream(uri);
            return new StreamReader(resource.Stream);
        }

        /// <summary>
        /// Echoes the basic overlay lines to the console. Passing false leaves out the extended
        /// section of DebugOverlayRendering.
        /// </summary>
        private static void LogPerformance(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                DebugOverlayRendering(host, false);
            }
            else
                host.Echo(string.Format("Expected format of []"));
        }

        /// <summary>
        /// Ignores its arguments and asks RegionBufferManager to release free memory.
        /// </summary>
        private static void ReleaseMemory(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Craft_World.Network.RegionBufferManager.GET.ReleaseAllFreeMemory();
        }

        private static void ExitGame(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                // Ends the game through MainGame.GET.Exit, with no confirmation step.
                MainGame.GET.Exit();
            }
            else
                host.Echo(string.Format("Expected format of []"));
        }

        /// <summary>
        /// Builds a text report from player, camera and frame-rate state and sends each line
        /// through RenderDebugData; empty strings serve as spacer lines.
        /// </summary>
        private static void DebugOverlayRendering(IDebugCommandHost host, bool in_ShowExtendedRendering)
        {

            #region Overlay
            RenderDebugData(host, "");
            RenderDebugData(host, "PLAYER");

            RenderDebugData(host, "Player Position : " + LanraVan.Player.GET.Position.ToLittleString());
            RenderDebugData(host, "Player Velocity : " + LanraVan.Player.GET.Velocity.ToLittleString());

            RenderDebugData(host, "Picking Location: " + LanraVan.Player.GET.targetPointInt);

            RenderDebugData(host, "");
            RenderDebugData(host, "RENDERING");
            RenderDebugData(host, "Camera Position : " + HazzahGame.GameCamera.Position.ToLittleString());

            RenderDebugData(host, "Framerate: " + HazzahGame.GameDebug.FpsCounter.Fps);

            // The extended lines (day time, held block, float pick point, regions and triangles
            // drawn this frame) appear only when the flag is true; LogPerformance, the only caller
            // here, passes false.
            if (in_ShowExtendedRendering)
            {
                RenderDebugData(host, "");
                RenderDebugData(host, "MORE");
                RenderDebugData(host, "Day Time: " + SkyDome.GET.GetDayTime);

                RenderDebugData(host, "Currently Placing : " + EquipmentManager.GET.HeldBlockType);
                RenderDebugData(host, "Picking Location Float: " + LanraVan.Player.GET.targetPoint.ToLittleString());


                RenderDebugData(host, "Regions Rendered: " + World.GET.RegionsAddedThisFrame);
                RenderDebugData(host, "Triangles Rendered: " + World.GET.TrianglesAddedThisFrame);
            }

            RenderDebugData(host, "");
            #endregion
        }

        /// <summary>
        /// Every overlay line goes through this one method, so changing where the report goes only
        /// needs a change here.
        /// </summary>
        private static void RenderDebugData(IDebugCommandHost host, string Text)
        {
            host.Echo(Text);
        }

        /// <summary>
        /// The argument count picks the layout: 3 = position, 4 = position and ID, 6 = position and
        /// tint, 7 = position, tint and ID, 9 = position, tint and scale, 10 = all of these and the
        /// ID.
        /// </summary>
        private static void AddDebugBall(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Vector3 position = Vector3.Zero;
            // The default tint is white as a Vector3, with each component 1, so tint arguments are
            // on the same 0 to 1 scale.
            Vector3 tint = Color.White.ToVector3();
            Vector3 scale = Vector3.One;
            int ballID = 0;

            // Fewer than three arguments cannot give a position, so the command stops with usage
            // text.
            if (arguments.Count > 2)
            {
                position = new Vector3(float.Parse(arguments[0], CultureInfo.InvariantCulture), float.Parse(arguments[1], CultureInfo.InvariantCulture), float.Parse(arguments[2], CultureInfo.InvariantCulture));
            }
            else
            {
                host.Echo(string.Format("Expected format of [float, float, float, int]"));
                return;
            }

            // With 5 or 8 arguments the extra values beyond the last complete group are ignored
            // and the ID stays 0; with 11 or more, tint and scale are read but no ID is.
            if (arguments.Count > 5)
            {
                tint = new Vector3(float.Parse(arguments[3], CultureInfo.InvariantCulture), float.Parse(arguments[4], CultureInfo.InvariantCulture), float.Parse(arguments[5], CultureInfo.InvariantCulture));
            }
            if (arguments.Count > 8)
            {
                scale = new Vector3(float.Parse(arguments[6], CultureInfo.InvariantCulture), float.Parse(arguments[7], CultureInfo.InvariantCulture), float.Parse(arguments[8], CultureInfo.InvariantCulture));
            }
            // With four arguments arguments[3] is the ID, not a tint component, because the tint
            // needs six arguments.
            if (arguments.Count == 4)
            {
                ballID = int.Parse(arguments[3], CultureInfo.InvariantCulture);
            }
            if (arguments.Count == 7)
            {
                ballID = int.Parse(arguments[6], CultureInfo.InvariantCulture);
            }
            if (arguments.Count == 10)
            {
                ballID = int.Parse(arguments[9], CultureInfo.InvariantCulture);
            }
            BallManager.GET.AddDebugBall(position, tint, scale, ballID);
        }

        /// <summary>
        /// Removes every ball whose ID matches and echoes once per removed ball; if none match,
        /// nothing is echoed.
        /// </summary>
        private static void RemoveDebugBall(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                int ballID = int.Parse(arguments[0], CultureInfo.InvariantCulture);
                for (int i = 0; i < BallManager.GET.Balls.Count; ++i)
                {
                    if (BallManager.GET.Balls[i].ID == ballID)
                    {
                        BallManager.GET.Balls.RemoveAt(i);
                        // Stepping i back after RemoveAt makes the loop check the ball that moved
                        // into the freed index, so two adjacent balls with the same ID are both
                        // removed.
                        --i;
                        host.Echo(string.Format("DebugBall " + ballID + " Removed"));
                    }
                }
            }
            else
                host.Echo(string.Format("Expected format of [int]"));
        }

        private static void MoveDebugBall(IDebugCommandHost host, string command, IList<string> arguments)
        {
            Vector3 position = Vector3.Zero;

            if (arguments.Count == 4)
            {
                // The ID comes first and the position follows in arguments 1 to 3; the usage text
                // "[ID, Position]" means these four values.
                position = new Vector3(float.Parse(arguments[1], CultureInfo.InvariantCulture), float.Parse(arguments[2], CultureInfo.InvariantCulture), float.Parse(arguments[3], CultureInfo.InvariantCulture));
                int ballID = int.Parse(arguments[0], CultureInfo.InvariantCulture);

                // BallManager reports whether a ball with that ID existed, and the echo is chosen
                // from that result.
                if (BallManager.GET.MoveDebugBall(ballID, position))
                {
                    host.Echo(string.Format("DebugBall " + ballID + " Moved"));
                }
                else
                {
                    host.Echo(string.Format("Couldn't find ball : " + ballID));
                }
            }
            else
                host.Echo(string.Format("Expected format of [ID, Position]"));
        }

        private static void RemoveAllDebugBalls(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                // Clears the shared ball list directly and echoes nothing on success.
                BallManager.GET.Balls.Clear();
            }
            else
                host.Echo(string.Format("Expected format of []"));
        }

        private static void TakeScreenShot(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 0)
            {
                // Only sets the world flag; the capture itself is left to whichever code reads
                // TakeScreenShotOnNextFrame during the next frame.
                World.GET.TakeScreenShotOnNextFrame = true;
            }
            else
                host.Echo(string.Format("Expected format of []"));
        }
        /// <summary>
        /// Zeroes both rotation angles and ignores arguments; the camera position is unchanged.
        /// </summary>
        private static void ResetCamera(IDebugCommandHost host, string command, IList<string> arguments)
        {
            HazzahGame.GameCamera.LeftRightRotation = 0;
            HazzahGame.GameCamera.UpDownRotation = 0;
        }
        /// <summary>
        /// The amount is subtracted from LeftRightRotation, so a positive value turns the opposite
        /// way to the sign given; with no argument it turns by π/4.
        /// </summary>
        private static void RotateCamera(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                HazzahGame.GameCamera.LeftRightRotation -= float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }
            else if (arguments.Count == 0)
            {
                // Each call without arguments turns a further π/4, so eight calls add up to 2π.
                HazzahGame.GameCamera.LeftRightRotation -= (float)Math.PI / 4.0f;
            }
            else
                host.Echo(string.Format("Expected format of [float]"));
        }

        private static void SetTimeOfDay(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // The parsed number is stored in SkyDome.Theta with no conversion, even though the
                // usage text speaks of hours.
                SkyDome.GET.Theta = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }
            else
                host.Echo(string.Format("Expected format of [Hours]"));
        }

        /// <summary>
        /// A wrong argument count is ignored with no usage echo, as in SetSkyFogDensity and
        /// SetSkyExposure.
        /// </summary>
        private static void SetSkySampleCount(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                SkyDome.GET.Parameters.NumSamples = int.Parse(arguments[0], CultureInfo.InvariantCulture);
            }
        }

        private static void ToggleTimeOfDay(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                // Unlike the other switches, this one needs an explicit bool and cannot toggle.
                HazzahGame.TimeOfDayEnabled = bool.Parse(arguments[0]);
            }
            else
                host.Echo(string.Format("Expected format of [bool]"));
        }

        private static void SetSkyFogDensity(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                SkyDome.GET.Parameters.FogDensity = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }
        }

        private static void SetSkyExposure(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                SkyDome.GET.Parameters.Exposure = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }
        }

        private static void OutputPerfLog(IDebugCommandHost host, string command, IList<string> arguments)
        {
        }
        /// <summary>
        /// With one bool the overlay is set to that value; with no arguments it toggles; any other
        /// count echoes usage.
        /// </summary>
        public static void SetOverlayOn(IDebugCommandHost host, string command, IList<string> arguments)
        {
            if (arguments.Count == 1)
            {
                LanraVan.States.GameplayScreen._oOverlayEnabled = bool.Parse(arguments[0]);
            }
            else if (arguments.Count == 0)
            {
                LanraVan.States.GameplayScreen._oOverlayEnabled = !LanraVan.States.GameplayScreen._oOverlayEnabled;
            }
            else
                host.Echo(string.Format("Expected format of [] or [bool]"));
        }
        public static void SetOverlayPos(IDebugCommandHost host, string command, IList<string> arguments)
        {
            // A single argument sets the overlay font scale. Control then reaches the final else,
            // because the count is neither 2 nor 0, so the usage text is echoed even though the
            // scale has already changed and the offset is left alone.
            if (arguments.Count == 1)
            {
                LanraVan.States.GameplayScreen._oFontScale = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }
            // The offset starts at zero on each call and is assigned rather than added, so
            // "overlaypos 5 5" twice leaves the offset at (5,5), not (10,10); no arguments resets
            // it to (0,0).
            Vector2 offset = new Vector2(0, 0);
            if (arguments.Count == 2)
            {
                offset.X = float.Parse(arguments[0], CultureInfo.InvariantCulture);
                offset.Y = float.Parse(arguments[1], CultureInfo.InvariantCulture);

                host.Echo(string.Format("Overlay moved by X:" + offset.X + " Y:" + offset.Y));
            }
            else if (arguments.Count == 0)
            {

                host.Echo(string.Format("Overlay moved to default starting location"));
            }
            else
            {
                host.Echo(string.Format("Expected format of [] or [float, float]"));
                return;
            }

            // Reached only for zero or two arguments, since every other count returns above.
            LanraVan.States.GameplayScreen._oPositionOffset = offset;

        }
        public static void SetOverlayCellScale(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                LanraVan.States.GameplayScreen._oCellScale = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }

            else
                host.Echo(string.Format("Expected format of [float]"));
        }
        public static void SetOverlayScale(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                LanraVan.States.GameplayScreen._oScale = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }

            else
                host.Echo(string.Format("Expected format of [float]"));
        }
        public static void SetLineScale(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                LanraVan.States.GameplayScreen._oDrawThickness = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }

            else
                host.Echo(string.Format("Expected format of [float]"));
        }
        /// <summary>
        /// Writes the same _oFontScale field that the one-argument form of SetOverlayPos writes.
        /// </summary>
        public static void SetOverlayFontMulti(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                LanraVan.States.GameplayScreen._oFontScale = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            }

            else
                host.Echo(string.Format("Expected format of [float]"));
        }
        /// <summary>
        /// One argument is a fraction of full opacity; no arguments restore the raw byte value 100.
        /// </summary>
        public static void SetOverlayAlpha(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                // The fraction is scaled by 255 and truncated: "0.5" gives 127.5 and stores 127.
                // The fraction must stay between 0 and 1 for the product to fit in a byte.
                LanraVan.States.GameplayScreen._oOverlayAlpha = (byte)(float.Parse(arguments[0], CultureInfo.InvariantCulture) * 255.0f);
            }
            else if (arguments.Count == 0)
            {
                host.Echo(string.Format("Overlay alpha has been set to 100"));
                LanraVan.States.GameplayScreen._oOverlayAlpha = 100;
            }
            else
                host.Echo(string.Format("Expected format of [] or [float]"));
        }
        public static void SetViewDist(IDebugCommandHost host, string command, IList<string> arguments)
        {

            if (arguments.Count == 1)
            {
                int newMax = int.Parse(arguments[0], CultureInfo.InvariantCulture);
                // Both bounds are exclusive, so 4 to 32 are accepted and 3 and 33 are rejected,
                // matching the numbers in the message only as outer limits.
                if (newMax > 3 && newMax < 33)
                {
                    Settings.GameSettings.RegionViewDistance = newMax;
                }
                else
                    host.Echo(string.Format("Expected value in range of " + 3 + " to " + 33));
            }
            else
                host.Echo(string.Format("Expected format of [int]"));
        }
        #endregion

        #region Registration Function

        /// <summary>
        /// Registers every console command with DebugCommandUI; it must run after
        /// HazzahGame.GameDebug exists and after DevMode is set.
        /// </summary>
        public static void LoadContent()
        {
            // These are commands that are in all versions of the Game

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("teleportplayer", "Moves the player to a position", TeleportPlayer);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("resetplayerheight", "Resets the height of the player", ResetPlayerHeight);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("playergravity", "Sets the player gravity", SetPlayerGravity);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("playerjumpheight", "Sets the player jump height", SetPlayerJumpSpeed);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("playermovespeed", "Sets the player move speed", SetPlayerMoveSpeed);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("give", "Gives the player 1 of each item or an item and a count", GiveBlocksToPlayer);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("giveitem", "Gives the player 1 of each item or an item and a count", GiveItemToPlayer);

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("fog", "Sets fog to on or off and can change fog settings", SetFog);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("fogcolor", "Sets the fog color", SetFogColor);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("farplane", "Sets the camera farplane", SetCameraFarPlane);
            
            // Devmode only commands that are unavailbile in v1.0 realease
            if (DevMode)
            {
                // These registrations exist only when DevMode was true at the moment LoadContent
                // ran.
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("getcount", "Gets the count of any block types in the world", GetBlockCount);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("rebuild", "Rebuilds all world regions graphics", RebuildAllRegionsGraphics);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("relight", "Runs the light processing code again", RebuildAllRegionsLight);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("graphicsclear", "Clears all world regions sunburn graphics", RemoveAllRegions);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("teleportplayerfar", "Moves the player to a position times 10", TeleportPlayerFar);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("moveplayerfar", "Moves the player by an amount times 10", MovePlayerFar);
                
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("noclip", "Moves toggles gravity and clipping", ChangeNoClip);

                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("generaldebug", "Change general debug", ChangeGeneralDebug);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("gcdebug", "Change GC debug", ChangeCLRMemoryDebug);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("wireframe", "Change engine wireframe", ChangeWireframeSunburn);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("3dtextdebug", "Toggle the regions 3D debug text", ChangeRegion3DTextHelper);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("sunburndebug", "Change GC debug", ChangeSBDebug);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("physicsdebug", "Change physics debug", ChangePhysicsDebug);

                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("regiondebug", "Toggles rendering lines for region borders", SetRegionDebug);

                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("logperf", "Logs the current perf timing data to the output window", OutputPerfLog);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("releasemem", "Releases all memory that the engine can", ReleaseMemory);

                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("viewdist", "Changes the view distance", SetViewDist);

                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlaypos", "Sets the overlays position", SetOverlayPos);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlay", "Sets the overlays ", SetOverlayOn);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlayscale", "Sets the overlays ", SetOverlayScale);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlaycellscale", "Sets the overlays ", SetOverlayCellScale);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlayfontscale", "Sets the overlays scale", SetOverlayFontMulti);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlayalpha", "Sets the overlays alpha", SetOverlayAlpha);
                HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("overlaylinethick", "Sets the overlays line thickness", SetLineScale);
            }
            // commands that are in all versions of the Game

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("prtscn", "Takes screenshot of the backbuffer", TakeScreenShot);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("rotatecamera", "Rotates the camera", RotateCamera);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("resetcamera", "Resets the camera", ResetCamera);

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("sethour", "Sets the hour of the day", SetTimeOfDay);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("toggleTime", "Turns on or off time of day", ToggleTimeOfDay);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("setskyexposure", "Sets the sky exposure", SetSkyExposure);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("setskyfog", "Sets the sky fog density", SetSkyFogDensity);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("setskysamples", "Sets the sky sample quality", SetSkySampleCount);

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("addball", "Adds a debug ball to the game", AddDebugBall);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("removeball", "Removes a ball with an ID", RemoveDebugBall);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("removeballs", "Removes all balls", RemoveAllDebugBalls);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("moveball", "Moves a ball with an ID to a location", MoveDebugBall);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("script", "Runs a script", RunScript);

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("digblock", "Digs out a block at a random or set location", DigBlock);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("addblock", "Places rock or a set type at a random or set location", AddBlock);
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("addblocks", "Places many blocks over the area you specify", AddBlocks);

            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("movecamera", "Moves the camera to be at and look somewhere", MoveCamera);
            // When DevMode is on, "logperf" was already registered above for OutputPerfLog, so the
            // name is registered twice; which callback answers depends on how RegisterCommand
            // treats a repeated name.
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("logperf", "Log the current performance data", LogPerformance);

            // Exit is registered last, alongside the other commands available whatever the value
            // of DevMode.
            HazzahGame.GameDebug.DebugCommandUI.RegisterCommand("exit", "Exits the current application", ExitGame);
        }
        #endregion
    }
}
