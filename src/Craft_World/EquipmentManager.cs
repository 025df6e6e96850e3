/*
 * Tracks damaged blocks and draws a translucent crack overlay on their exposed faces, and manages
 * the item the player holds and turns mouse, pad and touch input into primary and secondary
 * actions. Damage entries live in BlockDamages. Each Draw regrows their health, drops finished and
 * oldest entries, lets ConstructCubes write six vertices per visible face into BreakCubeVerts,
 * then uploads and draws them. Initialize (crack UVs) and LoadContent (buffer and effect) must
 * both run before Draw. The held object is swapped through SetStackAsHeldObject, whose setter
 * raises IfHasLostHeldItem; that flag blocks DoPrimaryAction until Update sees the left mouse
 * button no longer held.
 */
using System;
using System.Collections.Generic;
using LanraVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Craft_World.Source.Gameplay;
using NortaLor.Source;
using NORTALOR.CONTROLLERS;
using Craft_World.Cameras;
using Craft_World.WorldEngine;
using DorteRen;
using NORTALOR.GENERAL;
using static Craft_World.WorldEngine.Settings;
using NORTALOR.MATH;
using Craft_World.BookSystem;
using NORTALOR.RENDERING_2D;
using Craft_World.Inventory;
using LanraVan.States;

namespace Craft_World
{
    public class EquipmentManager
    {
        /// <summary>
        /// Single shared instance, built when the type is first used; the rest of the game reaches
        /// the manager through it.
        /// </summary>
        public static EquipmentManager GET = new EquipmentManager();
        /// <summary>
        /// With BreakCubeSizeMin, gives overlay corners slightly outside the block's 0..1 range
        /// (1.03 * 1.03 = 1.0609 on the far side), so the overlay sits just outside the block's
        /// surfaces.
        /// </summary>
        float BreakCubeSize = 1.03f;
        float BreakCubeSizeMin = -0.03f;
        /// <summary>
        /// Number of crack stages, one per column of an 8-wide tile row in the block texture.
        /// </summary>
        const int BreakCubeTexCount = 8;
        /// <summary>
        /// Sizes the first vertex buffer (32 blocks * 6 faces * 6 vertices = 1152); Draw also
        /// starts evicting the oldest entry once the count reaches 31.
        /// </summary>
        const int MaxBreakBlocks = 32;
        bool HaveUVsBeenSet=false;
        /// <summary>
        /// Keyed by block position; removals in Draw use DamageBlock.Pos as the key, so each key
        /// must equal its value's Pos or the entry is never removed.
        /// </summary>
        public Dictionary<Vector3, DamageBlock> BlockDamages = new Dictionary<Vector3, DamageBlock>();
        /// <summary>
        /// Stage index (0..7) to 36 texture coordinates, one per vertex, in the same face order
        /// ConstructCubes writes.
        /// </summary>
        private Dictionary<int, Vector2[]> BreakCubeUVs = new Dictionary<int, Vector2[]>();

        /// <summary>
        /// Faces written by the latest ConstructCubes; Draw uploads Faces * 6 vertices and draws
        /// Faces * 2 triangles.
        /// </summary>
        private int Faces;
        private VertexPositionTexture[] BreakCubeVerts;
        VertexBuffer BreakCubeBuffer;
        BasicEffect BreakCubeEffect;

        /// <summary>
        /// Scratch list reused each frame, because entries can't be removed from the dictionary
        /// while it is being enumerated.
        /// </summary>
        List<Vector3> BlockDamagesToDestroy = new List<Vector3>();

        /// <summary>
        /// Creates a write-only dynamic buffer and a textured BasicEffect. With lighting off,
        /// BasicEffect multiplies each texel by the black diffuse color, so the overlay draws dark,
        /// shaped by the texture's alpha times 0.8.
        /// </summary>
        void LoadGraphicsBuffersForDamageBlocks()
        {
            // 32 blocks * 6 sides = 192 faces, each needing 6 vertices (two triangles without an
            // index buffer).
            int SideCount = EquipmentManager.MaxBreakBlocks * 6;
            BreakCubeBuffer = new DynamicVertexBuffer(g_Camera2D.Device, VertexPositionTexture.VertexDeclaration, SideCount * 6, BufferUsage.WriteOnly);
            BreakCubeVerts = new VertexPositionTexture[SideCount * 6];
            BreakCubeEffect = new BasicEffect(g_Camera2D.Graphics.GraphicsDevice);
            BreakCubeEffect.World = Matrix.Identity;
            BreakCubeEffect.TextureEnabled = true;
            BreakCubeEffect.DiffuseColor = new Vector3(0, 0, 0);
            BreakCubeEffect.Alpha = 0.8f;
            BreakCubeEffect.Texture = World.GET.BlockTexture;
        }

