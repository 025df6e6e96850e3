/*
 * Keeps a fixed pool of dropped blocks and items and simulates, collects and draws them. Add pulls
 * an entry from DroppedListPool, sets up its launch velocity and pickup delay, and moves it to
 * DroppedListRendering. Each Update moves the active entries, pushes close pairs apart, damps
 * their velocity, and returns entries to the pool when the player collects them or they leave
 * range. Draw rebuilds GlobalVertArray from the active entries plus the player's held stack and
 * draws it in one call. LoadContent must run first, because it creates the effect, the scratch
 * vertex arrays and every pooled entry.
 */
using System;
using Craft_World;
using Craft_World.Cameras;
using Craft_World.Inventory;
using Craft_World.Vertex;
using Craft_World.WorldEngine;
using SyleMex;
using NortaLor.Source;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Region = Craft_World.WorldEngine.Region;
using World = Craft_World.WorldEngine.World;
using VertexPositionColorTexture = Craft_World.Vertex.VertexPositionColorTexture;


namespace SyleMex.WorldEngine
{
	public class DroppedBlockOrItemManager
	{
		/// <summary>
		/// Half-extent of a dropped cube: corners at ±1 times 0.15 make it 0.3 units wide.
		/// </summary>
		public const float DroppedBlockScale = 0.15f;
		/// <summary>
		/// Half-extent of an item quad: 0.6 units wide at scale 1. It is also the scale passed for
		/// the held block, which gives that cube a half-extent of 0.15 × 0.3 = 0.045.
		/// </summary>
		public const float DroppedItemScale = 0.3f;

		/// <summary>
		/// Also used as the push factor between overlapping drops in Update and as a yaw offset in
		/// radians for the held item.
		/// </summary>
		public const float RotationSpeed = 0.2f;
		public const float BobSpeed = 2f;
		/// <summary>
		/// Used as the Lerp factor that pulls the held item 10% of the way from the hand tip toward
		/// the player position.
		/// </summary>
		public const float BobAmount = 0.1f;

		/// <summary>
		/// Two triangles for one flat item quad.
		/// </summary>
		private const int DroppedItemVertCount = 6;
		/// <summary>
		/// Six faces, each made of two triangles of three vertices.
		/// </summary>
		private const int DroppedBlockVertCount = 36;
		/// <summary>
		/// When false, Update and Draw both return at once, so drops neither move nor render.
		/// </summary>
		public static bool DropBlocksEnabled = true;
		public static DroppedBlockOrItemManager GET = new DroppedBlockOrItemManager();
		/// <summary>
		/// Filled with BlockLimit entries by LoadContent. While it is empty, both Add overloads
		/// return null.
		/// </summary>
		public Queue<DroppedBlockOrItem> DroppedListPool = new Queue<DroppedBlockOrItem>(BlockLimit);
		public List<DroppedBlockOrItem> DroppedListRendering = new List<DroppedBlockOrItem>(BlockLimit);

		public List<VertexPositionColorTexture> GlobalVertArray = new List<VertexPositionColorTexture>();
		private AlphaTestEffect DroppedBlockEffect;

		/// <summary>
		/// Scratch buffers that ConstructCube and ConstructItem overwrite on every call. Their
		/// contents are copied into GlobalVertArray right away, so one buffer can serve every drop.
		/// </summary>
		private VertexPositionColorTexture[] TempBlockVertArray;
		private VertexPositionColorTexture[] TempItemVertArray;

		public const int BlockLimit = 100;


		/// <summary>
		/// Needs a ready graphics device. Calling it twice would enqueue another BlockLimit
		/// entries.
		/// </summary>
		public void LoadContent()
		{
			DroppedBlockEffect = new AlphaTestEffect(g_Camera2D.Graphics.GraphicsDevice);

			TempBlockVertArray = new VertexPositionColorTexture[DroppedBlockVertCount];
			TempItemVertArray = new VertexPositionColorTexture[DroppedItemVertCount];

			for (int i = 0; i < BlockLimit; i++)
			{
				DroppedListPool.Enqueue(new DroppedBlockOrItem());
			}
		}

