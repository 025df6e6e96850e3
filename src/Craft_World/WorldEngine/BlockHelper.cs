/*
 * Answers fixed questions about block and item types through stateless lookups: how much damage a
 * block takes before breaking, whether it blocks movement or light, whether it gives off light,
 * and whether it can be dug, poked or attached to. It also gives each block's texture per face,
 * each item's texture, and a tool damage factor based on the block's material. Most methods are a
 * single switch with a default, so any type left out of the cases gets the default answer. The
 * only shared state is the public static field DiggingBlockData, and no method here reads it.
 */
using Craft_World.Inventory;
namespace Craft_World.WorldEngine
{
	public static class BlockHelper
	{
		/// <summary>
		/// One static value shared across the whole program, so every reader sees whatever a writer
		/// stored last.
		/// </summary>
		public static FullBlockData DiggingBlockData;
		/// <summary>
		/// Looks up a block's hit points by grouping types into tiers of 8, 14, 22, 34 and 40. For
		/// example, Rock returns 34 and Brick returns 40.
		/// </summary>
		public static int GetHealth (BlockType type)
		{
			int result;
			switch (type)
			{
				#region Case
				case BlockType.Leaves:
				case BlockType.Dirt:
				case BlockType.Torch:
				case BlockType.Painting:
					result = 8;
					break;
				case BlockType.Grass:
				case BlockType.Sand:
				case BlockType.Snow:
				case BlockType.ResurrectionStone:
					result = 14;
					break;
				case BlockType.Gravel:
				case BlockType.Wood:
				case BlockType.Ore:
				case BlockType.Explosive:
				case BlockType.Chest:
				case BlockType.WorkBench:
				case BlockType.Lantern:
				case BlockType.Ladder:
					result = 22;
					break;
				case BlockType.Rock:
				case BlockType.DiamondOre:
				case BlockType.Coal:
				case BlockType.WoodDoor:
					result = 34;
					break;
				case BlockType.Brick:
				case BlockType.Gold:
				case BlockType.Iron:
					result = 40;
					break;
				// A value of -1 marks an empty cell or bedrock, which have no finite health.
				// Callers that subtract damage must test for -1 before they compare against zero.
				case BlockType.None:
				case BlockType.BedRock:
					result = -1;
					break;
				// Any type not listed, such as Coal-free decorative types like Grass1 or Flower1,
				// gets a health of 10.
				default:
					result = 10;
					break;
					#endregion
			}
			return result;
		}
		/// <summary>
		/// Works only on the enum's numeric value: any type whose byte value is above 30 counts as
		/// solid for physics. Adding a new type therefore decides its solidity by where its value
		/// falls, not by any case list.
		/// </summary>
		public static bool IsPhysicsSolidBlock (this BlockType type)
		{
			bool result;
			if ((byte)type > 30)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public static bool IsLightSolidBlock (BlockType type)
		{
			bool result;
			// Returns true only when every bit of SolidPhysical is set in the type's value, so
			// this follows a different rule from the numeric threshold in IsPhysicsSolidBlock.
			if ((type & BlockType.SolidPhysical) == BlockType.SolidPhysical)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public static bool IsLightEmittingBlock (BlockType type)
		{
			bool result;
			// Only torches and lanterns give off light.
			if (type == BlockType.Torch || type == BlockType.Lantern)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Ignores its argument and returns false for every block type.
		/// </summary>
		public static bool HasGravity (BlockType type)
		{
			return false;
		}
		/// <summary>
		/// Ignores its argument and returns false for every block type.
		/// </summary>
		public static bool IsLiquid (BlockType type)
		{
			return false;
		}
		/// <summary>
		/// Extension method that combines the same threshold as IsPhysicsSolidBlock with a bedrock
		/// exclusion. Its result is true only when the value is above 30 and the type is not
		/// BedRock.
		/// </summary>
		public static bool IsDiggable (this BlockType type)
		{
			bool result;
			// This check runs first, so any type in the list below whose value is 30 or less still
			// returns false.
			if ((byte)type <= 30)
			{
				result = false;
			}
			else
			{
				switch (type)
				{
					#region Case
					case BlockType.Water:
					case BlockType.Brick:
					case BlockType.Leaves:
					case BlockType.Dirt:
					case BlockType.Gold:
					case BlockType.Grass:
					case BlockType.Iron:
					case BlockType.Gravel:
					case BlockType.Rock:
					case BlockType.Sand:
					case BlockType.Snow:
					case BlockType.Wood:
					case BlockType.Ore:
					case BlockType.DiamondOre:
					case BlockType.Explosive:
					case BlockType.BookCase:
					case BlockType.Chest:
					case BlockType.Torch:
					case BlockType.WoodDoor:
					case BlockType.Lantern:
					case BlockType.Painting:
					case BlockType.Ladder:
						result = true;
						break;
					// Within the values above 30, BedRock is the only type that returns false.
					// Both the listed types and the default return true.
					case BlockType.BedRock:
						result = false;
						break;
					default:
						result = true;
						break;
						#endregion
				}
			}
			return result;
		}
		/// <summary>
		/// Reports true only for the eight interactive types listed first. The explicit false list
		/// and the default case agree, so any new type is not pokeable unless it is added to the
		/// first group.
		/// </summary>
		public static bool IsPokeable (BlockType type)
		{
			bool result;
			switch (type)
			{
				#region Case
				case BlockType.Explosive:
				case BlockType.Chest:
				case BlockType.WorkBench:
				case BlockType.Torch:
				case BlockType.WoodDoor:
				case BlockType.Lantern:
				case BlockType.Painting:
				case BlockType.Ladder:
					result = true;
					break;
				case BlockType.None:
				case BlockType.Brick:
				case BlockType.Leaves:
				case BlockType.Dirt:
				case BlockType.Gold:
				case BlockType.Grass:
				case BlockType.Iron:
				case BlockType.Gravel:
				case BlockType.Rock:
				case BlockType.Sand:
				case BlockType.Snow:
				case BlockType.Wood:
				case BlockType.Ore:
				case BlockType.DiamondOre:
				case BlockType.BedRock:
					result = false;
					break;
				default:
					result = false;
					break;
					#endregion
			}
			return result;
		}
		/// <summary>
		/// Extension method that rejects None, Water and the thin or attached types: torch, door,
		/// lantern, painting and ladder. Every other type, including unlisted ones through the
		/// default case, returns true.
		/// </summary>
		public static bool IsCanAttachTo (this BlockType type)
		{
			bool result;
			switch (type)
			{
				#region Case
				case BlockType.None:
				case BlockType.Water:
				case BlockType.Torch:
				case BlockType.WoodDoor:
				case BlockType.Lantern:
				case BlockType.Painting:
				case BlockType.Ladder:
					result = false;
					break;
				case BlockType.Brick:
				case BlockType.Leaves:
				case BlockType.Dirt:
				case BlockType.Gold:
				case BlockType.Grass:
				case BlockType.Iron:
				case BlockType.Gravel:
				case BlockType.Rock:
				case BlockType.Sand:
				case BlockType.Snow:
				case BlockType.Wood:
				case BlockType.Ore:
				case BlockType.DiamondOre:
				case BlockType.Explosive:
				case BlockType.BedRock:
				case BlockType.Coal:
				case BlockType.BookCase:
				case BlockType.Chest:
				case BlockType.WorkBench:
					result = true;
					break;
				default:
					result = true;
					break;
					#endregion
			}
			return result;
		}
		/// <summary>
		/// First converts the block to a MaterialType through CraftingManager, then maps that
		/// material to a multiplier. X gives 0, G gives 0.1, W, T and C give 1.5, R gives 2, M
		/// gives 4, and any other material gives 1.
		/// </summary>
		public static float MaterialToToolDamageFactor(BlockType in_BlockType)
		{
			float result;
			switch (CraftingManager.ConvertItemToMaterial(in_BlockType))
			{
				case MaterialType.X:
				result = 0f;
				break;
				case MaterialType.M:
				result = 4f;
				break;
				case MaterialType.W:
				result = 1.5f;
				break;
				case MaterialType.R:
				result = 2f;
				break;
				case MaterialType.T:
				result = 1.5f;
				break;
				case MaterialType.G:
				result = 0.1f;
				break;
				case MaterialType.C:
				result = 1.5f;
				break;
				default:
				result = 1f;
				break;
			}
			return result;
		}
		/// <summary>
		/// Picks the texture for one face of a block. Grass, Wood, Chest and WorkBench vary by
		/// face, and every other type uses one texture for all six faces.
		/// </summary>
		public static BlockTexture GetTexture (BlockType blockType, BlockFaceDirection faceDir, BlockType blockAbove = BlockType.None)
		{
			BlockTexture result;
			switch (blockType)
			{
				#region Case
				case BlockType.Brick:
				result = BlockTexture.Brick;
				break;
				case BlockType.Dirt:
				result = BlockTexture.Dirt;
				break;
				case BlockType.Gold:
				result = BlockTexture.Gold;
				break;
				// Grass shows GrassSide on the four horizontal faces, Dirt on the bottom and
				// GrassTop on the top.
				case BlockType.Grass:
				{
					switch (faceDir)
					{
						case BlockFaceDirection.XDecreasing:
						case BlockFaceDirection.XIncreasing:
						case BlockFaceDirection.ZDecreasing:
						case BlockFaceDirection.ZIncreasing:
						result = BlockTexture.GrassSide;
						break;
						case BlockFaceDirection.YDecreasing:
						result = BlockTexture.Dirt;
						break;
						case BlockFaceDirection.YIncreasing:
						result = BlockTexture.GrassTop;
						break;
						// A face value outside the six directions falls back to Error for grass
						// and wood.
						default:
						result = BlockTexture.Error;
						break;
					}
				}
				break;
				case BlockType.Iron:
				result = BlockTexture.Iron;
				break;
				case BlockType.Leaves:
				result = BlockTexture.Leaves;
				break;
				case BlockType.Gravel:
				result = BlockTexture.Gravel;
				break;
				case BlockType.Rock:
				result = BlockTexture.Rock;
				break;
				case BlockType.Sand:
				result = BlockTexture.Sand;
				break;
				case BlockType.Snow:
				result = BlockTexture.Temp11;
				break;
				// Wood uses TreeSide on the sides and TreeTop on both the top and the bottom.
				case BlockType.Wood:
				{
					switch (faceDir)
					{
						case BlockFaceDirection.XDecreasing:
						case BlockFaceDirection.XIncreasing:
						case BlockFaceDirection.ZDecreasing:
						case BlockFaceDirection.ZIncreasing:
						result = BlockTexture.TreeSide;
						break;
						case BlockFaceDirection.YDecreasing:
						case BlockFaceDirection.YIncreasing:
						result = BlockTexture.TreeTop;
						break;
						default:
						result = BlockTexture.Error;
						break;
					}
				}
				break;
				case BlockType.Coal:
				result = BlockTexture.Coal;
				break;
				case BlockType.BookCase:
				result = BlockTexture.BookCase;
				break;
				case BlockType.Water:
				result = BlockTexture.Temp14;
				break;
				case BlockType.Window:
				result = BlockTexture.Gravel;
				break;
				case BlockType.CobbleStone:
				result = BlockTexture.CobbleStone;
				break;
				case BlockType.Grass1:
				result = BlockTexture.Grass1;
				break;
				case BlockType.Grass2:
				result = BlockTexture.Grass2;
				break;
				case BlockType.Grass3:
				result = BlockTexture.Grass3;
				break;
				case BlockType.Grass4:
				result = BlockTexture.Grass4;
				break;
				case BlockType.Grass5:
				result = BlockTexture.Grass5;
				break;
				case BlockType.Grass6:
				result = BlockTexture.Grass6;
				break;
				case BlockType.Grass7:
				result = BlockTexture.Grass7;
				break;
				case BlockType.Grass8:
				result = BlockTexture.Grass8;
				break;
				case BlockType.Flower1:
				result = BlockTexture.Flower1;
				break;
				case BlockType.Flower2:
				result = BlockTexture.Flower2;
				break;
				case BlockType.Mushroom:
				result = BlockTexture.Mushroom;
				break;
				case BlockType.ResurrectionStone:
				result = BlockTexture.ResurrectionStone;
				break;
				// Chests and workbenches share one pattern: the side texture on the four sides and
				// the bottom, and the top texture on the top. An unknown face falls back to Rock
				// here, not Error.
				case BlockType.Chest:
				{
					switch (faceDir)
					{
						case BlockFaceDirection.XDecreasing:
						case BlockFaceDirection.XIncreasing:
						case BlockFaceDirection.ZDecreasing:
						case BlockFaceDirection.ZIncreasing:
						result = BlockTexture.ChestSide;
						break;
						case BlockFaceDirection.YDecreasing:
						result = BlockTexture.ChestSide;
						break;
						case BlockFaceDirection.YIncreasing:
						result = BlockTexture.ChestTop;
						break;
						default:
						result = BlockTexture.Rock;
						break;
					}
				}
				break;
				case BlockType.WorkBench:
				{
					switch (faceDir)
					{
						case BlockFaceDirection.XDecreasing:
						case BlockFaceDirection.XIncreasing:
						case BlockFaceDirection.ZDecreasing:
						case BlockFaceDirection.ZIncreasing:
						result = BlockTexture.WorkBenchSide;
						break;
						case BlockFaceDirection.YDecreasing:
						result = BlockTexture.WorkBenchSide;
						break;
						case BlockFaceDirection.YIncreasing:
						result = BlockTexture.WorkBenchTop;
						break;
						default:
						result = BlockTexture.Rock;
						break;
					}
				}
				break;
				// Any block type without a case, including None, renders with the Error texture.
				default:
				result = BlockTexture.Error;
				break;
				#endregion
			}
			return result;
		}
		/// <summary>
		/// Overload for inventory items that maps each tool or material item to its Item_ texture.
		/// UpdateBook maps to Item_TestingBook, and any item without a case gets Error.
		/// </summary>
		public static BlockTexture GetTexture (ItemType itemType)
		{
			BlockTexture result;
			switch (itemType)
			{
				#region Case
				case ItemType.WoodPick:
				result = BlockTexture.Item_WoodPick;
				break;
				case ItemType.StonePick:
				result = BlockTexture.Item_StonePick;
				break;
				case ItemType.WoodAxe:
				result = BlockTexture.Item_WoodAxe;
				break;
				case ItemType.StoneAxe:
				result = BlockTexture.Item_StoneAxe;
				break;
				case ItemType.WoodShovel:
				result = BlockTexture.Item_WoodShovel;
				break;
				case ItemType.WoodRake:
				result = BlockTexture.Item_WoodRake;
				break;
				case ItemType.StoneShovel:
				result = BlockTexture.Item_StoneShovel;
				break;
				case ItemType.Plank:
				result = BlockTexture.Item_Plank;
				break;
				case ItemType.Camera:
				result = BlockTexture.Item_Camera;
				break;
				case ItemType.Paper:
				result = BlockTexture.Item_Paper;
				break;
				case ItemType.Stick:
				result = BlockTexture.Item_Stick;
				break;
				case ItemType.Painting:
				result = BlockTexture.Item_Painting;
				break;
				case ItemType.TutorialBook:
				result = BlockTexture.Item_TutorialBook;
				break;
				case ItemType.UpdateBook:
				result = BlockTexture.Item_TestingBook;
				break;
				default:
				result = BlockTexture.Error;
				break;
				#endregion
			}
			return result;
		}
	}
}