        /// <summary>
        /// Builds one UV set per crack stage. Example for i = 3: BXMin = 3/8 + 0.004 = 0.379, BXMax
        /// = 0.5 - 0.004 = 0.496, and v runs from 0.879 to 0.996. The 0.004 inset keeps sampling
        /// from bleeding into neighbouring tiles.
        /// </summary>
        void SetupBreakCubeUVs()
        {
            HaveUVsBeenSet = true;
            // Clearing first lets this run more than once without Add throwing on a duplicate key.
            BreakCubeUVs.Clear();
            for (int i = 0; i < BreakCubeTexCount; i++)
            {
                Vector2[] u = new Vector2[36];
                float TexWidth = 8;
                float TexHeight = 8;

                float BXMin = (((i) / TexWidth));
                float BXMax = ((((i) / TexWidth) + (1f / TexWidth)));
                float BXTwoPixels = 0.004f;
                BXMin += BXTwoPixels;
                BXMax -= BXTwoPixels;

                // The four tile corners: BXMax and BXMin paired with the top (.875) and bottom
                // (1.0) v edges, each inset like the u edges.
                Vector2 Face1Union = new Vector2(BXMax, .875f + (BXTwoPixels));
                Vector2 Face1Utotal = new Vector2(BXMin, .875f + (BXTwoPixels));
                Vector2 Face1Vunion = new Vector2(BXMax, 1f - (BXTwoPixels));
                Vector2 Face1Vtotal = new Vector2(BXMin, 1f - (BXTwoPixels));

                // Six groups of six follow, matching ConstructCubes' face order: forward, back,
                // up, down, minus Right, plus Right. Each group maps the tile across that face's
                // two triangles.
                u[0] = Face1Union;
                u[1] = Face1Vunion;
                u[2] = Face1Utotal;
                u[3] = Face1Vunion;
                u[4] = Face1Vtotal;
                u[5] = Face1Utotal;


                u[6] = Face1Utotal;
                u[7] = Face1Union;
                u[8] = Face1Vtotal;
                u[9] = Face1Vtotal;
                u[10] = Face1Union;
                u[11] = Face1Vunion;

                u[12] = Face1Vunion;
                u[13] = Face1Utotal;
                u[14] = Face1Union;
                u[15] = Face1Vunion;
                u[16] = Face1Vtotal;
                u[17] = Face1Utotal;


                u[18] = Face1Union;
                u[19] = Face1Vunion;
                u[20] = Face1Vtotal;
                u[21] = Face1Union;
                u[22] = Face1Vtotal;
                u[23] = Face1Utotal;


                u[24] = Face1Utotal;
                u[25] = Face1Vunion;
                u[26] = Face1Vtotal;
                u[27] = Face1Union;
                u[28] = Face1Vunion;
                u[29] = Face1Utotal;


                u[30] = Face1Union;
                u[31] = Face1Vunion;
                u[32] = Face1Vtotal;
                u[33] = Face1Utotal;
                u[34] = Face1Union;
                u[35] = Face1Vtotal;

                BreakCubeUVs.Add(i, u);

                
            }
        }