		/// <summary>
		/// Uses two passes. The first advances each drop, separates overlapping pairs and applies
		/// velocity. The second collects drops or discards them.
		/// </summary>
		public void Update(GameTime in_GameTime)
		{
			if (!DropBlocksEnabled)
				return;

			if (DroppedListRendering == null || DroppedListRendering.Count == 0)
				return;
			// One small horizontal jitter is shared by every pair this frame. Y is zeroed so that
			// the push never lifts drops.
			Vector3 NoiseVec = PeldezaMath.Rand.GetRandomVector3(-0.001f, 0.001f);
			NoiseVec.Y = 0;
			float seconds = in_GameTime.GetElapsedSeconds();
			float Rot = RotationSpeed*seconds;

			for (int i = 0; i < DroppedListRendering.Count; i++)
			{
				Vector3 pos = DroppedListRendering[i].Update(ref in_GameTime, seconds, Rot);
				// The pairwise check is O(n²), so it runs only when fewer than 50 drops exist, at
				// most 49 × 48 pairs.
				if (DroppedListRendering.Count < 50)
				{
					for (int j = 0; j < DroppedListRendering.Count; j++)
					{
						if (i != j)
						{
							// Distance is measured to j's displayed position (Position plus
							// PositionOffset). pos is whatever i's own Update returned.
							float distance = Vector3.Distance(pos, DroppedListRendering[j].Position + DroppedListRendering[j].PositionOffset);
							if (distance < 0.45f)
							{
								// Horizontal components are doubled so that stacked drops spread
								// sideways more than vertically. For example, dif (0.1, 0.2, 0) at
								// 1/60 s moves i by about (0.00067, 0.00067, 0), before noise.
								Vector3 dif = pos - (DroppedListRendering[j].Position + DroppedListRendering[j].PositionOffset);
								dif.X = dif.X*2f;
								dif.Z = dif.Z*2f;
								// Each pair is visited as (i, j) and again as (j, i), so every
								// push is applied twice per frame.
								DroppedListRendering[i].Position += (dif)*RotationSpeed*seconds + NoiseVec;
								DroppedListRendering[j].Position -= (dif)*RotationSpeed*seconds + NoiseVec;
								// Nearly coincident drops get an extra, stronger push of 2 ×
								// seconds so they do not stay stuck together.
								if (distance < 0.003f)
								{
									DroppedListRendering[i].Position += dif*2f*seconds + NoiseVec;
									DroppedListRendering[j].Position -= dif*2f*seconds + NoiseVec;
								}
							}
						}
					}
				}

				// Velocity is scaled by seconds × 100, about 1.67 at 60 fps. The damping after it
				// is applied per frame, not per second. Horizontal speed keeps 0.92 × 0.97 ≈ 0.89
				// each frame, and vertical speed keeps 0.92.
				DroppedListRendering[i].Position += DroppedListRendering[i].Velocity*(seconds*100);
				DroppedListRendering[i].Velocity *= 0.92f;
				DroppedListRendering[i].Velocity.X *= 0.97f;
				DroppedListRendering[i].Velocity.Z *= 0.97f;
			}

			for (int i = 0; i < DroppedListRendering.Count; i++)
			{
				Vector3 dropVec = DroppedListRendering[i].Position + DroppedListRendering[i].PositionOffset;
				// The pickup point sits 0.6 units below the player position.
				float distance = Vector3.Distance(dropVec, LanraVan.Player.GET.Position + new Vector3(0, - 0.6f, 0));
				if (distance < 1f && DroppedListRendering[i].TimeTillPickup <= 0)
				{
					if (DroppedListRendering[i].BlockOrItem == BLOCKORITEM.Block)
					{
						// Each unit of ItemCount is added with a separate call.
						for (int j = 0; j < DroppedListRendering[i].ItemCount; j++)
						{
							Inventory.GET.AddBlockToInventoryStack(true, true, DroppedListRendering[i].MyBlockType);
						}
					}
					else
					{
                        for (int j = 0; j < DroppedListRendering[i].ItemCount; j++)
						{
							Inventory.GET.AddItemToInventoryStack(true, true, DroppedListRendering[i].MyItemType);
						}
					}

					// RemoveAt(i--) steps the index back, so the entry that shifts into slot i is
					// still checked in this pass.
					DroppedListPool.Enqueue(DroppedListRendering[i]);
					DroppedListRendering.RemoveAt(i--);
					continue;
				}

				// Drops whose displayed Y falls below 0 or past the world height are returned to
				// the pool.
				if (dropVec.Y < 0 || dropVec.Y > Settings.RegionSizeY -1 )
				{
					DroppedListPool.Enqueue(DroppedListRendering[i]);
					DroppedListRendering.RemoveAt(i--);
					continue;
				}
				// distance is still the distance to the player from above, so drops more than 100
				// units away are recycled.
				if (distance > 100)
				{
					DroppedListPool.Enqueue(DroppedListRendering[i]);
					DroppedListRendering.RemoveAt(i--);
				}
			}
		}


