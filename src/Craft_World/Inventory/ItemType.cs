/*
 * Byte-sized enums for inventory item kinds, material kinds and crafting areas. Item values are
 * grouped by family, with tiers of one tool sharing a tens digit, such as WoodPick 10 and
 * StonePick 11.
 */
namespace Craft_World.Inventory
{
    public enum ItemType : byte
    {
        ERROR = 0,
        WoodPick = 10,
        StonePick = 11,
        WoodAxe = 20,
        StoneAxe = 21,
        WoodShovel = 30,
        StoneShovel = 31,
        WoodRake = 36,
        Plank = 40,
        Stick = 41,
        Paper = 42,
        WorkBench = 50,
        Chest = 51,
        Camera = 60,
        DebugCamera = 61,
        ResurrectionStone = 62,
        Torch = 70,
        Lantern = 71,
        TutorialBook = 80,
        UpdateBook = 81,
        WoodDoor = 100,
        Painting = 101,
        MAX_TYPES = 250, // If we changed this, we would change file readings
        /// <summary>
        /// Empty and Block lie above MAX_TYPES and still fit in a byte; DroppedBlockOrItem uses
        /// Block as the item type of a dropped block.
        /// </summary>
        Empty = 251,
        Block = 252,
    }

    public enum MaterialType : byte
    {
        X = 0,
        M = 1,
        W = 2,
        T = 3,
        R = 4,
        I = 5,
        G = 6,
        C = 7,
        U = 8,
        P = 9,
        D = 10,
        S = 11,
        L = 12,
        /// <summary>
        /// Takes the value after L, 13, which is the number of materials.
        /// </summary>
        MAX_TYPES
    }

    public enum CraftingAreas : byte
    {
        Personal = 0,
        Workbench = 1,
        Loom = 2,
        MAX_TYPE = 3,
    }
}