        /// <summary>
        /// Rebuilds the overlay mesh from scratch each frame. For each damaged block it picks a UV
        /// stage from Damage, then checks the six neighbours and writes a face only where the
        /// neighbour lacks the SolidPhysical flag. Vertices are packed with no gaps, starting from
        /// index 0.
        /// </summary>
        void ConstructCubes()
        {
            // Corner offsets relative to the block's minimum corner; adding BD.Pos below turns
            // them into world positions.
            Vector3 VXYZ = new Vector3(BreakCubeSizeMin, BreakCubeSize, BreakCubeSizeMin) * BreakCubeSize;
            Vector3 VXZ = new Vector3(BreakCubeSizeMin, BreakCubeSize, BreakCubeSize) * BreakCubeSize;
            Vector3 VXY = new Vector3(BreakCubeSize, BreakCubeSize, BreakCubeSizeMin) * BreakCubeSize;
            Vector3 VZ = new Vector3(BreakCubeSize, BreakCubeSize, BreakCubeSize) * BreakCubeSize;
            Vector3 VS = new Vector3(BreakCubeSizeMin, BreakCubeSizeMin, BreakCubeSizeMin);
            Vector3 VS_Z = new Vector3(BreakCubeSizeMin, BreakCubeSizeMin, BreakCubeSize) * BreakCubeSize;
            Vector3 VS_Y = new Vector3(BreakCubeSize, BreakCubeSizeMin, BreakCubeSizeMin) * BreakCubeSize;
            Vector3 VY_Z = new Vector3(BreakCubeSize, BreakCubeSizeMin, BreakCubeSize) * BreakCubeSize;

            

            // Reset so the packed vertex count starts over; vertices left from a previous frame
            // beyond Faces * 6 are ignored by Draw.
            Faces = 0;
            int Count = 0;
            foreach (KeyValuePair<Vector3, DamageBlock> d in BlockDamages)
            {
                int BlockFaces = 0;
                DamageBlock BD = d.Value;
                // Higher damage selects a lower stage. Damage 0 gives 8 - 0 - 1 = 7, 0.5 gives 8 -
                // 4 - 1 = 3, and 0.99 gives 8 - 7 - 1 = 0. Damage must be in [0, 1): 1.0 gives -1,
                // a key that doesn't exist, so the lookup throws and Draw's catch ends that
                // frame's overlay.
                int UVMod = (BreakCubeTexCount) - ((int)(BD.Damage * BreakCubeTexCount))-1;
                Vector2[] u = BreakCubeUVs[UVMod];
                // First free vertex slot for this block; BlockFaces then counts vertices written
                // for this block, not faces, so each face lands right after the last.
                int CurrentIndex = (Faces * 6);
                Vector3 fxyz = VXYZ + BD.Pos; Vector3 fxZ = VXZ + BD.Pos; Vector3 fXY = VXY + BD.Pos; Vector3 fXZ = VZ + BD.Pos;
                Vector3 fS = VS + BD.Pos; Vector3 fSZ = VS_Z + BD.Pos; Vector3 fSY = VS_Y + BD.Pos; Vector3 fYZ = VY_Z + BD.Pos;
                

                // In XNA Vector3.Forward is (0, 0, -1), so this tests the neighbour at lower Z; an
                // open neighbour means this face is visible.
                Point3D FF = new Point3D(BD.Pos) + Vector3.Forward;
                if ((World.GET.BlockAtSafe(FF.X, FF.Y, FF.Z) & BlockType.SolidPhysical) == 0)
                {
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxyz, u[0]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fS, u[1]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXY, u[2]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fS, u[3]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSY, u[4]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXY, u[5]);
                    Faces++;
                }


                // Back face: neighbour at +Z.
                FF = new Point3D(BD.Pos) - Vector3.Forward;
                if ((World.GET.BlockAtSafe(FF.X, FF.Y, FF.Z) & BlockType.SolidPhysical) == 0)
                {
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxZ, u[6]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXZ, u[7]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSZ, u[8]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSZ, u[9]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXZ, u[10]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fYZ, u[11]);
                    Faces++;
                }
                

                // Top face: neighbour at +Y.
                FF = new Point3D(BD.Pos) + Vector3.Up;
                if ((World.GET.BlockAtSafe(FF.X, FF.Y, FF.Z) & BlockType.SolidPhysical) == 0)
                {
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxyz, u[12]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXZ, u[13]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxZ, u[14]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxyz, u[15]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXY, u[16]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXZ, u[17]);
                    Faces++;
                }