		/// <summary>
		/// Returns early only when there are no drops and no held stack. The held item uses the
		/// same vertex path, so it is still drawn when no drops exist.
		/// </summary>
		public void Draw(GameTime in_GameTime)
		{
			if (!DropBlocksEnabled)
				return;

			if (DroppedListRendering == null || DroppedListRendering.Count == 0)
			{
				if (EquipmentManager.GET.HeldItemStack == null)
					return;
				if (EquipmentManager.GET.HeldItemStack.IsStackEmpty())
					return;
			}

			BuildDroppedBlockVertsArray(ref DroppedListRendering, in_GameTime);

			// Can still be empty, for example with no drops and a held ResurrectionStone, which
			// BuildDroppedBlockVertsArray skips.
			if (GlobalVertArray.Count == 0)
				return;
            
			// Device states are set on every draw because other drawing may have changed them.
			// CullNone lets the single-sided item quad show from both sides.
			g_Camera2D.Device.DepthStencilState = DepthStencilState.Default;
			g_Camera2D.Device.BlendState = BlendState.Opaque;
			g_Camera2D.Device.RasterizerState = RasterizerState.CullNone;

			DroppedBlockEffect.World = Matrix.Identity;
			DroppedBlockEffect.View =	PeldezaGame.GameCamera.View;
			DroppedBlockEffect.Projection =	PeldezaGame.GameCamera.Projection;
			DroppedBlockEffect.Texture = World.GET.BlockTexture; 
			// Alpha test drops texels whose alpha is not above 128, so transparent parts of the
			// texture cut holes instead of blending.
			DroppedBlockEffect.AlphaFunction = CompareFunction.Greater;
			DroppedBlockEffect.VertexColorEnabled = true;
			DroppedBlockEffect.DiffuseColor = Color.White.ToVector3();
			DroppedBlockEffect.ReferenceAlpha = 128;

			foreach (EffectPass effectPass in DroppedBlockEffect.CurrentTechnique.Passes)
			{
				effectPass.Apply();
				// A new buffer sized to the current vertex count is created and disposed for each
				// pass on every frame. ToArray copies the list for SetData.
				using (var vertices = new VertexBuffer(g_Camera2D.Device, VertexPositionColorTexture.VertexDeclaration, GlobalVertArray.Count, BufferUsage.WriteOnly))
				{
					vertices.SetData(GlobalVertArray.ToArray());
					g_Camera2D.Device.SetVertexBuffer(vertices);
					// Every three vertices form one triangle. For example, two cubes and one item
					// give 78 vertices, which is 26 triangles.
					g_Camera2D.Device.DrawPrimitives(PrimitiveType.TriangleList, 0, GlobalVertArray.Count/3);
				}
			}
            
		}


