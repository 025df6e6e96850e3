/*
 * A dropped block or item lying in the world. The Reset methods reuse one instance as a block, an
 * item or nothing. Update is called per frame: it counts down the pickup delay, computes a bobbing
 * offset and adjusts vertical velocity against the blocks below. It returns a copy of Position
 * taken before any change and does not apply Velocity to Position itself.
 */
namespace SyleMex.WorldEngine
{
    using System;
    using Craft_World.Inventory;
    using Craft_World.WorldEngine;
    using NORTALOR.MATH;
    using Microsoft.Xna.Framework;

    public enum BLOCKORITEM
    {
        ErrorOrUnused = 0,
        Block = 1,
        Item = 2,
    }

    public class DroppedBlockOrItem
    {
        public BLOCKORITEM BlockOrItem;
        public BlockType MyBlockType;
        public ItemType MyItemType;
        public Vector3 Position;

        public Vector3 Velocity;
        public Vector3 PositionOffset;
        public float SinOffset = 0.0f;
        public float TimeTillPickup = 0.0f;

        public float ItemCount;

        public DroppedBlockOrItem()
        {
            ResetBlank(Vector3.Zero);
        }

        /// <summary>
        /// Velocity, PositionOffset and TimeTillPickup keep their previous values across a reset.
        /// The random phase keeps drops from bobbing in step.
        /// </summary>
        public void ResetBlank(Vector3 in_Pos)
        {
            SinOffset = (float)PeldezaMath.Rand.NextDouble() * MathHelper.TwoPi;
            BlockOrItem = BLOCKORITEM.ErrorOrUnused;

            MyBlockType = BlockType.ERROR;
            MyItemType = ItemType.ERROR;

            Position = in_Pos;
            ItemCount = 0f;
        }

        public void ResetBlock(BlockType in_BlockType, Vector3 in_Position, int Amount)
        {
            ResetBlank(in_Position);
            BlockOrItem = BLOCKORITEM.Block;

            MyBlockType = in_BlockType;
            // A dropped block is tagged with the item type Block.
            MyItemType = ItemType.Block;

            ItemCount = Amount;
        }

        public void ResetItem(ItemType in_ItemType, Vector3 in_Position, int Amount)
        {
            ResetBlank(in_Position);
            BlockOrItem = BLOCKORITEM.Item;

            MyItemType = in_ItemType;
            // An item drop uses BlockType.None, whereas a blank drop uses ERROR.
            MyBlockType = BlockType.None;

            ItemCount = Amount;
        }
        
        public Vector3 Update(ref GameTime in_GameTime, float DeltaThisFrame, float TimeDiv5)
        {
            TimeTillPickup -= DeltaThisFrame;
            // Bobs by ±0.1 at 2 radians per second, shifted by SinOffset.
            PositionOffset.Y = (float)Math.Sin((in_GameTime.TotalGameTime.TotalSeconds * 2f) + SinOffset) * 0.1f;
            Vector3 tmpPosition = Position;

            bool IsRenderingSection;
            bool IsHittingBottom;
            // Blocks probe 0.4 and 0.5 below the position, items 0.7 and 0.8. A cell counts as
            // solid when its BlockType value exceeds Mushroom.
            if (BlockOrItem == BLOCKORITEM.Block)
            {
                IsRenderingSection = World.GET.BlockAtSafe((int)tmpPosition.X, (int)(tmpPosition.Y - 0.4f), (int)tmpPosition.Z) > BlockType.Mushroom;
                IsHittingBottom = World.GET.BlockAtSafe((int)tmpPosition.X, (int)(tmpPosition.Y - 0.5f), (int)tmpPosition.Z) > BlockType.Mushroom;
            }
            else
            {
                IsRenderingSection = World.GET.BlockAtSafe((int)tmpPosition.X, (int)(tmpPosition.Y - 0.7f), (int)tmpPosition.Z) > BlockType.Mushroom;
                IsHittingBottom = World.GET.BlockAtSafe((int)tmpPosition.X, (int)(tmpPosition.Y - 0.8f), (int)tmpPosition.Z) > BlockType.Mushroom;
            }

            // Gravity: TimeDiv5 is taken off the velocity on each call.
            Velocity.Y -= TimeDiv5;

            // Only the nearer probe is solid, so the drop rests with zero velocity.
            if (IsRenderingSection && !IsHittingBottom)
            {
                Velocity.Y = 0;
            }

            // The farther probe is solid, so the velocity is forced upward to at least 0.001, or
            // to 0.01 if the cell at the position itself is solid.
            if (IsHittingBottom)
            {
                if (Velocity.Y < 0.001f) { Velocity.Y = 0.001f; }
                if (World.GET.BlockAtSafe((int)tmpPosition.X, (int)tmpPosition.Y, (int)tmpPosition.Z) > BlockType.Mushroom)
                {
                    Velocity.Y = 0.01f;
                }
            }

            return tmpPosition;
        }
    }
}