                // Bottom face: neighbour at -Y.
                FF = new Point3D(BD.Pos) - Vector3.Up;
                if ((World.GET.BlockAtSafe(FF.X, FF.Y, FF.Z) & BlockType.SolidPhysical) == 0)
                {
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fS, u[18]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSZ, u[19]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fYZ, u[20]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fS, u[21]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fYZ, u[22]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSY, u[23]);
                    Faces++;
                }


                // Side at -X.
                FF = new Point3D(BD.Pos) - Vector3.Right;
                if ((World.GET.BlockAtSafe(FF.X, FF.Y, FF.Z) & BlockType.SolidPhysical) == 0)
                {
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxyz, u[24]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSZ, u[25]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fS, u[26]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxZ, u[27]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSZ, u[28]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fxyz, u[29]);
                    Faces++;
                }


                // Side at +X.
                FF = new Point3D(BD.Pos) + Vector3.Right;
                if ((World.GET.BlockAtSafe(FF.X, FF.Y, FF.Z) & BlockType.SolidPhysical) == 0)
                {
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXY, u[30]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fSY, u[31]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fYZ, u[32]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXZ, u[33]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fXY, u[34]);
                    BreakCubeVerts[CurrentIndex + BlockFaces++] = new VertexPositionTexture(fYZ, u[35]);
                    Faces++;
                }

                Count++;
            }
        }
        
        /// <summary>
        /// Runs every frame: ages damage entries, evicts the oldest when near capacity, rebuilds
        /// the mesh, grows the buffer if needed, then draws. Any exception is swallowed, so a
        /// failure only skips that frame's overlay.
        /// </summary>
        public void Draw(GameTime in_GameTime)
        {
            try
            {
                DamageBlock D = null;
                BlockDamagesToDestroy.Clear();
                foreach (KeyValuePair<Vector3, DamageBlock> d in BlockDamages)
                {
                    // Only when the count reaches MaxBreakBlocks - 1 (31) is the entry with the
                    // smallest Created tracked; it is removed after the loop. For example, 31
                    // entries with none finished leaves 30.
                    if (BlockDamages.Count >= EquipmentManager.MaxBreakBlocks - 1)
                    {
                        if (D == null)
                            D = d.Value;
                        else if (D.Created > d.Value.Created)
                            D = d.Value;
                    }

                    // Only pokeable block types are aged; entries of other types stay at their
                    // current Damage until removed elsewhere or evicted.
                    if (BlockHelper.IsPokeable(d.Value.BlockType))
                    {
                        // Health rises 0.3 per second of game time. With MaxHealth 1 and Health
                        // 0.4, it reaches 1 after 2 seconds and the entry is queued for removal.
                        d.Value.Health += 0.3f * (float)in_GameTime.ElapsedGameTime.TotalSeconds;
                        d.Value.Damage = d.Value.Health / d.Value.MaxHealth;

                        if (d.Value.Health >= d.Value.MaxHealth)
                            BlockDamagesToDestroy.Add(d.Value.Pos);
                    }
                }

                // Done after the foreach, because removing from a Dictionary while enumerating it
                // throws InvalidOperationException.
                while (BlockDamagesToDestroy.Count > 0)
                {
                    BlockDamages.Remove(BlockDamagesToDestroy[0]);
                    BlockDamagesToDestroy.RemoveAt(0);
                }

                // The oldest entry may already have been removed as finished above, hence the
                // ContainsKey check.
                if (D != null && BlockDamages.ContainsKey(D.Pos))
                    BlockDamages.Remove(D.Pos);


                ConstructCubes();

                // Skips all GPU state changes when no face is visible.
                if (BlockDamages.Count == 0 || Faces == 0)
                    return;

                // Grows once the used vertices come within 36 of capacity. Example: Faces = 187
                // gives 1122 >= 1152 - 36 = 1116, so Amount = (int)(193 * 1.25) = 241 and the
                // buffer becomes 1446 vertices. Array.Resize keeps the vertices already written.
                if (Faces * 6 >= BreakCubeVerts.Length - 36)
                {
                    BreakCubeBuffer.Dispose();
                    int Amount = (int)((Faces + 6) * 1.25f);
                    BreakCubeBuffer = new DynamicVertexBuffer(g_Camera2D.Device, VertexPositionTexture.VertexDeclaration, Amount * 6, BufferUsage.WriteOnly);
                    Array.Resize(ref BreakCubeVerts, Amount * 6);
                }

                // Negative depth bias draws the overlay just in front of the block surface.
                // Culling is off so the winding of the hand-written triangles doesn't matter.
                RasterizerState rasterState = new RasterizerState();
                rasterState.DepthBias = -0.00008f;
                rasterState.CullMode = CullMode.None;
                rasterState.FillMode = FillMode.Solid;
                g_Camera2D.Device.RasterizerState = rasterState;

                g_Camera2D.Device.BlendState = BlendState.AlphaBlend;
                g_Camera2D.Device.SamplerStates[0] = SamplerState.PointClamp;
                // View and projection come from the game camera each frame, so the overlay follows
                // it.
                BreakCubeEffect.View = NortaLor.Source.HazzahGame.GameCamera.View;
                BreakCubeEffect.Projection = NortaLor.Source.HazzahGame.GameCamera.Projection;
                
                BreakCubeEffect.CurrentTechnique.Passes[0].Apply();
                // Only the Faces * 6 vertices written this frame are uploaded. DrawPrimitives
                // takes a triangle count, two per face.
                BreakCubeBuffer.SetData(BreakCubeVerts, 0, (Faces * 6));
                g_Camera2D.Device.SetVertexBuffer(BreakCubeBuffer);
                g_Camera2D.Device.DrawPrimitives(PrimitiveType.TriangleList, 0, Faces + Faces);
            }
            catch (Exception E)
            {
            }
        }

        /// <summary>
        /// Drops all damage entries and the held item. Clearing through the setter also raises
        /// IfHasLostHeldItem. Unlike SetStackAsHeldObject, the held object is not saved first.
        /// </summary>
        public void UnloadContent()
        {
            BlockDamagesToDestroy.Clear();
            Faces = 0;
            BlockDamages.Clear();

            HeldItemStack = null;
            SetHeldObjectInstance = null;
            System.GC.Collect();
        }

        /// <summary>
        /// Public, so code elsewhere can assign it without going through SetStackAsHeldObject,
        /// leaving HeldObjectInstance unchanged.
        /// </summary>
        public InventoryStack HeldItemStack;
        WorldObjectBase HeldObjectInstance;

        public WorldObjectBase GetHeldObjectInstance
        {
            get { return HeldObjectInstance; }
        }
        /// <summary>
        /// Write-only. Every assignment, null included, sets IfHasLostHeldItem, so DoPrimaryAction
        /// ignores input until Update sees the left button released.
        /// </summary>
        public WorldObjectBase SetHeldObjectInstance
        {
            set
            {
                HeldObjectInstance = value;
                IfHasLostHeldItem = true;
            }
        }

        /// <summary>
        /// Empty hand reads as ItemType.Empty; HeldBlockType below does the same with
        /// BlockType.None.
        /// </summary>
        public ItemType HeldItemType
        {
            get
            {
                if (HeldItemStack == null)
                    return ItemType.Empty;
                else
                    return HeldItemStack.MyItemType;
            }
        }
        public BlockType HeldBlockType
        {
            get
            {
                if (HeldItemStack == null)
                    return BlockType.None;
                else
                    return HeldItemStack.MyBlockType;
            }
        }

        /// <summary>
        /// Must run before the first Draw with damage entries, because ConstructCubes looks up the
        /// UV sets built here.
        /// </summary>
        public void Initialize()
        {
            SetupBreakCubeUVs();
        }

        /// <summary>
        /// Creates the overlay buffer and effect Draw needs; the effect takes
        /// World.GET.BlockTexture as it stands at this call.
        /// </summary>
        public void LoadContent()
        {
            EnumHelper.GetValuesXbox360<ItemType>();
            EnumHelper.GetValuesXbox360<BlockType>();
            LoadGraphicsBuffersForDamageBlocks();
        }

        /// <summary>
        /// Returns whether an object was held. Only the object is cleared; HeldItemStack stays set,
        /// so HeldItemType still reports the stack.
        /// </summary>
        public bool KillHeldObject()
        {
            if (GetHeldObjectInstance == null)
                return false;

            SetHeldObjectInstance = null;
            
            return true;
        }

        /// <summary>
        /// Selecting the stack already held does nothing, compared by reference. Otherwise the new
        /// object is built and loaded, the outgoing complex object is saved, and the new one
        /// replaces it. Passing null clears both the stack and the object.
        /// </summary>
        public void SetStackAsHeldObject(InventoryStack in_InventoryStack)
        {
            if (HeldItemStack != null)
            {
                ItemType CurrentItem = HeldItemStack.MyItemType;
            } 
            if (in_InventoryStack == HeldItemStack)
                return;

            HeldItemStack = in_InventoryStack;

            WorldObjectBase NewStack = ConvertStackToObject(in_InventoryStack);
            if (NewStack != null)
            {
                NewStack.LoadFromFile();
                NewStack.LoadContent();
            }

            // Only complex objects persist their state; simple ones are dropped without saving.
            if (HeldObjectInstance != null && HeldObjectInstance.GetIsComplex)
                HeldObjectInstance.SaveToFile();

            
            SetHeldObjectInstance = NewStack;

        }

        /// <summary>
        /// Maps an item type to its world-object class, passing the stack's ID. A null stack or an
        /// unlisted type returns null, and DoPrimaryAction and DoSecondaryAction treat null as an
        /// empty hand and dig directly.
        /// </summary>
        public static WorldObjectBase ConvertStackToObject(InventoryStack in_InventoryStack)
        {
            WorldObjectBase NewStack = null;
            if (in_InventoryStack != null)
            {
                switch (in_InventoryStack.MyItemType)
                {
                    case ItemType.Torch:
                        NewStack = new WO_Torch(in_InventoryStack.GetID);
                        break;
                    case ItemType.WoodPick:
                        NewStack = new WO_WoodPick(in_InventoryStack.GetID);
                        break;
                    case ItemType.StonePick:
                        NewStack = new WO_StonePick(in_InventoryStack.GetID);
                        break;
                    case ItemType.WoodRake:
                        NewStack = new WO_WoodRake(in_InventoryStack.GetID);
                        break;
                    case ItemType.WoodShovel:
                        NewStack = new WO_WoodShovel(in_InventoryStack.GetID);
                        break;
                    case ItemType.StoneShovel:
                        NewStack = new WO_StoneShovel(in_InventoryStack.GetID);
                        break;
                    case ItemType.WoodAxe:
                        NewStack = new WO_WoodAxe(in_InventoryStack.GetID);
                        break;
                    case ItemType.StoneAxe:
                        NewStack = new WO_StoneAxe(in_InventoryStack.GetID);
                        break;
                    case ItemType.DebugCamera:
                        NewStack = new WO_DebugCamera(in_InventoryStack.GetID);
                        break;
                    case ItemType.ResurrectionStone:
                        NewStack = new WO_ResurrectionStone(in_InventoryStack.GetID);
                        break;
                    case ItemType.TutorialBook:
                        NewStack = new Craft_World.Source.Gameplay.WO_TutorialBook(in_InventoryStack.GetID);
                        break;
                    case ItemType.UpdateBook:
                        NewStack = new Craft_World.Source.Gameplay.WO_UpdateBook(in_InventoryStack.GetID);
                        break;
                    case ItemType.Block:
                        NewStack = new Craft_World.Source.Gameplay.WO_Block(in_InventoryStack.GetID);
                        break;
                    default:
                        NewStack = null;
                        break;
                }
            }
            return NewStack;
        }

        /// <summary>
        /// Per-frame input handling: a short click pokes a block, and held buttons or touch fire
        /// primary and secondary actions at most every 0.25 seconds. Digging is cancelled on
        /// release, when a menu has focus, or when the player is too far away.
        /// </summary>
        public void Update(GameTime in_GameTime)
        {
            // This is the only place the lost-item flag is cleared, and it happens before the
            // early return below.
            if (!g_Controller.GET.IsButtonHeldOrDown(MouseButton.Left))
                IfHasLostHeldItem = false;

            // During the new-game intro it returns early, skipping the timers, release handling
            // and degradation sync below.
            if (GameplayScreen.GET.IsNewGame && GameplayScreen.GET.TimeInSecondsSinceStart < GameplayScreen.GET.StartGameText4)
                return;

            // Reset each frame; DoPrimaryAction and DoSecondaryAction set it back to true when
            // they run.
            LanraVan.Player.GET.IsUsingItem = false;
            if (!MenuManager.GET.GetWindowGameFocus && !MenuManager.GET.GetWindowMouseFocus)
            {
#region Sledge and Rake
                // Index 0 of MouseStates is read as the current state.
                MouseState CurrentState = g_Controller.GET.MouseStates[0];

                if (CurrentState.LeftButton == ButtonState.Released)
                {
                    // Scales the click window with frame rate. At 60 FPS: Frac = 2, DesiredClicks
                    // = 7, within the 4..27 cap. That needs more than 9 stored states.
                    float FPS = (1f / in_GameTime.GetElapsedSeconds());

                    int Frac = (int)FPS / 24;
                    int DesiredClicks = 5 + Frac;
                    NORTALOR.MATH.HazzahMath.CapValue(ref DesiredClicks, 4, 27);
                    if (g_Controller.GET.MouseStates.Count > DesiredClicks + 2)
                    {
                        // Walks entries 1 onward and stops at the first one not pressed. If
                        // entries 1..i are pressed and entry i + 1 is released, the press lasted i
                        // samples, no more than DesiredClicks. That counts as a poke on the
                        // targeted block, and the rest of this frame's input is skipped.
                        for (int i = 1; i < DesiredClicks + 1; i++)
                        {
                            MouseState MS = g_Controller.GET.MouseStates[i];
                            if (MS.LeftButton != ButtonState.Pressed)
                                break;
                            //else check next (thin it out)
                            
                            if (g_Controller.GET.MouseStates[i + 1].LeftButton == ButtonState.Released)
                            {
                                
                                Vector3 Block = LanraVan.Player.GET.targetPoint;
                                
                                if (BlockHelper.IsPokeable(World.GET.BlockAtSafe((int)Block.X, (int)Block.Y, (int)Block.Z)))
                                {
                                    World.GET.PokeBlock((int)Block.X, (int)Block.Y, (int)Block.Z);
                                    
                                    return;
                                }
                            }
                        }
                    }
                }
#endregion
                // Timers advance only while no menu has focus; the block below zeroes them
                // otherwise.
                SecondaryActionTimer += in_GameTime.GetElapsedSeconds();
                PrimaryActionTimer += in_GameTime.GetElapsedSeconds();
                // Swapped layout: a DPadUp or right-button press fires the primary action. Holding
                // DPadDown or the left button fires the secondary action, and while its timer
                // hasn't passed 0.25 s any dig in progress is cancelled.
                if (GameSettings.PrimaryActionSwapped)
                {
                    if (NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonDown(NORTALOR.CONTROLLERS.Button.DPadUp) ||
                        NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonDown(NORTALOR.CONTROLLERS.MouseButton.Right))
                    {
                        if (PrimaryActionTimer > TimeBetweenActions)
                            DoPrimaryAction(in_GameTime);
                    }

                    if (NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonHeldOrDown(NORTALOR.CONTROLLERS.Button.DPadDown) ||
                        NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonHeldOrDown(MouseButton.Left))
                    {
                        if (SecondaryActionTimer > TimeBetweenActions)
                            DoSecondaryAction(in_GameTime);
                        else
                            BlockHelper.DiggingBlockData.Kill();
                    }
                }
                else
                {
                    // Touch layout: a WorldTouchScreen of (-1, -1) means no touch. A touch with
                    // the left button held is primary, a touch alone is secondary, and no touch
                    // cancels digging.
                    if (NORTALOR.CONTROLLERS.g_Controller.GET.WorldTouchScreen != new Vector2(-1, -1) && NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonHeldOrDown(MouseButton.Left))
                    {
                        if (PrimaryActionTimer > TimeBetweenActions)
                            DoPrimaryAction(in_GameTime);
                    }
                    else if (NORTALOR.CONTROLLERS.g_Controller.GET.WorldTouchScreen != new Vector2(-1, -1))
                    {
                        if (SecondaryActionTimer > TimeBetweenActions)
                            DoSecondaryAction(in_GameTime);
                    }
                    else
                        BlockHelper.DiggingBlockData.Kill();
                }

                // Digging more than 5.5 units from the player is cancelled.
                float Distance = Vector3.Distance(LanraVan.Player.GET.Position, BlockHelper.DiggingBlockData.Position);
                if (Distance > 5.5f)
                {
                    BlockHelper.DiggingBlockData.Kill();
                }
            }

            if (MenuManager.GET.GetWindowGameFocus || MenuManager.GET.GetWindowMouseFocus)
            {
                // Each check is gated on a nonzero timer, so the cancel runs once when focus moves
                // to a menu, not every frame.
                if (PrimaryActionTimer != 0.00f)
                {
                    PrimaryActionTimer = 0.00f;
                    BlockHelper.DiggingBlockData.Kill();
                }
                if (SecondaryActionTimer != 0.00f)
                {
                    SecondaryActionTimer = 0.00f;
                    BlockHelper.DiggingBlockData.Kill();
                }
            }

            // Releasing either dig button cancels digging, even when a menu has focus.
            if (NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonReleased(NORTALOR.CONTROLLERS.Button.DPadDown) ||
                        NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonReleased(MouseButton.Left))
                BlockHelper.DiggingBlockData.Kill();

            
            if (NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonReleased(NORTALOR.CONTROLLERS.Button.DPadUp) ||
                        NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonReleased(MouseButton.Right))
                BlockHelper.DiggingBlockData.Kill();

            // Pushes the held object's remaining durability fraction onto its stack each frame.
            if (HeldItemStack != null && HeldObjectInstance != null)
                HeldItemStack.SetDegradation = HeldObjectInstance.DegradationHP / HeldObjectInstance.MaxDegradationHP;
        }
        const float TimeBetweenActions = 0.25f;
        float PrimaryActionTimer = 0.00f;
        float SecondaryActionTimer = 0.00f;

        /// <summary>
        /// Raised by the SetHeldObjectInstance setter and cleared in Update once the left button
        /// isn't held.
        /// </summary>
        bool IfHasLostHeldItem = false;//Toggle to deactivate twice in a row behavior

        /// <summary>
        /// Checks the guards in order: lost item, focused debug console, no touched block (unless
        /// holding the tutorial book), a book closed under 0.5 s ago, and an open book. Then it
        /// resets the timer and either digs at strength 2 with an empty hand or forwards to the
        /// held object.
        /// </summary>
        public void DoPrimaryAction(GameTime in_GameTime)
        {
            if (IfHasLostHeldItem)
                return; //Do not activate Item because it can/has been blown/killed off

            if (NortaLor.Source.HazzahGame.GameDebug != null)
            if (NortaLor.Source.HazzahGame.GameDebug.DebugCommandUI.Focused)
                return;

            // With no touched block, only a held TutorialBook continues; an UpdateBook or any
            // other item returns here.
            if (!LanraVan.Player.GET.isTouchingABlock)
                if (GetHeldObjectInstance == null
                    ||
                    GetHeldObjectInstance != null && GetHeldObjectInstance.TypeOfItem != ItemType.TutorialBook)
                    return;

            if (GetHeldObjectInstance != null)
            {
                if (GetHeldObjectInstance.TypeOfItem == ItemType.TutorialBook ||
                    GetHeldObjectInstance.TypeOfItem == ItemType.UpdateBook)
                    if (BookManagerBase.GET.TimeSinceBookClosed < 0.5f)
                        return;
            }

            if (BookManagerBase.GET.CurrentOpenBook == null)
            {
                
                LanraVan.Player.GET.IsUsingItem = true;
            }
            else
                return;

            if (GetHeldObjectInstance == null)
            {
                PrimaryActionTimer = 0.00f;
                LanraVan.Player.GET.DigBlock(2.0f, in_GameTime);
            }
            else
            {
                PrimaryActionTimer = 0.00f;
                GetHeldObjectInstance.PrimaryAction(in_GameTime);
            }
        }

        /// <summary>
        /// Same flow as DoPrimaryAction but with fewer guards: no lost-item check, no book
        /// exemption when not touching a block, and no delay after a book closes.
        /// </summary>
        public void DoSecondaryAction(GameTime in_GameTime)
        {
            if (NortaLor.Source.HazzahGame.GameDebug != null)
                if (NortaLor.Source.HazzahGame.GameDebug.DebugCommandUI.Focused)
                    return;

            if (!LanraVan.Player.GET.isTouchingABlock)
                return;

            if (BookManagerBase.GET.CurrentOpenBook == null)
                LanraVan.Player.GET.IsUsingItem = true;
            else
                return;

            if (GetHeldObjectInstance == null)
            {
                SecondaryActionTimer = 0.00f;
                LanraVan.Player.GET.DigBlock(2.0f, in_GameTime);
            }
            else
            {
                SecondaryActionTimer = 0.00f;
                GetHeldObjectInstance.SecondaryAction(in_GameTime);
            }
        }
    }
}