		/// <summary>
		/// Clears and refills GlobalVertArray. Active drops come first in list order, then the held
		/// stack if there is one. The list is passed by ref but only read.
		/// </summary>
		public void BuildDroppedBlockVertsArray(
			ref List<DroppedBlockOrItem> in_DroppedBlocks,
			GameTime in_GameTime)
		{

			GlobalVertArray.Clear();

			int vertCount = 0;
			int itemVertCount = 0;

			float time = (float)in_GameTime.TotalGameTime.TotalSeconds;
			// Total seconds wrapped to [0, 2π) gives every drop a spin of 1 rad/s. Each drop's
			// SinOffset shifts its phase so the drops do not turn in step.
			float Rot = time % MathHelper.TwoPi;

			for (int i = 0; i < in_DroppedBlocks.Count; i++)
			{
				if (in_DroppedBlocks[i].BlockOrItem == BLOCKORITEM.Block)
				{
					ConstructCube(in_DroppedBlocks[i].MyBlockType, in_DroppedBlocks[i].Position, in_DroppedBlocks[i].PositionOffset, ref TempBlockVertArray, Quaternion.CreateFromAxisAngle(Vector3.Up, Rot + in_DroppedBlocks[i].SinOffset), 1f);
					for (int j = 0; j < DroppedBlockVertCount; j++)
					{
						GlobalVertArray.Add(TempBlockVertArray[j]);
						vertCount++;
					}
				}
				else if (in_DroppedBlocks[i].BlockOrItem == BLOCKORITEM.Item)
				{
					ConstructItem(in_DroppedBlocks[i].MyItemType, in_DroppedBlocks[i].Position, in_DroppedBlocks[i].PositionOffset, ref TempItemVertArray, Quaternion.CreateFromAxisAngle(Vector3.Up, Rot + in_DroppedBlocks[i].SinOffset), 1f);
					for (int j = 0; j < DroppedItemVertCount; j++)
					{
						GlobalVertArray.Add(TempItemVertArray[j]);
						itemVertCount++;
					}
				}
			}


			// The held stack is appended last. Null, empty and ResurrectionStone stacks add
			// nothing.
			if (EquipmentManager.GET.HeldItemStack != null &&
				!EquipmentManager.GET.HeldItemStack.IsStackEmpty() &&
				EquipmentManager.GET.HeldItemStack.MyItemType != ItemType.ResurrectionStone)
			{
				// A stack holding a real block type is drawn as a small cube at the hand tip. The
				// early return skips the item quad.
				if (EquipmentManager.GET.HeldItemStack.MyBlockType != BlockType.None && EquipmentManager.GET.HeldItemStack.MyBlockType != BlockType.Item)
				{
					ConstructCube(EquipmentManager.GET.HeldItemStack.MyBlockType,
						LanraVan.Player.GET.PlayerHandTip,
						Vector3.Zero,
						ref TempBlockVertArray,
						Quaternion.CreateFromYawPitchRoll(PeldezaGame.GameCamera.LeftRightRotation + MathHelper.PiOver2 + RotationSpeed, -0.4f, PeldezaGame.GameCamera.UpDownRotation),
						DroppedItemScale);
					for (int j = 0; j < DroppedBlockVertCount; j++)
					{
						GlobalVertArray.Add(TempBlockVertArray[j]);
						vertCount++;
					}
					return;
				}

				// Any other held stack is drawn as a quad at scale 0.4, a half-extent of 0.12,
				// placed between the hand tip and the player.
				ConstructItem(EquipmentManager.GET.HeldItemStack.MyItemType,
					Vector3.Lerp(LanraVan.Player.GET.PlayerHandTip, LanraVan.Player.GET.Position, BobAmount),
					Vector3.Zero,
					ref TempItemVertArray,
					Quaternion.CreateFromYawPitchRoll(PeldezaGame.GameCamera.LeftRightRotation + MathHelper.PiOver2 + RotationSpeed, 0.4f, PeldezaGame.GameCamera.UpDownRotation),
					0.4f);
				for (int j = 0; j < DroppedItemVertCount; j++)
				{
					GlobalVertArray.Add(TempItemVertArray[j]);
					itemVertCount++;
				}
			}
		}

