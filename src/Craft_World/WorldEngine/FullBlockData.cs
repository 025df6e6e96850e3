/*
 * Holds one block's health, maximum health, type and position, with a way to clear the record and
 * a check that resets it to full health when a different block is targeted.
 */
using Microsoft.Xna.Framework;

namespace Craft_World.WorldEngine
{
    public struct FullBlockData
    {
        public float Health;
        public float MaxHealth;
        public BlockType MyType;
        public Vector3 Position;

        public FullBlockData(float in_Health, float in_MaxHealth, BlockType in_Type, Vector3 in_Position)
        {
            this.Health = in_Health;
            this.MaxHealth = in_MaxHealth;
            this.MyType = in_Type;
            this.Position = in_Position;
        }

        public void Kill()
        {
            this.MaxHealth = 0;
            this.Health = 0;
            this.MyType = BlockType.None;
            this.Position = Vector3.Zero;
        }

        /// <summary>
        /// Returns true only when both type and position match; otherwise it overwrites the whole
        /// struct with full health for the new target, so callers must invoke it on a variable
        /// rather than a copy.
        /// </summary>
        public bool IsTargetBlockSame(Vector3 in_Position, BlockType in_Type)
        {
            if ((in_Type != this.MyType) || (this.Position != in_Position))
            {
                this = new FullBlockData(BlockHelper.GetHealth(in_Type), BlockHelper.GetHealth(in_Type), in_Type, in_Position);
                return false;
            }
            return true;
        }
    }
}
