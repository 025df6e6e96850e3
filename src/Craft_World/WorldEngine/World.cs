/*
 * Keeps the block world's regions in memory, streams them in and out around the player, and
 * renders each frame. A background processing thread moves newly streamed regions through the
 * preload, load or generate, prelight, light and build queues. A placement thread rebuilds regions
 * changed by AddBlock. Both threads hand finished regions to the sunburn and buffer swap queues,
 * which Draw empties on the main thread through ProcessRegions. The static GET instance, the stage
 * queues (each locked on itself where it is shared) and the static SaveCache of region sizes on
 * disk are used across these threads. Initialize must run before Draw, and StartThreads creates
 * the queues and workers that ProcessRegions, the Add methods and the save code rely on.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using static Craft_World.Network.LightingManager;
using Craft_World.RegionManagement;
using Craft_World.Source;
using Craft_World.Source.Gameplay;
using GameStateManagement;
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.CONTROLLERS;
using NORTALOR.MANAGERS;
using NORTALOR.MATH;
using NORTALOR.OUTPUT;
using NORTALOR.RENDERING_3D;
using LanraVan;
using LanraVan.States;
using SyleMex.WorldEngine;
using NortaLor.Source;
using NortaLor.Source.Types;
using Craft_World.Cameras;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.Save;
using NORTALOR.RENDERING_2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Craft_World.WorldEngine
{
    public class World
    {
        private const int WaterNormalMapCount = 99;

        /// <summary>
        /// Set by the constructor to the newest instance. Static helpers such as
        /// RebuildDirtyNeighbours, the worker thread delegates and the gem rendering reach the
        /// world through it, so constructing a second World redirects all of them.
        /// </summary>
        public static World GET;

        public Texture2D CloudTex;

        /// <summary>
        /// Maps a region's world origin, whose X and Z are multiples of RegionSizeXZ, to the loaded
        /// Region. StreamRegions adds to it, and the processing thread removes from it under a lock
        /// on the map. BlockAtSafe, LightAtSafe, SolidAt, PokeBlock and AddBlock all index it by
        /// that origin.
        /// </summary>
        public RegionManager RegionsInMemory;
        /// <summary>
        /// These per-frame counters, together with RegionsDrawnThisFrame and TrisDrawnThisFrame,
        /// are zeroed at the start of every Draw call.
        /// </summary>
        public int RegionsAddedThisFrame;
        public int TrianglesAddedThisFrame;
        /// <summary>
        /// Only assigned here; the streaming pass in ProcessRegionsAsync runs whatever this holds.
        /// </summary>
        private bool StreamRegionsIn = true;

        private BasicEffect LineDrawer;

        private List<Texture2D> BlockTextures = new List<Texture2D>();
        private readonly List<Texture2D> waterNormalMaps = new List<Texture2D>();
        private int mode = 1;
        public RenderTarget2D GameBackBuffer;
        public Model GEMMODEL;

        public Effect WorldBlockShader;
        public Effect WorldBlockShaderTrans;

        private NortaLor.Source.Types.RegionPoint CenterRegion;
        private BasicEffect basicEffect;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Shared list of buffer groups that may be drawn. Readers in this class lock the list
        /// itself and copy it into RegionsToRenderThisFrame, so the drawing passes iterate a copy
        /// rather than the shared list.
        /// </summary>
        public List<DoubleBufferGroupWrapper> RegionsToRender = new List<DoubleBufferGroupWrapper>();
        /// <summary>
        /// Per-frame snapshot filled by RenderRegionsSolid. RenderRegionObjects and the water loop
        /// in Draw reuse it, so they must run after RenderRegionsSolid in the same frame. It holds
        /// every region of the snapshot, not only those inside the frustum.
        /// </summary>
        private List<DoubleBufferGroupWrapper> RegionsToRenderThisFrame = new List<DoubleBufferGroupWrapper>();
        /// <summary>
        /// Regions the placement thread has rebuilt and whose new buffers still need swapping in.
        /// ProcessPlacementRegionsAsync fills it and ProcessRegions empties it on the main thread,
        /// both under a lock on the queue.
        /// </summary>
        private readonly Queue<Region> RegionBufferSwapQueue = new Queue<Region>();

        public int RegionsDrawnThisFrame;
        public int TrisDrawnThisFrame;
        private int CurrentFrameCount;
        /// <summary>
        /// One-shot request: when it is set, the next CheckForScreenshotInput captures
        /// GameBackBuffer as a PNG and clears the flag.
        /// </summary>
        public bool TakeScreenShotOnNextFrame;

        #region Saving & Loading

        /// <summary>
        /// Called whenever save cache is saved or loaded. File extensions should remain the same
        /// </summary>
        public const string SaveCacheFileName = "SaveCache";


        /// <summary>
        /// File extension for Save cache 
        /// </summary>
        public const string SaveCacheFileExtension = ".cache";

        /// <summary>
        /// File extension for save cache size(How many bytes does a region take up on disk)
        /// </summary>
        public const string SaveCacheSizeFileExtension = ".cachesize";

        /// <summary>
        /// Stops stringbuilder garbage
        /// </summary>
        private StringBuilder FileNameBuilder;

        /// <summary>
        /// Stores the human format number of bytes, per region!
        /// </summary>
        public static Dictionary<Point, long> SaveCache;

        /// <summary>
        /// StartThreads creates these stage queues. A streamed region moves from PreLoadQueue to
        /// LoadQueue, PreLightList, LightQueue, BuildQueue and finally SunburnAddQueue. Edited
        /// regions go through PlaceRegionQueue instead. SaveQueue holds copied RegionData rather
        /// than live regions. Locking or reading any of them before StartThreads throws an
        /// exception.
        /// </summary>
        private Queue<RegionData> SaveQueue;
        private List<Region> PreLoadQueue;
        private Queue<Region> WorldRemoveQueue;
        private Queue<Region> SunburnRemoveQueue;
        private Queue<Region> SunburnAddQueue;
        private List<Region> PreLightList;
        private Queue<Region> LoadQueue;
        private Queue<Region> LightQueue;
        private Queue<Region> BuildQueue;
        private Queue<Region> PlaceRegionQueue;
       
        /// <summary>
        /// Wakes the region processing thread early; otherwise that thread waits up to 3000 ms per
        /// pass. StartThreads and StreamRegions set it, and the processing thread resets it once no
        /// loading or saving is pending.
        /// </summary>
        public ManualResetEvent LoadSaveThreadSignaler = new ManualResetEvent(false);

        #endregion

        #region Threading

        /// <summary>
        /// Main world generation thread
        /// </summary>
        private Thread ProcessRegionWorker;

        /// <summary>
        /// Main placement region thread. This thread deals with out regions to region buffer swap queue and adding sunburn to world regions. 
        /// </summary>
        private Thread PlacementRegionWorker;

        /// <summary>
        /// Gates the placement thread, which waits on it with no timeout. That thread resets it
        /// when PlaceRegionQueue is empty after a pass. AddRegionToPlaceQueue only enqueues, so a
        /// queued edit stays waiting until something sets this signal.
        /// </summary>
        public ManualResetEvent PlacementSignaler = new ManualResetEvent(false);

        #endregion

        // Timers
        // These are used to assess heavy lost areas
        // of our pipeline
        #region Timing Messy

        /// <summary>
        /// Used for debugging
        /// </summary>
        private List<double> PerlinTimers = new List<double>(1024);

        /// <summary>
        /// Used for debugging
        /// </summary>
        private List<double> LoadTimers = new List<double>(1024);

        /// <summary>
        /// Used for debugging
        /// </summary>
        private List<double> VertBuildTimers = new List<double>(1024);

        /// <summary>
        /// Used for debugging
        /// </summary>
        private List<double> LightingTimers = new List<double>(1024);

        /// <summary>
        /// Used for debugging
        /// </summary>
        private string AvePerlTimeString;

        /// <summary>
        /// Used for debugging
        /// </summary>
        private string AveLoadString;

        /// <summary>
        /// Used for debugging
        /// </summary>
        private string AveBuildString;

        /// <summary>
        /// Used for debugging
        /// </summary>
        public int DumpedRegions;

        /// <summary>
        /// Used for debugging
        /// </summary>
        private string AveLightString;

        /// <summary>
        /// Grows by one per processing pass, and by one per region moved to loading, once
        /// RegionsLoadedThisGame reaches 81. When it passes 60, the processing thread writes the
        /// save cache, the player and the world summary, then resets it to zero.
        /// </summary>
        public int TimeTillNextSaveSaveCache;

        #endregion


        #region Constructor

        public World()
        {
           
            GET = this;
        }

        #endregion

        /// <summary>
        /// Returns the first texture pack. Until Initialize adds it, indexing the empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Texture2D BlockTexture
        {
            get { return BlockTextures[0]; }
        }

        #region Initialization

        /// <summary>
        /// Creates the path builder, the region map and the shared graphics resources. The block
        /// accessors, the save and load code and Draw all depend on these, so Initialize must run
        /// first. GameBackBuffer matches the engine's game width and height and has a 24-bit depth
        /// buffer, which the depth-tested 3D passes in Draw need.
        /// </summary>
        public void Initialize()
        {
            FileNameBuilder = new StringBuilder(64);
            CenterRegion = new NortaLor.Source.Types.RegionPoint(0, 0);
            InitializeRegions();
            // BlockTexture reads index 0 of this list, so this pack must be the first one added.
            BlockTextures.Add(g_ContentLoader.GameContent.Load <Texture2D>("Textures\\TexturePacks\\1"));
            CloudTex = g_ContentLoader.GameContent.Load<Texture2D>(@"Textures\Clouds");

            GEMMODEL = g_ContentLoader.GameContent.Load<Model>("Models/Items/Gem/Gem");
            GameBackBuffer = new RenderTarget2D(MainGame.GET.GraphicsDevice, g_EngineConstants.GameWidth,
                g_EngineConstants.GameHeight, false, SurfaceFormat.Color, DepthFormat.Depth24);

            // load our shared effect files... basic effect for now
            WorldBlockShader = new BasicEffect(g_Camera2D.Device);

            // water transparent shader
            WorldBlockShaderTrans = new BasicEffect(g_Camera2D.Device);
        }

        private void InitializeRegions()
        {
            // arrive at the proper number of arrays
            RegionsInMemory = new RegionManager();
        }

        #endregion

        #region Updating

        /// <summary>
        /// Main upate method, all other update methods are attached to this
        /// </summary>
        /// <param name="in_GameTime"></param>
        public void Update(GameTime in_GameTime)
        {
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Main draw method, all other draw methods are attached to this
        /// </summary>
        /// <param name="in_GameTime"></param>
        /// <param name="RenderRefractions"></param>
        public void Draw(GameTime in_GameTime, bool RenderRefractions)
        {
            // Re-asserted every frame; both worker thread loops keep running only while this flag
            // is true.
            GameplayScreen.ISGAMEON = true;

            // SET this here, becuase draw refresh every frame automatically..

            RegionsAddedThisFrame = 0;
            TrianglesAddedThisFrame = 0;
            RegionsDrawnThisFrame = 0;
            TrisDrawnThisFrame = 0;

            // Applies finished placement rebuilds and sunburn changes before anything is drawn, so
            // edits already appear in this frame's geometry.
            ProcessRegions();

            // All 3D drawing goes into GameBackBuffer and is copied to the screen only at the end.
            // This lets CheckForScreenshotInput capture the finished frame from that target.
            g_Camera2D.Device.SetRenderTarget(GameBackBuffer);
            g_Camera2D.Device.Clear(Color.CornflowerBlue);

            // The skybox is drawn first, right after the clear, so world geometry drawn later
            // covers it.
            g_PhoneSkyBox.GET.Render(ref PeldezaGame.GameCamera.View, ref PeldezaGame.GameCamera.SkyBoxProjection,
                in_GameTime, false, CloudTex, Player.GET.Position);

           
            // set render state back ... for each 3D frame
            g_Camera2D.Device.BlendState = BlendState.Opaque;
            // The skybox may change these states, so opaque blending, depth testing and point
            // sampling are restored before the player and dropped items draw.
            g_Camera2D.Device.DepthStencilState = DepthStencilState.Default;
            g_Camera2D.Device.SamplerStates[0] = SamplerState.PointClamp;
            Player.GET.Render(in_GameTime);
            // Dropped items are updated here as well as drawn, so their movement advances once per
            // rendered frame rather than in Update.
            DroppedBlockOrItemManager.GET.Update(in_GameTime);
            DroppedBlockOrItemManager.GET.Draw(in_GameTime);
            g_Camera2D.Device.DepthStencilState = DepthStencilState.Default;

            RenderGem(in_GameTime);

            // A held stone is drawn at the player's hand. The branch that draws dropped stones in
            // the world is reached only when an item stack is held and it is not the stone.
            if (EquipmentManager.GET.HeldItemStack != null)
            {
                if (EquipmentManager.GET.HeldItemStack.MyItemType == ItemType.ResurrectionStone) // our gem or stone..
                {
                    Matrix world = Matrix.CreateScale(.075f);

                    // Turns the gem about the vertical axis to follow the camera's yaw, offset by
                    // a quarter turn.
                    world *= Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), PeldezaGame.GameCamera.LeftRightRotation - (float) Math.PI/2);

                    // Sums the light of the 3 by 3 block cells around the player's feet, at the
                    // player's own height, through LightAtSafe. A cell whose region is missing
                    // contributes 128.
                    float val = 0;
                    for (int i = -1; i < 2; i++)
                        for (int j = -1; j < 2; j++)
                            val += GET.LightAtSafe((int) Player.GET.Position.X + i,
                                (int) Player.GET.Position.Y,
                                (int) Player.GET.Position.Z + j);

                    // Dividing by 256 × 9 = 2304 scales the nine-sample sum into 0 to 1, and
                    // squaring darkens mid values. For example, nine samples of 128 give 1152 /
                    // 2304 = 0.5, which squares to 0.25 for each diffuse channel.
                    val /= 256*(3*3);
                    val = val*val;
                    ((EnvironmentMapEffect)GEMMODEL.Meshes[0].Effects[0]).DiffuseColor = new Vector3(val);
                    // Places the gem 20% of the way from the hand tip toward the player position.
                    Matrix result = world*Matrix.CreateTranslation(Vector3.Lerp(Player.GET.PlayerHandTip, Player.GET.Position, .2f));
                    // RenderGemInHand picks up the diffuse colour set above. The colour is put
                    // back to white right after so other gem draws are not left darkened.
                    RenderGemInHand(in_GameTime, ref result);
                    ((EnvironmentMapEffect)GEMMODEL.Meshes[0].Effects[0]).DiffuseColor = new Vector3(1, 1, 1);
                }
                else
                {
                    // Checks for a null or empty list first; then every dropped entry whose item
                    // or block type is the stone is drawn with the gem model.
                    if (DroppedBlockOrItemManager.GET.DroppedListRendering != null &&
                        DroppedBlockOrItemManager.GET.DroppedListRendering.Count > 0)
                    {
                        for (int i = 0; i < DroppedBlockOrItemManager.GET.DroppedListRendering.Count; i++)
                        {
                            if (DroppedBlockOrItemManager.GET.DroppedListRendering[i].MyItemType == ItemType.ResurrectionStone ||
                                DroppedBlockOrItemManager.GET.DroppedListRendering[i].MyBlockType == BlockType.ResurrectionStone)
                            {
                                // Draw the actual object in the world slightly smaller than the GEM
                                Matrix matty = Matrix.CreateScale(.3f)*
                                               Matrix.CreateTranslation(DroppedBlockOrItemManager.GET.DroppedListRendering[i].Position +
                                                                        DroppedBlockOrItemManager.GET.DroppedListRendering[i].
                                                                            PositionOffset);

                                // Goes through RenderGemInHand, so dropped stones are no longer
                                // drawn once the player has placed a stone.
                                RenderGemInHand(in_GameTime, ref matty);
                            }
                        }
                    }
                }
            }

            // Region meshes are drawn with no culling and no depth bias. The wireframe debug flag
            // switches only the fill mode.
            RasterizerState rs = new RasterizerState();
            rs.CullMode = CullMode.None;
            rs.DepthBias = 0.0f;
            rs.FillMode = g_EngineConstants.DebugWireframeSunburn ? FillMode.WireFrame : FillMode.Solid;
            g_Camera2D.Device.RasterizerState = rs;
            g_Camera2D.Device.SamplerStates[0] = SamplerState.PointClamp;
            // Fills RegionsToRenderThisFrame, which RenderRegionObjects and the water loop below
            // depend on, so this call must stay ahead of them.
            RenderRegionsSolid(in_GameTime);
            RenderRegionObjects();

            g_LineManager.GET.Render(PeldezaGame.GameCamera.View, PeldezaGame.GameCamera.Projection);

            // Water comes after all opaque geometry. It uses alpha blending and depth testing
            // without depth writes, so it blends over what lies behind it.
            g_Camera2D.Device.BlendState = BlendState.AlphaBlend;
            g_Camera2D.Device.DepthStencilState = DepthStencilState.DepthRead;

            for (int i = 0; i < RegionsToRenderThisFrame.Count; i++)
            {
                RegionsToRenderThisFrame[i].SimpleDrawWater();
            }
            Vector3 CameraPosition = PeldezaGame.GameCamera.Position;
            Vector3 CameraForward = PeldezaGame.GameCamera.rotationMatrix.Forward;
            UniversalParticleManager.GET.Render(in_GameTime, ref PeldezaGame.GameCamera.View, ref PeldezaGame.GameCamera.Projection, ref CameraPosition, ref CameraForward);
            EquipmentManager.GET.Draw(in_GameTime);
            // The camera position is truncated to block coordinates. When that block is water, a
            // translucent full-screen tint is drawn over the whole frame.
            if (BlockAtSafe((int)PeldezaGame.GameCamera.Position.X, (int)PeldezaGame.GameCamera.Position.Y, (int)PeldezaGame.GameCamera.Position.Z) == BlockType.Water)
            {
                ShaderFunctions.RenderSpriteWithoutShader(g_EngineConstants.FullScreen, g_ContentLoader.GET.WhiteTexture, new Color(1, 21, 81, 150));
            }

            // Switches back to the default target and copies GameBackBuffer to the screen. The
            // screenshot check afterwards reads the completed frame.
            g_Camera2D.Device.SetRenderTarget(null);
            ShaderFunctions.RenderSpriteWithoutShader(g_EngineConstants.FullScreen, GameBackBuffer);

            CheckForScreenshotInput();

            CurrentFrameCount++;
        }

        /// <summary>
        /// Draws the placed stone's gem at the player's spawn point. It sets its own blend, cull,
        /// depth and sampler states, so it can be called after any other pass.
        /// </summary>
        public void RenderGem(GameTime in_GameTime)
        {
            g_Camera2D.Device.BlendState = BlendState.Opaque;
            g_Camera2D.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            g_Camera2D.Device.DepthStencilState = DepthStencilState.Default;
            g_Camera2D.Device.SamplerStates[0] = SamplerState.LinearWrap;

            // Draws only the stone placed in the world. The light value at the spawn position,
            // divided by 255, tints the gem, so a light of 255 gives full white.
            if (Player.GET.HasPlacedResurrectionStone)
            {
                // Set the lightmap values for the gem
                ((EnvironmentMapEffect)GEMMODEL.Meshes[0].Effects[0]).DiffuseColor =
                    new Vector3((World.GET.LightAtSafe((int)Player.GET.SpawnPosition.X,
                    (int)Player.GET.SpawnPosition.Y,
                    (int)Player.GET.SpawnPosition.Z)) / 255f);

                foreach (ModelMesh mesh in GEMMODEL.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        EnvironmentMapEffect BE = (EnvironmentMapEffect)effect;

                        // AddBlock puts the spawn two blocks above the stone, so this offset lands
                        // the gem near the stone's top. For a stone at (10, 5, 10), the spawn is
                        // (10, 7, 10) and the gem is drawn at (10.5, 5.2, 10.5), scaled to 0.7.
                        Matrix v =Matrix.CreateScale(.7f) *
                                  Matrix.CreateTranslation(Player.GET.SpawnPosition + new Vector3(.5f, -1.8f, .5f));
                        
                        BE.World = v;
                        BE.View = PeldezaGame.GameCamera.View;
                        BE.Projection = PeldezaGame.GameCamera.Projection;
                        // Every effect of every mesh gets the same world, view, projection and
                        // environment map settings each call, because the gem model is shared with
                        // RenderGemInHand.
                        BE.EnableDefaultLighting();
                        BE.EnvironmentMapAmount = 0.5f;
                        BE.FresnelFactor = 1f;
                        BE.EnvironmentMapSpecular = new Vector3(1f, 1f, 0.5f) * 0.5f;
                    }
                    mesh.Draw();
                }

                // Set the effect back to default
                ((EnvironmentMapEffect)GEMMODEL.Meshes[0].Effects[0]).DiffuseColor = new Vector3(1, 1, 1);
            }
        }

        /// <summary>
        /// Draws the gem model with the caller's world matrix. It is used both for the stone in the
        /// player's hand and for stones lying in the world.
        /// </summary>
        public void RenderGemInHand(GameTime in_GameTime, ref Matrix world)
        {
            g_Camera2D.Device.BlendState = BlendState.Opaque;
            g_Camera2D.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            g_Camera2D.Device.DepthStencilState = DepthStencilState.Default;
            g_Camera2D.Device.SamplerStates[0] = SamplerState.LinearWrap;

            // Skipped entirely once a stone has been placed, which also hides dropped stones drawn
            // through this method.
            if (!Player.GET.HasPlacedResurrectionStone)
            {
                foreach (ModelMesh mesh in GET.GEMMODEL.Meshes)
                {

                    foreach (Effect effect in mesh.Effects)
                    {
                        EnvironmentMapEffect BE = (EnvironmentMapEffect)effect;
                        BE.World = world;
                 
                        BE.View = PeldezaGame.GameCamera.View;
                        BE.Projection = PeldezaGame.GameCamera.Projection;
                        BE.EnableDefaultLighting();
                        BE.EnvironmentMapAmount = 0.5f;
                        BE.FresnelFactor = 1f;
                        BE.EnvironmentMapSpecular = new Vector3(1f, 1f, 0.5f) * 0.5f;
                    }
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Renders all open and solid mesh
        /// </summary>
        /// <param name="in_GameTime"></param>
        private void RenderRegionsSolid(GameTime in_GameTime)
        {
            // Rebuilds the snapshot every frame. The shared list is locked only while it is
            // copied, so the drawing itself runs without holding the lock.
            RegionsToRenderThisFrame.Clear();

            lock (RegionsToRender)
            {
                for (int i = 0; i < RegionsToRender.Count; i++)
                {
                    RegionsToRenderThisFrame.Add(RegionsToRender[i]);
                }
            }
            for (int i = 0; i < RegionsToRenderThisFrame.Count; ++i)
            {
                // With no frustum, no solid geometry is drawn this frame, but the snapshot is
                // still used by the object and water passes.
                if (PeldezaGame.GameCamera._frustum != null)
                {
                    ContainmentType ct =
                        PeldezaGame.GameCamera._frustum.Contains(RegionsToRenderThisFrame[i].ParentRegion.RegionBoundingBox);
                    // Regions fully or partly inside the frustum are drawn; those that are
                    // Disjoint are skipped.
                    if (ct == ContainmentType.Contains || ct == ContainmentType.Intersects)
                    {
                        RegionsToRenderThisFrame[i].SimpleDraw();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the placed objects (torches, lanterns, paintings, doors) of the regions drawn this frame.
        /// </summary>
        private void RenderRegionObjects()
        {
            // For every region in the snapshot, including those outside the frustum, each placed
            // object gets LoadContent and then Render with its owning region, every frame.
            for (int i = 0; i < RegionsToRenderThisFrame.Count; ++i)
            {
                Region r = RegionsToRenderThisFrame[i].ParentRegion;
                for (int j = 0; j < r.RegionObjects.Count; j++)
                {
                    r.RegionObjects[j].LoadContent();
                    r.RegionObjects[j].Render(r);
                }
            }
        }

        #region Debug

        private static void DrawBepuDebug()
        {
        }

        #endregion

        /// <summary>
        /// Rendering world 3D Help
        /// </summary>
        private void RenderHelpText()
        {
            // Does nothing unless DebugRegion3DTextHelper is on. It labels every block of the
            // region under the player with its local position and block type, then draws a height
            // ruler, and it can add compass labels.
            if (g_EngineConstants.DebugRegion3DTextHelper)
            {
                // Sprite text has Y pointing down, so a negative Y scale flips it to match the
                // world's up direction.
                Matrix worldr = Matrix.CreateScale(1, -1, 1);

                basicEffect.TextureEnabled = true;
                basicEffect.World = worldr;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = PeldezaGame.GameCamera.Projection;

                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, DepthStencilState.DepthRead, RasterizerState.CullNone, basicEffect);
                // 3d text insert here

                // Currently rendering on only one region, when future changes are made, this function will need to be updated
                Region r;
                // Truncates the player's position to the owning region's origin. For example, with
                // a RegionSizeXZ of 16, X 40.7 gives 40 / 16 = 2 and an origin of 32.
                int X = (int)(Player.GET.Position.X / Settings.RegionSizeXZ) * Settings.RegionSizeXZ;
                int Z = (int)(Player.GET.Position.Z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ;

                // TryGetValue leaves r null when the region is not loaded, and then only the ruler
                // below is drawn.
                RegionsInMemory.TryGetValue(new RegionPoint(X, Z), out r);

                if (r != null)
                {
                    for (int x = 0; x < Settings.RegionSizeXZ; x++)
                        for (int z = 0; z < Settings.RegionSizeXZ; z++)
                        {
                            // The block data is laid out column by column: x strides by
                            // Region.MultiSize, z strides by RegionSizeY, and y adds 1. So index +
                            // y addresses block (x, y, z).
                            int index = x * Region.MultiSize +
                                        z * Settings.RegionSizeY;

                            for (int y = 0; y < Settings.RegionSizeY; y++)
                            {
                                Vector3 pos = new Vector3(x + r.RegionPosition.X + 0.5f, y + 0.5f, z + r.RegionPosition.Z + 0.5f);
                                Vector3 pos2 = pos + new Vector3(0, -0.08f, 0);
                                string TextToWrite = string.Format("Pos - X:{0} Y:{1} Z:{2}", x, y, z);
                                string TextToWrite2 = string.Format("Type :{0}", r.BlockData[index + y]);

                                // Should transform into screen matrix
                                Vector3 screenPos = Vector3.Transform(pos, PeldezaGame.GameCamera.View * worldr);
                                Vector2 origin = g_ContentLoader.GET.DebugFont.MeasureString(TextToWrite) / 2;
                                spriteBatch.DrawString(g_ContentLoader.GET.DebugFont, TextToWrite,
                                    new Vector2(screenPos.X, screenPos.Y),
                                    Color.White, 0, origin, .005f, SpriteEffects.None, screenPos.Z);

                                Vector3 screenPos2 = Vector3.Transform(pos2, PeldezaGame.GameCamera.View * worldr);
                                Vector2 origin2 = g_ContentLoader.GET.DebugFont.MeasureString(TextToWrite2) / 2;
                                spriteBatch.DrawString(g_ContentLoader.GET.DebugFont, TextToWrite2,
                                    new Vector2(screenPos2.X, screenPos2.Y),
                                    Color.White, 0, origin2, .005f, SpriteEffects.None, screenPos2.Z);
                            }
                        }
                }

                // Labels heights 0 through RegionSizeY inclusive along a vertical line near the
                // world origin.
                for (int i = 0; i <= Settings.RegionSizeY; i++)
                {
                    Vector3 pos3 = new Vector3(.1f, i, .1f);

                    string TextToWrite3 = string.Format("{0}", i);

                    Vector3 screenPos3 = Vector3.Transform(pos3, PeldezaGame.GameCamera.View * worldr);
                    Vector2 origin3 = g_ContentLoader.GET.DebugFont.MeasureString(TextToWrite3) / 2;

                    spriteBatch.DrawString(g_ContentLoader.GET.DebugFont, TextToWrite3,
                        new Vector2(screenPos3.X, screenPos3.Y),
                        Color.White, 0, origin3, .005f, SpriteEffects.None, screenPos3.Z);
                }

                spriteBatch.End();


                // Each label is turned by a different angle about the vertical axis: roughly three
                // quarters of a turn, none, a quarter turn and a half turn.
                if (g_EngineConstants.DebugDirectionHelper)
                {
                    RenderSomeTextInThe3DWorld("North is this way --->", 4.7121f, new Vector3(-0.1f, -0.5f, -0.1f));
                    RenderSomeTextInThe3DWorld("East is this way --->", 0, new Vector3(-0.1f, -0.5f, -0.1f));
                    RenderSomeTextInThe3DWorld("South is this way --->", 1.5707f, new Vector3(-0.1f, -0.5f, -0.1f));
                    RenderSomeTextInThe3DWorld("West is this way --->", 3.1414f, new Vector3(-0.1f, -0.5f, -0.1f));
                }
            }
        }

        /// <summary>
        /// Debugging stating if you are looking in the correct direction
        /// </summary>
        /// <param name="TextMessage"></param>
        /// <param name="TextRotation"></param>
        /// <param name="TextPosition"></param>
        private void RenderSomeTextInThe3DWorld(string TextMessage, float TextRotation, Vector3 TextPosition)
        {
            // Flips Y for sprite text, turns the text about the vertical axis by TextRotation
            // radians, then moves it to TextPosition. Combined with the camera's view and
            // projection, this places the label in world space.
            Matrix worldr = Matrix.CreateScale(1, -1, 1)*Matrix.CreateRotationY(TextRotation)*
                            Matrix.CreateTranslation(TextPosition);

            basicEffect.World = worldr;
            basicEffect.View = PeldezaGame.GameCamera.View;
            basicEffect.Projection = PeldezaGame.GameCamera.Projection;

            // A negative origin moves the text 30 units along its own X axis away from the anchor
            // point; the 0.1 scale then shrinks it into world units.
            Vector2 origin = new Vector2(-30, 0);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, DepthStencilState.Default, RasterizerState.CullNone,
                basicEffect);
            spriteBatch.DrawString(g_ContentLoader.GET.DebugFont, TextMessage, Vector2.Zero, Color.White, 0, origin,
                .1f, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        #endregion

        /// <summary>
        /// Returns null on an empty queue, which ends the drain loop in ProcessRegions.
        /// </summary>
        private Region SafelyGetBufferFlipRegion()
        {
            lock (RegionBufferSwapQueue)
            {
                if(RegionBufferSwapQueue.Count == 0)
                {
                    return null;
                }
                return RegionBufferSwapQueue.Dequeue();
            }
        }

        /// <summary>
        /// Runs on the main thread at the top of each Draw. It applies the placement thread's
        /// finished work here, so buffer swaps and sunburn changes happen between frames, not in
        /// the middle of drawing.
        /// </summary>
        private void ProcessRegions()
        {
            // wait until the world has placed all current regions
            lock (PlaceRegionQueue)
            {
                // While the placement thread still has queued edits, nothing is swapped. Buffer
                // swaps wait until the queued edits are all processed.
                if (PlaceRegionQueue.Count > 0)
                {
                    return;
                }
            }

            // if are micro pipe is sleeping, awoken it and do all our buffer flips, and add/remove sunburn from world
            if (IsMicroPipeAsleep)
            {
                Region toFlip;

                // Swaps every waiting region in one go, so all regions rebuilt together appear in
                // the same frame.
                while((toFlip = SafelyGetBufferFlipRegion()) != null)
                {
                    toFlip.GetAndSwapBuffers();
                }

                Region ToRemove, ToAdd;
                // Takes one region from each sunburn queue under both locks. The loops below then
                // keep pulling from the same queue until it is empty.
                GetRegionToSunburnRemoveAndAdd(out ToRemove, out ToAdd);
                
                // Each loop handles the region already fetched and then fetches another. When the
                // first fetch was null, the body does nothing and the loop ends. All removals
                // finish before any additions start.
                do
                {
                    if(ToRemove != null)
                    {
                        ToRemove.RemoveFromSunburn();
                        ToRemove = GetRegionToSunburnRemove();
                    }
                }while(ToRemove != null);
                do
                {
                    if(ToAdd != null)
                    {
                        ToAdd.AddToSunburn();
                        ToAdd = GetRegionToSunburnAdd();
                    }
                }while(ToAdd != null);
            }
        }

        /// <summary>
        /// Base code for taking screenshots
        /// </summary>
        private void CheckForScreenshotInput()
        {
            // U and J turn the camera by 45 degrees while held, so the view snaps round in steps,
            // one step per frame.
            if (g_Controller.GET.IsKeyDown(Keys.U))
                PeldezaGame.GameCamera.LeftRightRotation -= MathHelper.PiOver4;

            if (g_Controller.GET.IsKeyDown(Keys.J))
                PeldezaGame.GameCamera.LeftRightRotation += MathHelper.PiOver4;

            if (g_Controller.GET.IsKeyDown(Keys.Y))
                PeldezaGame.GameScreenCaptureManager.GenerateScreenShot(GameBackBuffer, ref Source.Gameplay.WO_Painting.PaintingTextures, GenerateScreenShotMode.SharedAsPiece, PictureFormat.Png);

            // Both one-shot flags are cleared right after capturing, so each request produces a
            // single image.
            if (TakeScreenShotOnNextFrame)
            {
                PeldezaGame.GameScreenCaptureManager.GenerateScreenShot(GameBackBuffer, ref Source.Gameplay.WO_Painting.PaintingTextures, GenerateScreenShotMode.SharedAsPiece, PictureFormat.Png);
                TakeScreenShotOnNextFrame = false;
            }

            // The picture-mode input saves a JPEG; every other path here saves a PNG.
            if (g_Controller.GET.IsGameInputPressed(GameInputType.GameInput_PictureModeScreenshotkeydown))
                PeldezaGame.GameScreenCaptureManager.GenerateScreenShot(GameBackBuffer, ref Source.Gameplay.WO_Painting.PaintingTextures, GenerateScreenShotMode.SharedAsPiece, PictureFormat.Jpeg);

            if (PhotoCameraManager.GET.TakeAndSaveScreenShotOnNextFrame)
            {
                PeldezaGame.GameScreenCaptureManager.GenerateScreenShot(GameBackBuffer, ref Source.Gameplay.WO_Painting.PaintingTextures, GenerateScreenShotMode.SharedAsPiece, PictureFormat.Png);
                PhotoCameraManager.GET.TakeAndSaveScreenShotOnNextFrame = false;
                Log.LogDumpData("Screen Shot Taken");
            }
        }

        /// <param name="in_GameTime"></param>
        /// <param name="in_Texture"></param>
        private void RenderWater(GameTime in_GameTime, Texture2D in_Texture)
        {
        }
        #region Building commands


        /// <summary>
        /// Finds the region that owns the cell and pokes the first placed object whose block type
        /// and position match the block there. That region must be loaded, because its object list
        /// is read without a null check.
        /// </summary>
        public void PokeBlock(int x, int y, int z)
        {
            Region r = RegionsInMemory[(x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ, (z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ];

            Point3D pos = new Point3D(x, y, z);

            BlockType type = BlockAtSafe(x, y, z);

            for (int i = 0; i < r.RegionObjects.Count; i++)
            {
                if (type == r.RegionObjects[i].TypeOfBlock && r.RegionObjects[i].Position == pos.ToVector3())
                {
                    r.RegionObjects[i].Poke();
                    break;
                }
            }
        }

        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="blockType"></param>
        /// <returns></returns>
        public Region AddBlock(int x, int y, int z, BlockType blockType)
        {
            // The top layer (RegionSizeY - 1) and anything above it are rejected with null. This
            // also keeps a door's upper half at y + 1 inside the region.
            if (y >= Settings.RegionSizeY - 1)
            {
                return null;
            }

            Point3D fullPos = new Point3D(x, y, z);
            // Local coordinates inside the region use the remainder. For example, with a
            // RegionSizeXZ of 16, x = 37 lies in the region with origin 32 at local x 5.
            Point3D regionPos = new Point3D(x % Settings.RegionSizeXZ, y % Settings.RegionSizeY, z % Settings.RegionSizeXZ);

            // The target region must be in memory; r is used below without a null check.
            Region r = RegionsInMemory[(x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ, (z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ];


            // very specific block flags

            switch (blockType)
            {
                // Placeable objects get a world object at the block's world position, always
                // facing N. The block itself is written after the switch.
                case BlockType.Torch:
                    r.RegionObjects.Add(new WO_Torch(new Vector3(x, y, z), ItemDirection.N));
                    break;
                case BlockType.Lantern:
                    r.RegionObjects.Add(new WO_Lantern(new Vector3(x, y, z), ItemDirection.N));
                    break;
                case BlockType.Painting:
                    r.RegionObjects.Add(new WO_Painting(new Vector3(x, y, z), ItemDirection.N));
                    break;
                case BlockType.Chest:
                    r.RegionObjects.Add(new WO_Chest(new Vector3(x, y, z), ItemDirection.N));
                    break;
                case BlockType.WorkBench:
                    r.RegionObjects.Add(new WO_WorkBench(new Vector3(x, y, z), ItemDirection.N));
                    break;
                // Placing the stone also moves the player's respawn point two blocks above it, and
                // RenderGem then draws the gem there.
                case BlockType.ResurrectionStone:
                {
                    r.RegionObjects.Add(new WO_ResurrectionStone(new Vector3(x, y, z), ItemDirection.N));

                    // Set HasPlacedResurrectionStone to true
                    Player.GET.HasPlacedResurrectionStone = true;

                    // Update the spawn to where the player has placed the stone
                    Player.GET.SpawnPosition = new Vector3(x, y, z) + Vector3.Up * 2;
                    break;
                }
                case BlockType.WoodDoor:
                {
                    // If the door were trying to be placed on it's edge return
                    if (!BlockAtSafe(x, y - 1, z).IsCanAttachTo())
                    {
                        return r;
                    }

                    // The door's direction comes from the player's integer position. X is compared
                    // first, so Z only decides when the player stands in the same X column. When
                    // both X and Z match, no door object is added, but the block is still written
                    // after the switch.
                    int playerZ = (int)Player.GET.Position.Z;
                    int playerX = (int)Player.GET.Position.X;
                    if (playerX > x)
                    {
                        r.RegionObjects.Add(new WO_WoodDoor(new Vector3(x, y, z),
                            ItemDirection.N));

                        // Both halves of the door are written as WoodDoor blocks here. The lower
                        // half is written again after the switch.
                        r.AddBlock(x % Settings.RegionSizeXZ, y % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);

                        r.AddBlock(x % Settings.RegionSizeXZ, (y + 1) % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);
                    }
                    else if (playerX < x)
                    {
                        r.RegionObjects.Add(new WO_WoodDoor(new Vector3(x, y, z),
                            ItemDirection.S));

                        r.AddBlock(x % Settings.RegionSizeXZ, y % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);

                        r.AddBlock(x % Settings.RegionSizeXZ, (y + 1) % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);
                    }
                    else if (playerZ > z)
                    {
                        r.RegionObjects.Add(new WO_WoodDoor(new Vector3(x, y, z),
                            ItemDirection.W));

                        r.AddBlock(x % Settings.RegionSizeXZ, y % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);

                        r.AddBlock(x % Settings.RegionSizeXZ, (y + 1) % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);
                    }
                    else if (playerZ < z)
                    {
                        r.RegionObjects.Add(new WO_WoodDoor(new Vector3(x, y, z),
                            ItemDirection.E));

                        r.AddBlock(x % Settings.RegionSizeXZ, y % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);

                        r.AddBlock(x % Settings.RegionSizeXZ, (y + 1) % Settings.RegionSizeY,
                            z % Settings.RegionSizeXZ,
                            blockType);
                    }
                    break;
                }
                // BlockType.None means the block is being broken. The existing block is read,
                // dropped as one item at the cell, and the cell is then cleared after the switch.
                case BlockType.None:
                {
                    PeldezaGame.GameAudioManager.PlaySound(SoundEffects.BlockBreak, 0.6f);

                    BlockType b = r.BlockAt(x % Settings.RegionSizeXZ, y % Settings.RegionSizeY, z % Settings.RegionSizeXZ);
                    DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem(b, fullPos.ToVector3() + new Vector3(0f), 1.0f, true, 1);
                        
                    switch(b)
                    {
                        case BlockType.Grass:
                        case BlockType.Dirt:
                            {
                                // When grass or dirt is broken, a block above it whose numeric
                                // type lies between 10 and 30 inclusive is removed too.
                                int BlockAbove = (int)BlockAtSafe(x, y + 1, z);

                                if (BlockAbove >= 10 && BlockAbove <= 30)
                                {
                                    r.RemoveBlock(x % Settings.RegionSizeXZ, (y + 1) % Settings.RegionSizeY, z % Settings.RegionSizeXZ);
                                }

                                UniversalParticleManager.GET.AddParticles("PsDirt", fullPos.ToVector3(), 100f);
                                break;
                            }
                        case BlockType.Chest:
                        case BlockType.WoodDoor:
                        case BlockType.Torch:
                        case BlockType.Lantern:
                        case BlockType.Painting:
                        case BlockType.WorkBench:
                        case BlockType.ResurrectionStone:
                            {
                                // Looks for the world object that matches this block type at
                                // exactly this position.
                                for (int i = 0; i < r.RegionObjects.Count; i++)
                                {
                                    if (r.RegionObjects[i].TypeOfBlock == b && r.RegionObjects[i].Position == fullPos.ToVector3())
                                    {
                                        ContainmentType cont = r.RegionObjects[i].Bounds.Contains(fullPos.ToVector3());

                                        // A matching object whose bounds contain the cell is
                                        // removed from the list, and the search stops. A matching
                                        // object whose bounds miss the cell only gets
                                        // RemoveFromWorld and stays listed.
                                        if (cont != ContainmentType.Disjoint)
                                        {
                                            r.RegionObjects[i].RemoveFromWorld(new Point3D(x, y, z));
                                            r.RegionObjects.RemoveAt(i);
                                            break;
                                        }
                                        else
                                        {
                                            r.RegionObjects[i].RemoveFromWorld(fullPos);
                                        }
                                    }
                                }
                                break;
                            }

                        default:
                                 break;
                    }
                    break;
                }
            }

            // Writes the new block type into the region; for a break, this is None and clears the
            // cell.
            r.AddBlock(regionPos.X, regionPos.Y, regionPos.Z, blockType);

            // Water edits change the block data but do not queue a rebuild. Every other edit
            // queues one through the placement pipeline.
            if (blockType != BlockType.Water)
            {
                AsyncRebuildRegion(r);
            }

            return r;
        }

        /// <param name="EditedRegion"></param>
        public void AsyncRebuildRegion(Region EditedRegion)
        {
            // Queues the region for the placement thread, which rebuilds its lighting and buffers
            // and then queues a buffer swap for the main thread.
            AddRegionToPlaceQueue(ref EditedRegion);
        }

        /// <summary>
        /// Queues each of the eight neighbours that exists and has SolidVertsDirty set for a
        /// placement rebuild. The flag is not cleared here.
        /// </summary>
        public static void RebuildDirtyNeighbours(Region in_Region)
        {
            if (in_Region._N != null)
            {
                if (in_Region._N.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._N);
                }
            }

            if (in_Region._S != null)
            {
                if (in_Region._S.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._S);
                }
            }
            if (in_Region._E != null)
            {
                if (in_Region._E.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._E);
                }
            }
            if (in_Region._W != null)
            {
                if (in_Region._W.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._W);
                }
            }
            if (in_Region._NE != null)
            {
                if (in_Region._NE.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._NE);
                }
            }
            if (in_Region._NW != null)
            {
                if (in_Region._NW.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._NW);
                }
            }
            if (in_Region._SE != null)
            {
                if (in_Region._SE.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._SE);
                }
            }
            if (in_Region._SW != null)
            {
                if (in_Region._SW.SolidVertsDirty)
                {
                    World.GET.AsyncRebuildRegion(in_Region._SW);
                }
            }
        }

        public static void GetDirtyBorderRegions(Region in_Region, Point3D in_DigLocation)
        {
            // Works out which neighbouring regions share a face or corner with the dug block and
            // marks their solid vertices dirty so RebuildDirtyNeighbours rebuilds them. Every
            // neighbour it marks must exist, because the neighbour fields are dereferenced without
            // null checks.
            Point3D DigPointRelative = new Point3D(in_DigLocation.x % Settings.RegionSizeXZ, in_DigLocation.y,
                in_DigLocation.z % Settings.RegionSizeXZ);

            int xPlus1 = (DigPointRelative.x);
            int zMinus1 = (DigPointRelative.z);

            // On an edge, xPlus1 and zMinus1 take the opposite edge's value, and a changed value
            // marks an edge cell. For example, with a RegionSizeXZ of 16, a dig at local (15, y,
            // 0) gives xPlus1 = 0, which marks _E, and zMinus1 = 15, which marks _SE and _S.
            if (DigPointRelative.x == 0)
            {
                xPlus1 = Settings.RegionSizeXZ - 1;
            }
            else if (DigPointRelative.x == Settings.RegionSizeXZ - 1)
            {
                xPlus1 = 0;
            }

            if (DigPointRelative.z == 0)
            {
                zMinus1 = Settings.RegionSizeXZ - 1;
            }
            else if (DigPointRelative.z == Settings.RegionSizeXZ - 1)
            {
                zMinus1 = 0;
            }

            if (xPlus1 != (DigPointRelative.x))
            {
                if (xPlus1 == 0)
                {
                    if (zMinus1 != (DigPointRelative.z))
                    {
                        if (zMinus1 == (0))
                        {
                            in_Region._NE.SolidVertsDirty = true;
                        }
                        else if (zMinus1 == (Settings.RegionSizeXZ - 1))
                        {
                            in_Region._SE.SolidVertsDirty = true;
                        }
                    }
                    in_Region._E.SolidVertsDirty = true;
                }
                else if (xPlus1 == (Settings.RegionSizeXZ - 1))
                {
                    if (zMinus1 != (DigPointRelative.z))
                    {
                        if (zMinus1 == (0))
                        {
                            in_Region._NW.SolidVertsDirty = true;
                        }
                        else if (zMinus1 == (Settings.RegionSizeXZ - 1))
                        {
                            in_Region._SW.SolidVertsDirty = true;
                        }
                    }
                    in_Region._W.SolidVertsDirty = true;
                }
            }

            if (zMinus1 != (DigPointRelative.z))
            {
                if (zMinus1 == (0))
                {
                    in_Region._N.SolidVertsDirty = true;
                }
                else if (zMinus1 == (Settings.RegionSizeXZ - 1))
                {
                    in_Region._S.SolidVertsDirty = true;
                }
            }
        }

        /// <summary>
        /// Accesor eliminating the need to know what region a block is located in. There is a nagging 
        /// theory that this is taking up a significant amount of CPU cycles while World editing is occuring
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public BlockType BlockAtSafe(int x, int y, int z)
        {
            Region r = null;

            // Truncates to the owning region's origin and passes the remaining offset to the
            // region. A region that is not in memory reads as BlockType.None. For example, with a
            // RegionSizeXZ of 16, (37, 5, 20) reads local (5, 5, 4) of the region at (32, 16).
            int X = (x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ;
            int Z = (z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ;
            r = RegionsInMemory[X, Z];
            if (r == null)
            {
                return BlockType.None;
            }

            return r.BlockAt(x - X, y, z - Z);
        }

        /// <summary>
        /// Same lookup as BlockAtSafe, but a region not in memory reads as light 128.
        /// </summary>
        public byte LightAtSafe(int x, int y, int z)
        {
            Region r = null;

            int X = (x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ;
            int Z = (z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ;
            r = RegionsInMemory[X, Z];
            if (r == null)
            {
                return 128;
            }

            return r.LightAt(x - X, y, z - Z);
        }

        /// <summary>
        /// Doors are decided by their world object: the first object whose bounds contain the cell
        /// returns the opposite of CanPhysicsPassThrough. A door cell with no containing object
        /// counts as not solid. Every other block type defers to IsPhysicsSolidBlock.
        /// </summary>
        public bool SolidAt(int x, int y, int z)
        {
            BlockType blockToCheck = BlockAtSafe(x, y, z);

            if(blockToCheck == BlockType.WoodDoor)
            {
                Region r = RegionsInMemory[(x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ, (z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ];

                for(int i = 0; i < r.RegionObjects.Count; i++)
                {
                    ContainmentType cont = r.RegionObjects[i].Bounds.Contains(new Vector3(x, y, z));
                    if(cont != ContainmentType.Disjoint)
                    {
                        if (r.RegionObjects[i].CanPhysicsPassThrough)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else
            {
                return blockToCheck.IsPhysicsSolidBlock();
            }
        }


        #endregion

        #region Multi-thread

        /// <summary>
        /// The path of the save cache without its extension, as world name, slash, SaveCache. It is
        /// empty when no world summary is loaded.
        /// </summary>
        public static string WorldSaveCache
        {
            get
            {
                if (GameManager.GET.CurrentWorldSummary == null)
                {
                    return "";
                }
                return GameManager.GET.CurrentWorldSummary.GetCurrentWorldName + '/' + SaveCacheFileName;
            }
        }

        /// <summary>
        /// Creates every stage queue, then starts the two background workers. It must run before
        /// any load, save or placement call, because they all lock these queues.
        /// </summary>
        public void StartThreads()
        {
            int RegionCount = Settings.MemoryMapRegionCount;

            SaveQueue = new Queue<RegionData>(RegionCount);
            PreLoadQueue = new List<Region>(RegionCount);
            LoadQueue = new Queue<Region>(RegionCount);
            PreLightList = new List<Region>(RegionCount);
            LightQueue = new Queue<Region>(RegionCount);
            BuildQueue = new Queue<Region>(RegionCount);
            PlaceRegionQueue = new Queue<Region>(RegionCount);
            WorldRemoveQueue = new Queue<Region>();
            SunburnRemoveQueue = new Queue<Region>();
            SunburnAddQueue = new Queue<Region>();

            int ProgThreadCount = 1;
            if (ProgThreadCount <= 0)
            {
                ProgThreadCount = 1;
            }
          
            // Both worker loops test ISGAMEON before their first pass, so it is set before the
            // threads start.
            LanraVan.States.GameplayScreen.ISGAMEON = true;
            QuittingScreen.ISQUITING = false; // a quit before this game is over
            ProcessRegionWorker = new Thread(GET.ProcessRegionsAsync);
            ProcessRegionWorker.Name = "Region Processing Thread";
            PlacementRegionWorker = new Thread(GET.ProcessPlacementRegionsAsync);
            PlacementRegionWorker.Name = "Placement Region Thread";
            // Background threads do not keep the process alive when the game exits.
            ProcessRegionWorker.IsBackground = true;
            PlacementRegionWorker.IsBackground = true;
            ProcessRegionWorker.Start();
            PlacementRegionWorker.Start();

            // Setting the signal lets the first processing pass run straight away instead of
            // waiting 3000 ms.
            LoadSaveThreadSignaler.Set();
        }

        /// <summary>
        /// Marks the region as generating and stores its ring distance from the player as
        /// RegionBatchID. LoadGenerateSave later takes regions in batches that share this ID.
        /// </summary>
        private void AddRegionToLoad(ref Region in_Region, int in_StripID)
        {
            in_Region.AsyncProcessStage = ProcessStage.Generating;
            in_Region.RegionBatchID = in_StripID;

            lock (PreLoadQueue)
            {
                PreLoadQueue.Add(in_Region);
            }
        }

        private void AddRegionToSave(ref RegionData in_Region)
        {
            lock (SaveQueue)
            {
                SaveQueue.Enqueue(in_Region);
            }
        }

        /// <summary>
        /// A region may be in the build queue only once; adding it again throws.
        /// </summary>
        public void AddRegionToBuild(ref Region in_Region)
        {
            lock (BuildQueue)
            {
                if (!BuildQueue.Contains(in_Region))
                {
                    BuildQueue.Enqueue(in_Region);
                }
                else
                {
                    throw new Exception("Region already present in build que");
                }
            }
        }

        /// <summary>
        /// A region already marked for removal and waiting in the sunburn removal queue is skipped.
        /// Otherwise the region is marked and queued for removal, even if it was marked before.
        /// </summary>
        public void AddRegionToWorldRemove(ref Region in_Region)
        {
            if (in_Region.AllocatedForRemoval)
            {
                lock (SunburnRemoveQueue)
                {
                    if (SunburnRemoveQueue.Contains(in_Region))
                    {
                        return;
                    }
                }
            }

            in_Region.AllocatedForRemoval = true;
            WorldRemoveQueue.Enqueue(in_Region);
        }

        /// <summary>
        /// Ignores a region that is already waiting, so sunburn removal runs at most once per
        /// region per queue pass.
        /// </summary>
        public void AddRegionToSunburnRemove(Region in_Region)
        {
            lock (SunburnRemoveQueue)
            {
                if(!SunburnRemoveQueue.Contains(in_Region))
                {
                    SunburnRemoveQueue.Enqueue(in_Region);
                }
            }
        }

        private void AddRegionToSunburnAdd(ref Region in_Region)
        {
            lock (SunburnAddQueue)
            {
                SunburnAddQueue.Enqueue(in_Region);
            }
        }

        /// <summary>
        /// Takes from the front of the list that SortRegionsToLoad has ordered.
        /// </summary>
        private Region GetRegionToPreLoad()
        {
            lock (PreLoadQueue)
            {
                if (PreLoadQueue.Count > 0)
                {
                    Region first = PreLoadQueue[0];
                    PreLoadQueue.RemoveAt(0);
                    return first;
                }
            }
            return null;
        }

        private RegionData GetRegionToSave()
        {
            lock (SaveQueue)
            {
                if (SaveQueue.Count > 0)
                {
                    return SaveQueue.Dequeue();
                }
            }

            return null;
        }

        private Region GetRegionToWorldRemove()
        {
            lock (WorldRemoveQueue)
            {
                if (WorldRemoveQueue.Count > 0)
                {
                    return WorldRemoveQueue.Dequeue();
                }
            }

            return null;
        }

        public Region GetRegionToSunburnRemove()
        {
            lock (SunburnRemoveQueue)
            {
                if (SunburnRemoveQueue.Count > 0)
                {
                    return SunburnRemoveQueue.Dequeue();
                }
            }

            return null;
        }

        private Region GetRegionToSunburnAdd()
        {
            lock (SunburnAddQueue)
            {
                if (SunburnAddQueue.Count > 0)
                {
                    return SunburnAddQueue.Dequeue();
                }
            }

            return null;
        }


        private Region GetRegionToBuild()
        {
            lock (BuildQueue)
            {
                if (BuildQueue.Count > 0)
                {
                    return BuildQueue.Dequeue();
                }
            }

            return null;
        }

        /// <summary>
        /// Locks the removal queue and then the addition queue and takes one region from each;
        /// either result can be null. Code that takes both locks must use this order.
        /// </summary>
        public void GetRegionToSunburnRemoveAndAdd(out Region in_ToRemove, out Region in_ToAdd)
        {
            in_ToRemove = null;
            in_ToAdd = null;

            lock (SunburnRemoveQueue)
            {
                lock (SunburnAddQueue)
                {
                    if(SunburnRemoveQueue.Count > 0)
                    {
                        in_ToRemove = SunburnRemoveQueue.Dequeue();
                    }
                    if(SunburnAddQueue.Count > 0)
                    {
                        in_ToAdd = SunburnAddQueue.Dequeue();
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the region was in the prelight list and has now been removed.
        /// </summary>
        public bool RemoveFromPrelightQueue(Region in_Region)
        {
            lock (PreLightList)
            {
                return PreLightList.Remove(in_Region);
            }
        }

        /// <summary>
        /// Adds a region and its size in human form to the save cache
        /// </summary>
        /// <param name="in_RegionPosition"></param>
        /// <param name="in_SizeInBytes"></param>
        /// <returns>If region was added to the cache or not</returns>
        public static bool AddToSaveCache(Point in_RegionPosition, long in_SizeInBytes)
        {
            // The first write wins: an existing key keeps its original size and the call returns
            // false. SaveCache must already exist, which LoadSaveCache ensures only when it is
            // passed null.
            lock (SaveCache)
            {
                if (!SaveCache.ContainsKey(in_RegionPosition))
                    SaveCache.Add(in_RegionPosition, in_SizeInBytes);
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Called when exiting Gameplay screen, forces all regions into PreLoad queue to be saved
        /// </summary>
        private void MarkAllRegionsForSave()
        {
            // Cues every region in memory with batch ID 0. Only regions with unsaved edits are
            // actually queued.
            foreach (KeyValuePair<NortaLor.Source.Types.RegionPoint, Region> r in RegionsInMemory)
            {
                CueSaveRegion(r.Value, 0);
            }
        }

        /// <summary>
        /// Always lets the region save its objects. A snapshot is queued only when the region has
        /// unsaved edits, and the return value says whether one was queued.
        /// </summary>
        public bool CueSaveRegion(Region in_RegionToSave, int CurrentID)
        {
            in_RegionToSave.SaveRegionObjects();

            if (in_RegionToSave.CurrentUnsavedEditCount > 0)
            {
                // The RegionData comes from a pool and is returned to it by SaveAllEditedRegions
                // after it is written.
                RegionData DataToSave = RegionDataPool.GET.GetARegionDataThreadSafe();

                List<Int64> IDList = new List<long>();
                List<int> TypeOfBlockList = new List<int>();
                // Object IDs and item types are gathered in matching order, so entry i of each
                // array describes the same object.
                for (int i = 0; i < in_RegionToSave.RegionObjects.Count; i++)
                {
                    IDList.Add(in_RegionToSave.RegionObjects[i].GetID);
                    TypeOfBlockList.Add(((int)in_RegionToSave.RegionObjects[i].TypeOfItem));
                }

                DataToSave.CopyInData(ref in_RegionToSave.BlockData, ref in_RegionToSave.RegionPosition, IDList.ToArray(), TypeOfBlockList.ToArray());
                DataToSave.StripID = CurrentID;
                AddRegionToSave(ref DataToSave);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when all remaining regions have been cued and main thread can keep going
        /// </summary>
        private void SaveAllEditedRegions()
        {
            // Writes every queued snapshot to its own file, named by the save directory, a slash,
            // then the region X, a space and Z, such as "32 48". FileNameBuilder is shared with
            // LoadOrGenerateStrip, and both run one after the other on the processing thread.
            while (GetCurrentSaveQueueCount > 0)
            {
                RegionData r = GetRegionToSave();

                FileNameBuilder.Clear();
                FileNameBuilder.Append(Region.CurrentWorldSaveDirectory);
                FileNameBuilder.Append('/');
                FileNameBuilder.Append(r.RegionPosition.X);
                FileNameBuilder.Append(' ');
                FileNameBuilder.Append(r.RegionPosition.Z);

                long SizeOnDiskInBytes = 0;

                // Both the world folder and the save directory are created if absent before the
                // file is opened.
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

                if (!isoFile.DirectoryExists(GameManager.GET.CurrentWorldSummary.GetCurrentWorldName))
                {
                    isoFile.CreateDirectory(GameManager.GET.CurrentWorldSummary.GetCurrentWorldName);
                }

                if (!isoFile.DirectoryExists(Region.CurrentWorldSaveDirectory))
                {
                    isoFile.CreateDirectory(Region.CurrentWorldSaveDirectory);
                }

                // FileMode.Create replaces any earlier file for this region.
                using (IsolatedStorageFileStream writer = new IsolatedStorageFileStream(
                    (FileNameBuilder.ToString()), FileMode.Create, isoFile))
                {
                    using (BinaryWriter wr = new BinaryWriter(writer))
                    {
                        SizeOnDiskInBytes = Region.SaveRegion(wr, r);
                    }
                }

                isoFile.Dispose();

                // Because the first write wins in AddToSaveCache, a region saved again keeps the
                // size recorded first.
                AddToSaveCache(new Point(r.RegionPosition.X, r.RegionPosition.Z), SizeOnDiskInBytes);
              

                RegionDataPool.GET.ReturnARegionDataThreadSafe(ref r);
            }
        }

        /// <summary>
        /// Called from load thread with a region already in memory bank. Do not call from another thread
        /// </summary>
        private void LoadOrGenerateStrip()
        {
            // Runs on the processing thread only. It reads regions whose saved file is listed in
            // SaveCache and generates the rest.
            if (LoadQueue.Count > 0)
            {
                int CurrentID = LoadQueue.Peek().RegionBatchID;
            }

            int DebugCounter = 0;
            while (LoadQueue.Count > 0)
            {
                DebugCounter++;

                WorldSelectScreen.RegionsLoadedThisGame++;

                Region r = LoadQueue.Dequeue();
                r.TimesUsed++;

                // A region still being rendered is not loaded; instead it is sent to sunburn
                // removal with ShouldRemoveOrAddWorldOnSunburnRemove set.
                if (r.BufferGroup.GetIsRendering)
                {
                    r.ShouldRemoveOrAddWorldOnSunburnRemove = true;
                    AddRegionToSunburnRemove(r);
                    continue;
                }

                r.BufferGroup.History.Add(r.RegionPosition + " - Region, Loaded");

                // SaveCache stays locked for the whole load or generation, so AddToSaveCache and
                // SaveSaveCache on other threads wait until this region is done.
                lock (SaveCache)
                {
                    if (World.SaveCache.ContainsKey(new Point(r.RegionPosition.X, r.RegionPosition.Z)))
                    {
                        FileNameBuilder.Clear();
                        FileNameBuilder.Append(Region.CurrentWorldSaveDirectory);
                        FileNameBuilder.Append('/');
                        FileNameBuilder.Append(r.RegionPosition.X);
                        FileNameBuilder.Append(' ');
                        FileNameBuilder.Append(r.RegionPosition.Z);

                        MicroTimer M = new MicroTimer("Load Timer: ", true);
                        using IsolatedStorageFile Store = IsolatedStorageFile.GetUserStoreForApplication();
                        using (IsolatedStorageFileStream reader =
                            Store.OpenFile((FileNameBuilder.ToString()), FileMode.Open))
                        {
                            using (BinaryReader rd = new BinaryReader(reader))
                            {
                                Region.LoadRegionDirectly(rd, r);
                            }
                        }

                        M.Stop(true);
                        LoadTimers.Add(M.ElapsedMilliseconds());
                    }
                    else
                    {
                        MicroTimer M2 = new MicroTimer("Perlin Timer: ", true);
                        r.PerlinGenerateBlockData();
                        M2.Stop(true);
                        PerlinTimers.Add(M2.ElapsedMilliseconds());
                    }
                }

                // Base downlighting is computed right after the block data exists, before the
                // region waits for its neighbours in the prelight list.
                LM_PipeLine.GenerateBaseDownlighting(r);

                r.AsyncGeneratingDone = true;
                r.AsyncProcessStage = ProcessStage.AwaitingLighting;
                
                // add to pre-light list
                if (!PreLightList.Contains(r))
                    PreLightList.Add(r);
            }
        }

        /// <summary>
        /// Averages the recorded times; with no samples, 0.0 divided by zero gives NaN. Passing
        /// true clears the samples for the next measurement. The next three methods work the same
        /// way.
        /// </summary>
        public string ShowAveragePerlinTime(bool in_Restart)
        {
            double ave = 0;

            for (int i = 0; i < PerlinTimers.Count; i++)
            {
                ave += PerlinTimers[i];
            }

            ave = ave/PerlinTimers.Count;
            AvePerlTimeString = ("Perlin Averadge: " + ave) + " ms";

            if (in_Restart)
            {
                PerlinTimers.Clear();
            }
            return AvePerlTimeString;
        }

        public string ShowAverageLoadTime(bool in_Restart)
        {
            double ave = 0;

            for (int i = 0; i < LoadTimers.Count; i++)
            {
                ave += LoadTimers[i];
            }

            ave = ave/LoadTimers.Count;
            AveLoadString = ("Load Averadge: " + ave) + " ms";

            if (in_Restart)
            {
                LoadTimers.Clear();
            }

            return AveLoadString;
        }

        public string ShowAverageVertBuild(bool in_Restart)
        {
            double ave = 0;

            for (int i = 0; i < VertBuildTimers.Count; i++)
            {
                ave += VertBuildTimers[i];
            }

            ave = ave/VertBuildTimers.Count;
            AveBuildString = ("Build Verts Averadge: " + ave) + " ms";

            if (in_Restart)
            {
                VertBuildTimers.Clear();
            }

            return AveBuildString;
        }

        public string ShowAverageLightTime(bool in_Restart)
        {
            double ave = 0;

            for (int i = 0; i < LightingTimers.Count; i++)
            {
                ave += LightingTimers[i];
            }

            ave = ave/LightingTimers.Count;
            AveLightString = ("Light Averadge: " + ave) + " ms";

            if (in_Restart)
            {
                LightingTimers.Clear();
            }

            return AveLightString;
        }

        /// <summary>
        /// Reads the on-disk cache of region sizes. A null argument creates a new SaveCache. A
        /// non-null argument is cleared, and SaveCache itself is left as it was. Entries are added
        /// to SaveCache through AddToSaveCache.
        /// </summary>
        public static void LoadSaveCache(Dictionary<Point, long> in_SaveCacheToLoad)
        {
            if (in_SaveCacheToLoad == null)
            {
                SaveCache = new Dictionary<Point, long>(Settings.MemoryMapRegionCount);
            }
            else
            {
                in_SaveCacheToLoad.Clear();
            }

            var FileIO = IsolatedStorageFile.GetUserStoreForApplication();

            if (FileIO.FileExists((WorldSaveCache + SaveCacheFileExtension)))
            {
                using (IsolatedStorageFileStream stream = FileIO.OpenFile(WorldSaveCache + SaveCacheFileExtension,
                    FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The first line is how many items are in the file
                        int Count = MyExtensions.Read(0, reader); // an unreadable count lists nothing

                        // Each entry spans three lines: X, then Z (stored as Point.Y), then the
                        // size in bytes, as SaveSaveCache writes them.
                        for (int i = 0; i < Count; i++)
                        {
                            AddToSaveCache(new Point(
                                MyExtensions.Read(int.MaxValue, reader),
                                MyExtensions.Read(int.MaxValue, reader)),
                                MyExtensions.Read(int.MaxValue, reader));
                        }
                    }
                }
            }

            FileIO.Dispose();
        }

        /// <summary>
        /// Adds up the byte sizes in the given cache file by skipping the two coordinate lines of
        /// each entry. It returns 0 when the file does not exist.
        /// </summary>
        public static long GetSizeOfDataInSaveCache(string in_SaveCacheName)
        {
            long TotalSizeInBytes = 0;

            var FileIO = IsolatedStorageFile.GetUserStoreForApplication();

            if (FileIO.FileExists((in_SaveCacheName)))
            {
                using (IsolatedStorageFileStream stream = FileIO.OpenFile(in_SaveCacheName,
                    FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The first line is how many items are in the file
                        int Count = MyExtensions.Read(0, reader); // an unreadable count lists nothing

                        for (int i = 0; i < Count; i++)
                        {
                            reader.ReadLine();
                            reader.ReadLine();

                            TotalSizeInBytes += MyExtensions.Read(int.MaxValue, reader);
                        }
                    }
                }
            }

            FileIO.Dispose();

            return TotalSizeInBytes;
        }

        /// <summary>
        /// Overwrites the cache file with a count line followed by three lines per entry. This is
        /// the format that LoadSaveCache and GetSizeOfDataInSaveCache read.
        /// </summary>
        public static void SaveSaveCache()
        {
            var FileIO = IsolatedStorageFile.GetUserStoreForApplication();

            if (!FileIO.DirectoryExists(GameManager.GET.CurrentWorldSummary.GetCurrentWorldName))
            {
                FileIO.CreateDirectory(GameManager.GET.CurrentWorldSummary.GetCurrentWorldName);
            }

            using (IsolatedStorageFileStream stream = FileIO.OpenFile(WorldSaveCache + SaveCacheFileExtension,
                FileMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    MyExtensions.WriteLine(SaveCache.Count, writer);

                    lock (SaveCache)
                    {
                        foreach (KeyValuePair<Point, long> p in SaveCache)
                        {
                            MyExtensions.WriteLine(p.Key.X, writer);
                            MyExtensions.WriteLine(p.Key.Y, writer);
                            MyExtensions.WriteLine(p.Value, writer);
                        }
                    }
                }
            }

            FileIO.Dispose();
        }

        #endregion

        #region Threads

         /// <summary>
         /// Loop of the region processing thread. Each pass waits up to 3000 ms unless signalled,
         /// may save the cache, runs the load, prelight, light and build stages in order, removes
         /// regions that have left the view, and streams in new ones.
         /// </summary>
         private void ProcessRegionsAsync()
        {
            while (LanraVan.States.GameplayScreen.ISGAMEON)
            {
                LoadSaveThreadSignaler.WaitOne(3000);

                if (WorldSelectScreen.RegionsLoadedThisGame >= 81)
                    TimeTillNextSaveSaveCache++;

                if (TimeTillNextSaveSaveCache > 60 && !QuittingScreen.ISQUITING)
                {
                    SaveSaveCache();
                    
                    if (Player.GET != null)
                        Player.GET.SavePlayer();

                    GameManager.GET.SaveWorldSummary();
                    TimeTillNextSaveSaveCache = 0;
                }

                SortRegionsToLoad(); 
                LoadGenerateSave();
                PreLight();
                Light();
                Build();

                // Regions are removed only when no load or save is pending. A region still being
                // rendered goes to sunburn removal instead of being dropped from the map.
                if (!IsThereSavingOrLoading())
                {
                    Region r;
                    while ((r = GetRegionToWorldRemove()) != null)
                    {
                        if (r.BufferGroup.GetIsRendering)
                        {
                            r.ShouldRemoveOrAddWorldOnSunburnRemove = true;
                            AddRegionToSunburnRemove(r);
                        }
                        else
                        {
                            lock(RegionsInMemory)
                                RegionsInMemory.Remove(r.RegionPosition);
                        }
                    }

                    // Resetting here makes the next pass wait, unless StreamRegions below sets the
                    // signal again because it queued new regions.
                    LoadSaveThreadSignaler.Reset();
                }

                StreamRegions();
            }
        }

        /// <summary>
        /// Builds vertex buffers and bounds for every queued region, marks it ready and queues it
        /// for sunburn addition, which ProcessRegions handles on the main thread.
        /// </summary>
        private void Build()
        {
            if (BuildQueue.Count > 0)
            {
                Region r;
                while ((r = GetRegionToBuild()) != null)
                {
                    MicroTimer M = new MicroTimer("Vert Build Timer: ", true);
                    r.BuildGraphicsVertexBuffers(true);
                    r.RecalculateBounds();
                    r.BufferGroup.History.Add(r.RegionPosition + " - Region, has just left BuildRegionFromData");
                    r.AsyncProcessStage = ProcessStage.Ready;
                    AddRegionToSunburnAdd(ref r);
                    r.BufferGroup.History.Add(r.RegionPosition + " - Region, built");
                    M.Stop(true);
                    VertBuildTimers.Add(M.ElapsedMilliseconds());
                }
            }
        }

        /// <summary>
        /// Gathers light sources for every region in the light queue and moves each one to the
        /// build queue. A region already in the build queue makes AddRegionToBuild throw.
        /// </summary>
        private void Light()
        {
            if (LightQueue.Count > 0)
            {
                MicroTimer M = new MicroTimer("LightTimer Timer: ", true);
                Region[] ToLight = LightQueue.ToArray();
                while (LightQueue.Count > 0)
                {
                    Region r = LightQueue.Dequeue();
                    LM_PipeLine.GatherRegionLightSources(r);
                    AddRegionToBuild(ref r);
                }
                M.Stop(true);
                LightingTimers.Add(M.ElapsedMilliseconds());
            }
        }

        private void PreLight()
        {
            Queue<Region> ShouldRequeue = new Queue<Region>();

            // The count is captured first, so each region is looked at once per pass. Regions
            // whose neighbours are not all generated are put back at the end, in the same order.
            for (int i = PreLightList.Count, ItemNumber = 0; ItemNumber < i; ItemNumber++)
            {
                if (PreLightList[0].HasAllNeighboursGenerated())
                {
                    Region Next = PreLightList[0];
                    PreLightList.RemoveAt(0);
                    // A region may enter the light queue only once; a second entry throws.
                    if (LightQueue.Contains(Next))
                        throw new Exception("Region added to light que twice");
                    Next.BufferGroup.History.Add(Next.RegionPosition + " - Region, proceeded to lighting from prelight");
                    LightQueue.Enqueue(Next);
                }
                else
                {
                    Region Next = PreLightList[0];
                    PreLightList.RemoveAt(0);
                    ShouldRequeue.Enqueue(Next);
                    Next.BufferGroup.History.Add(Next.RegionPosition + " - Region, back in prelight list");
                }
            }

            while (ShouldRequeue.Count > 0)
            {
                PreLightList.Add(ShouldRequeue.Dequeue());
            }
        }

        private void LoadGenerateSave()
        {
            // Moves the front batch of preloaded regions, those sharing the first one's
            // RegionBatchID, into LoadQueue. It then loads or generates them and writes any queued
            // saves.
            if (IsThereSavingOrLoading())
            {
                int StartID = -1;
                bool MakeRegionCount81 = false;

                lock (PreLoadQueue)
                {
                    if (PreLoadQueue.Count > 0)
                        StartID = PreLoadQueue[0].RegionBatchID;

                    while (StartID != -1 && PreLoadQueue.Count > 0 && PreLoadQueue[0].RegionBatchID == StartID)
                    {
                        if (WorldSelectScreen.RegionsLoadedThisGame >= 81)
                            TimeTillNextSaveSaveCache++;

                        MakeRegionCount81 = true;

                        LoadQueue.Enqueue(PreLoadQueue[0]);
                        PreLoadQueue.RemoveAt(0);
                    }
                }

                if (StuffToLoad || MakeRegionCount81)
                {
                    LoadOrGenerateStrip();
                }

                if (StuffToSave)
                {
                    SaveAllEditedRegions();
                }
            }
        }

        private bool IsThereSavingOrLoading()
        {
            return (StuffToLoad || StuffToSave);
        }

        public int GetCurrentSaveQueueCount
        {
            get
            {
                lock (SaveQueue)
                {
                    return SaveQueue.Count;
                }
            }
        }

        public int GetCurrentLoadQueueCount
        {
            get
            {
                lock (PreLoadQueue)
                {
                    return PreLoadQueue.Count;
                }
            }
        }

        private bool StuffToSave
        {
            get
            {
                lock (SaveQueue)
                {
                    if (SaveQueue.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool StuffToLoad
        {
            get
            {
                lock (PreLoadQueue)
                {
                    if (PreLoadQueue.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Loop of the placement thread. Each wake-up handles at most one edited region. The
        /// region's lighting is recomputed and its buffers are rebuilt, then it is queued both for
        /// a buffer swap and for sunburn addition.
        /// </summary>
        private void ProcessPlacementRegionsAsync()
        {
            Region RegionToProcess;

            while (LanraVan.States.GameplayScreen.ISGAMEON)
            {
                PlacementSignaler.WaitOne(Timeout.Infinite);

                // get
                RegionToProcess = null;
                lock (PlaceRegionQueue)
                {
                    if (PlaceRegionQueue.Count > 0)
                    {
                        RegionToProcess = PlaceRegionQueue.Dequeue();
                    }
                }

                // if ready, gen lighting, put in queue, add to sunburn add que
                if (RegionToProcess != null)
                {
                    // Generate downlighting
                    LM_PipeLine.GenerateBaseDownlighting(RegionToProcess);
                    LM_BlockPlace.GatherRegionLightSources(RegionToProcess);

                    RegionToProcess.BuildGraphicsVertexBuffers(false);
                    RegionToProcess.RecalculateBounds();
                    RegionToProcess.AsyncProcessStage = ProcessStage.Ready;
                    // SHOULDJUSTBUFFERFLIP is set before the region is queued, so it is already
                    // set when the main thread dequeues it and swaps the buffers.
                    RegionToProcess.SHOULDJUSTBUFFERFLIP = true;
                    lock (RegionBufferSwapQueue)
                    {
                        RegionBufferSwapQueue.Enqueue(RegionToProcess);
                    }
                    AddRegionToSunburnAdd(ref RegionToProcess);
                }

                // put out of placing mode
                lock (PlaceRegionQueue)
                {
                    // Once the queue is empty, the thread reports itself asleep and resets the
                    // signal, so the next pass blocks until something sets it again.
                    if (PlaceRegionQueue.Count == 0)
                    {
                        IsMicroPipeAsleep = true;
                        PlacementSignaler.Reset();
                    }
                }
            }
        }

        public void AddRegionToPlaceQueue(ref Region in_Region)
        {
            lock (PlaceRegionQueue)
            {
                PlaceRegionQueue.Enqueue(in_Region);
            }
        }

        #endregion

        /// <summary>
        /// Read by ProcessRegions before it swaps buffers; the placement thread sets it to true
        /// when its queue empties.
        /// </summary>
        public bool IsMicroPipeAsleep = true;

		#region Mem Bank Houskeeping
		// tuck away this ugly stuff

	
		/// <summary>
		///  Calculates new regions to be loaded. 
		/// </summary>
		private void StreamRegions()
		{
			// CurrentID counts the regions this pass added; a non-zero count wakes the processing
			// thread at the end.
			int CurrentID = 0;
			Vector3 PlayerPos = LanraVan.Player.GET.Position;
            
		    // Truncates the player position to a region index and scales it back to the region
		    // origin. For example, with a RegionSizeXZ of 16, X 40.7 gives index 2 and origin 32.
		    int	x = (int) (PlayerPos.X / Settings.RegionSizeXZ);
		    int	z = (int)(PlayerPos.Z / Settings.RegionSizeXZ);

            RegionPoint PlayerArrayPosition = new RegionPoint(x,z);

		    PlayerArrayPosition.X = PlayerArrayPosition.X*Settings.RegionSizeXZ;
		    PlayerArrayPosition.Z = PlayerArrayPosition.Z*Settings.RegionSizeXZ;

			// Remove Old Regions
            RemoveOutOfBoundsRegions(PlayerArrayPosition);

            RegionPoint SecondPlayerRegion = PlayerArrayPosition/Settings.RegionSizeXZ;

			// The player's own region gets batch 0, so it is queued ahead of the rings.
			LoadNewRegion(0, SecondPlayerRegion, PlayerArrayPosition / Settings.RegionSizeXZ, ref CurrentID);

			// Walks square rings outward, each ring loaded with batch ID i: top row, bottom row,
			// right column, left column, with the corners taken by the rows. Ring i holds 8i
			// regions, so a view distance of 2 covers 1 + 8 + 16 = 25 regions.
			for (int i = 1; i <= Settings.GameSettings.RegionViewDistance; i++)
			{
				for (int j = -i; j <= i; j++)
					LoadNewRegion(i, SecondPlayerRegion, new RegionPoint(j, i) + SecondPlayerRegion, ref CurrentID);

				for (int j = i; j >= -i; j--)
					LoadNewRegion(i, SecondPlayerRegion, new RegionPoint(j, -i) + SecondPlayerRegion, ref CurrentID);

				for (int j = -i + 1; j <= i - 1; j++)
					LoadNewRegion(i, SecondPlayerRegion, new RegionPoint(i, j) + SecondPlayerRegion, ref CurrentID);

				for (int j = i - 1; j >= -i + 1; j--)
					LoadNewRegion(i, SecondPlayerRegion, new RegionPoint(-i, j) + SecondPlayerRegion, ref CurrentID);
			}

			if (CurrentID > 0)
            {
               LoadSaveThreadSignaler.Set();
            }
          
		}

        /// <summary>
        /// Calculates what regions should be loaded by the managed resource
        /// </summary>
        private void SortRegionsToLoad()
        {
            // Orders the preload list with Region's default comparison before LoadGenerateSave
            // takes batches from its front.
            PreLoadQueue.Sort();
        }

		private void LoadNewRegion(
            int in_BuildPriority,
            RegionPoint CenterPoint,
            RegionPoint Pos,
            ref int in_RegionsAddedThisIteration)
		{
            float Dist;

            // Pos is in region index units when checked and is then scaled to a world origin for
            // the map. Regions already present are left alone.
            if (IsRegionWithinViewRadius(Pos, CenterPoint, out Dist))
            {
                Pos = Pos* Settings.RegionSizeXZ;

                if (RegionsInMemory.ContainsKey(Pos))
                {
                    return;
                }

                // A pooled region is detached from its old neighbours and reset to the new
                // position before it joins the map. If TryAdd fails, it is not queued for loading.
                Region NewRegion = RegionsInMemory.DequeRegionFromInternalPool();

                NewRegion.DetachFromNeighbours();
                NewRegion.ResetAndReadyForPipeline(Pos);
                NewRegion.ResetNeighbours();
                                
                if(!RegionsInMemory.TryAdd(Pos, NewRegion))
                {
                    return;
                }

                GET.AddRegionToLoad(ref NewRegion, in_BuildPriority);
                in_RegionsAddedThisIteration++;
            }
		}

        #region Create Remove Regions

        /// <summary>
        /// Removes any regions that are out of the defined own thrust view distance
        /// </summary>
        /// <param name="PlayerRegion"></param>
        private void RemoveOutOfBoundsRegions(RegionPoint PlayerRegion)
        {
            // The map stays locked for the scan. Out-of-range regions are only queued for removal
            // here; the processing thread removes them later.
            lock (RegionsInMemory)
            {
                foreach (var v in RegionsInMemory)
                {
                    Region V = v.Value;

                    float Dist;
                    if (!IsRegionWithinViewRadius(V.RegionPosition/Settings.RegionSizeXZ, PlayerRegion/Settings.RegionSizeXZ, out Dist))
                    {
                        AddRegionToWorldRemove(ref V);
                    }
                }
            }
        }

        /// <summary>
        /// Tests if a region should be in memory
        /// </summary>
        /// <param name="in_RegionArrayPosition"></param>
        /// <param name="in_PlayerArrayPosition"></param>
        /// <returns></returns>
        bool IsRegionWithinViewRadius(RegionPoint in_RegionArrayPosition, RegionPoint in_PlayerArrayPosition, out float Distance)
        {
            // A square test rather than a circular one: the region is in view when both its X and
            // Z index differences are within RegionViewDistance. Distance is always 0. For
            // example, with a view distance of 2, a difference of (2, -2) is in view and (3, 0) is
            // not.
            float Diff_X = in_RegionArrayPosition.X - in_PlayerArrayPosition.X;
            float Diff_Z = in_RegionArrayPosition.Z - in_PlayerArrayPosition.Z;

            bool Is_X = true;
            bool Is_Z = true;

            Distance = 0;

            if (Diff_X > 0)
            {
                Is_X = (Settings.GameSettings.RegionViewDistance >= Diff_X);
            }
            else if (Diff_X < 0)
            {
                Is_X = (Settings.GameSettings.RegionViewDistance >= -Diff_X);
            }

            // only check if it is... No need to waste checks
            if (Diff_Z > 0)
            {
                Is_Z = (Settings.GameSettings.RegionViewDistance >= Diff_Z);
            }
            else if (Diff_Z < 0)
            {
                Is_Z = (Settings.GameSettings.RegionViewDistance >= -Diff_Z);
            }

            return ((Is_X) && Is_Z);
        }

        #endregion


		// Expensive Stuff
		#endregion

    }
}