		/// <summary>
		/// Builds one square in the local XY plane (z = 0). The square is rotated, scaled by
		/// DroppedItemScale × Scale and moved to Position. Only the first 6 entries of in_TempVerts
		/// are written. UVs come from slot texture × 6 + 4, the same face slot the cube uses for
		/// ZIncreasing.
		/// </summary>
		private void ConstructItem(ItemType in_ItemType,
			Vector3 Position, 
			Vector3 PositionOffset,
			ref VertexPositionColorTexture[] in_TempVerts,
			Quaternion in_Rot,
			float Scale)
		{
			Position += PositionOffset;
			int Index = 0;

			Vector3 scalar = new Vector3(DroppedItemScale* Scale);

			float Light = 1.0f;
			Vector3 TopLeftFront = Vector3.Transform(new Vector3(-1f, 1f, 0), in_Rot)*scalar + Position;
			Vector3 TopRightFront = Vector3.Transform(new Vector3(1f, 1f, 0), in_Rot)*scalar + Position;
			Vector3 LowLeftFront = Vector3.Transform(new Vector3(-1f, -1f, 0), in_Rot)*scalar + Position;
			Vector3 LowRightFront = Vector3.Transform(new Vector3(1f, -1f, 0), in_Rot)*scalar + Position;

			Index = 4;
			BlockTexture texture = BlockHelper.GetTexture(in_ItemType);
			var uvCoords = Region.UVMappings[(int) texture*6 + Index];

			// The two triangles share the TopLeftFront–LowRightFront diagonal. Light is fixed at
			// 1, so items are unshaded.
			in_TempVerts[0] = new VertexPositionColorTexture(TopLeftFront, ref Light, ref uvCoords[0]);
			in_TempVerts[1] = new VertexPositionColorTexture(TopRightFront, ref Light, ref uvCoords[1]);
			in_TempVerts[2] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[2]);

