/*
 * Empties a crafting grid into a newly allocated backup of the same size and records that size in
 * BackupStackArea. Any earlier backup is replaced.
 */
using Microsoft.Xna.Framework;

namespace Craft_World.Inventory
{
    public partial class CraftingManager
    {
        /// <summary>
        /// Moves the crafting grid into BackupOfDestroyedStacks and empties the grid,
        /// the counterpart of RestoreCraftingMaterials.
        /// </summary>
        public void DestroyCraftingMaterials(InventoryStack[,] in_CraftingStacks, int in_AreaX, int in_AreaY)
        {
            BackupOfDestroyedStacks = new InventoryStack[in_AreaX, in_AreaY];
            BackupStackArea = new Point(in_AreaX, in_AreaY);

            for (int y = 0; y < in_AreaY; y++)
                for (int x = 0; x < in_AreaX; x++)
                {
                    // Every backup cell gets its own stack, even when the grid cell is empty, so
                    // the backup holds no null cells.
                    BackupOfDestroyedStacks[x, y] = new InventoryStack();
                    if (!in_CraftingStacks[x, y].IsStackEmpty())
                        in_CraftingStacks[x, y].TransferToStack(ref BackupOfDestroyedStacks[x, y]);
                }
        }
    }
}