			in_TempVerts[3] = new VertexPositionColorTexture(TopLeftFront, ref Light, ref uvCoords[3]);
			in_TempVerts[4] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[4]);
			in_TempVerts[5] = new VertexPositionColorTexture(LowLeftFront, ref Light, ref uvCoords[5]);
		}



		/// <summary>
		/// Builds 8 rotated, scaled corners and writes the 36 vertices of all six faces into
		/// in_TempVerts. Each face looks up its own texture by direction. Its UVs come from
		/// Region.UVMappings[texture × 6 + face slot]; for example, texture 3 on the face with slot
		/// 5 reads entry 23.
		/// </summary>
		private void ConstructCube(
			BlockType in_BlockType,
			Vector3 Position,
			Vector3 PositionOffset,
			ref VertexPositionColorTexture[] in_TempVerts,
			Quaternion in_Rot,
			float Scale)
		{
			Position += PositionOffset;
			int Index = 0;

			Vector3 scalar = new Vector3(DroppedBlockScale*Scale);

			float Light = 1.0f;
			Vector3 TopLeftFront = Vector3.Transform(new Vector3(-1.0f, 1.0f, -1.0f), in_Rot )* scalar +Position;
			Vector3 TopLeftBack = Vector3.Transform(new Vector3(-1.0f, 1.0f, 1.0f), in_Rot)* scalar + Position;
			Vector3 TopRightFront = Vector3.Transform(new Vector3(1.0f, 1.0f, -1.0f), in_Rot)* scalar + Position;
			Vector3 TopRightBack = Vector3.Transform(new Vector3(1.0f, 1.0f, 1.0f), in_Rot)* scalar + Position;
			Vector3 LowLeftFront = Vector3.Transform(new Vector3(-1.0f, -1.0f, -1.0f), in_Rot)* scalar + Position;
			Vector3 LowLeftBack = Vector3.Transform(new Vector3(-1.0f, -1.0f, 1.0f), in_Rot)* scalar + Position;
			Vector3 LowRightFront = Vector3.Transform(new Vector3(1.0f, -1.0f, -1.0f), in_Rot)* scalar + Position;
			Vector3 LowRightBack = Vector3.Transform(new Vector3(1.0f, -1.0f, 1.0f), in_Rot)* scalar + Position;

			// The face slots used below are 4 for ZIncreasing, 5 for ZDecreasing, 2 for
			// YIncreasing, 3 for YDecreasing, 1 for XDecreasing and 0 for XIncreasing.
			Index = 4;
			BlockTexture texture = BlockHelper.GetTexture(in_BlockType, BlockFaceDirection.ZIncreasing);
			Vector2[] uvCoords = Region.UVMappings[(((int) texture)*6) + Index];

			in_TempVerts[0] = new VertexPositionColorTexture(TopLeftFront, ref Light, ref uvCoords[0]);
			in_TempVerts[1] = new VertexPositionColorTexture(TopRightFront, ref Light, ref uvCoords[1]);
			in_TempVerts[2] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[2]);
			in_TempVerts[3] = new VertexPositionColorTexture(TopLeftFront, ref Light, ref uvCoords[3]);
			in_TempVerts[4] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[4]);
			in_TempVerts[5] = new VertexPositionColorTexture(LowLeftFront, ref Light, ref uvCoords[5]);
			Index = 5;
			texture = BlockHelper.GetTexture(in_BlockType, BlockFaceDirection.ZDecreasing);
			uvCoords = Region.UVMappings[((int) texture*6) + Index];
			in_TempVerts[6] = new VertexPositionColorTexture(TopLeftBack, ref Light, ref uvCoords[0]);
			in_TempVerts[7] = new VertexPositionColorTexture(TopRightBack, ref Light, ref uvCoords[1]);
			in_TempVerts[8] = new VertexPositionColorTexture(LowLeftBack, ref Light, ref uvCoords[2]);
			in_TempVerts[9] = new VertexPositionColorTexture(LowLeftBack, ref Light, ref uvCoords[3]);
			in_TempVerts[10] = new VertexPositionColorTexture(TopRightBack, ref Light, ref uvCoords[4]);
			in_TempVerts[11] = new VertexPositionColorTexture(LowRightBack, ref Light, ref uvCoords[5]);
			Index = 2;
			texture = BlockHelper.GetTexture(in_BlockType, BlockFaceDirection.YIncreasing);
			uvCoords = Region.UVMappings[((int) texture*6) + Index];
			in_TempVerts[12] = new VertexPositionColorTexture(TopLeftBack, ref Light, ref uvCoords[0]);
			in_TempVerts[13] = new VertexPositionColorTexture(TopRightBack, ref Light, ref uvCoords[1]);
			in_TempVerts[14] = new VertexPositionColorTexture(TopRightFront, ref Light, ref uvCoords[2]);
			in_TempVerts[15] = new VertexPositionColorTexture(TopLeftBack, ref Light, ref uvCoords[3]);
			in_TempVerts[16] = new VertexPositionColorTexture(TopRightFront, ref Light, ref uvCoords[4]);
			in_TempVerts[17] = new VertexPositionColorTexture(TopLeftFront, ref Light, ref uvCoords[5]);
			Index = 3;
			texture = BlockHelper.GetTexture(in_BlockType, BlockFaceDirection.YDecreasing);
			uvCoords = Region.UVMappings[((int) texture*6) + Index];
			in_TempVerts[18] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[0]);
			in_TempVerts[19] = new VertexPositionColorTexture(LowRightBack, ref Light, ref uvCoords[1]);
			in_TempVerts[20] = new VertexPositionColorTexture(LowLeftFront, ref Light, ref uvCoords[2]);
			in_TempVerts[21] = new VertexPositionColorTexture(LowLeftFront, ref Light, ref uvCoords[3]);
			in_TempVerts[22] = new VertexPositionColorTexture(LowRightBack, ref Light, ref uvCoords[4]);
			in_TempVerts[23] = new VertexPositionColorTexture(LowLeftBack, ref Light, ref uvCoords[5]);
			Index = 1;
			texture = BlockHelper.GetTexture(in_BlockType, BlockFaceDirection.XDecreasing);
			uvCoords = Region.UVMappings[((int) texture*6) + Index];
			in_TempVerts[24] = new VertexPositionColorTexture(TopLeftBack, ref Light, ref uvCoords[0]);
			in_TempVerts[25] = new VertexPositionColorTexture(TopLeftFront, ref Light, ref uvCoords[1]);
			in_TempVerts[26] = new VertexPositionColorTexture(LowLeftFront, ref Light, ref uvCoords[2]);
			in_TempVerts[27] = new VertexPositionColorTexture(TopLeftBack, ref Light, ref uvCoords[3]);
			in_TempVerts[28] = new VertexPositionColorTexture(LowLeftFront, ref Light, ref uvCoords[4]);
			in_TempVerts[29] = new VertexPositionColorTexture(LowLeftBack, ref Light, ref uvCoords[5]);
			Index = 0;
			texture = BlockHelper.GetTexture(in_BlockType, BlockFaceDirection.XIncreasing);
			uvCoords = Region.UVMappings[((int) texture*6) + Index];
			in_TempVerts[30] = new VertexPositionColorTexture(TopRightFront, ref Light, ref uvCoords[0]);
			in_TempVerts[31] = new VertexPositionColorTexture(TopRightBack, ref Light, ref uvCoords[1]);
			in_TempVerts[32] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[2]);
			in_TempVerts[33] = new VertexPositionColorTexture(LowRightFront, ref Light, ref uvCoords[3]);
			in_TempVerts[34] = new VertexPositionColorTexture(TopRightBack, ref Light, ref uvCoords[4]);
			in_TempVerts[35] = new VertexPositionColorTexture(LowRightBack, ref Light, ref uvCoords[5]);
		}

        /// <summary>
        /// Returns null and drops nothing when the pool is empty.
        /// </summary>
        public DroppedBlockOrItem AddDroppedBlockOrItem(BlockType in_BlockType, Vector3 in_Position, float FlickSpeedMulti, bool PickUpInstantly, int Amount)
		{
			DroppedBlockOrItem RetrievedItem = GetABlockOrItemFromThePool();
			if (RetrievedItem == null)
			{
				return null;
			}

			// Adds half a unit on every axis, so an integer block coordinate becomes the centre of
			// that cell. The launch velocity is then computed from this shifted point.
			in_Position += new Vector3(0.5f, 0.5f, 0.5f);


			RetrievedItem.ResetBlock(in_BlockType, in_Position, Amount);
			SetVelocityAndTime(in_Position, FlickSpeedMulti, PickUpInstantly, RetrievedItem);

			if (RetrievedItem != null)
				DroppedListRendering.Add(RetrievedItem);

			return RetrievedItem;
		}

		/// <summary>
		/// Unlike the block overload, the position is used exactly as given.
		/// </summary>
		public DroppedBlockOrItem AddDroppedBlockOrItem(ItemType in_ItemType, Vector3 in_Position, float FlickSpeedMulti, bool PickUpInstantly, int Amount)
		{
			DroppedBlockOrItem RetrievedItem = GetABlockOrItemFromThePool();
			if (RetrievedItem == null)
			{
				return null;
			}

			RetrievedItem.ResetItem(in_ItemType, in_Position, Amount);
			SetVelocityAndTime(in_Position, FlickSpeedMulti, PickUpInstantly, RetrievedItem);
			if (RetrievedItem != null)
				DroppedListRendering.Add(RetrievedItem);

			return RetrievedItem;
		}

		/// <summary>
		/// The launch velocity points away from the camera's side: the drop is pushed back toward
		/// the camera and tossed upward. Example: a drop at camera + (2, -1, 0) with multiplier 1,
		/// ignoring noise, starts at (-2, 1, 0). Upward Y is scaled by 0.03 and X by 0.01, then Y
		/// gains 0.04, giving (-0.02, 0.07, 0).
		/// </summary>
		private static void SetVelocityAndTime(Vector3 in_Position, float FlickSpeedMulti, bool PickUpInstantly, DroppedBlockOrItem RetrievedItem)
		{
            RetrievedItem.Velocity = PeldezaMath.Rand.GetRandomVector3(-0.005f, 0.005f);
            RetrievedItem.Velocity -= (in_Position - PeldezaGame.GameCamera.Position);

            if (RetrievedItem.Velocity.Y > 0)
                RetrievedItem.Velocity.Y *= 0.03f;
			else
                RetrievedItem.Velocity.Y *= 0.005f;

            RetrievedItem.Velocity.X *= 0.01f;
            RetrievedItem.Velocity.Z *= 0.01f;

            RetrievedItem.Velocity.Y += 0.04f;

            RetrievedItem.Velocity.Y *= FlickSpeedMulti;
            RetrievedItem.Velocity.X *= FlickSpeedMulti;
            RetrievedItem.Velocity.Z *= FlickSpeedMulti;

			// Zero allows pickup on the next Update. Otherwise the drop waits 3 units of
			// TimeTillPickup.
			if (PickUpInstantly)
				RetrievedItem.TimeTillPickup = 0;
			else
				RetrievedItem.TimeTillPickup = 3;
		}

		/// <summary>
		/// Returns null instead of allocating once all BlockLimit entries are in use.
		/// </summary>
		DroppedBlockOrItem GetABlockOrItemFromThePool()
		{
			if (DroppedListPool.Count == 0)
				return null;
			return DroppedListPool.Dequeue();
		}
	}
}
