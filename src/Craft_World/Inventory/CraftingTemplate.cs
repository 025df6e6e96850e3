/*
 * Describes one crafting recipe: a grid of materials, the crafting area it needs, and the item or
 * block it yields with a count. A recipe comes either from code through the first constructor or
 * from a text file read line by line. The file holds the result name, width, height, area name,
 * one string per grid row and then the yield. The order is fixed, because each read consumes the
 * next value.
 */
using System;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;
using NORTALOR.CONTROLLERS;
using System.IO;
using Microsoft.Xna.Framework.Input;
using NORTALOR.OUTPUT;
using Microsoft.Xna.Framework.GamerServices;

namespace Craft_World.Inventory
{
    public class CraftingTemplate
    {
        public MaterialType[,] MaterialTemplate;
        public Point Size = Point.Zero;
        public CraftingAreas RequiredArea;
        public BlockType ResultBlock;
        public ItemType ResultItem;
        public int Yield; 

        /// <summary>
        /// Leaves ResultBlock and ResultItem at their enum defaults and sets Yield to 1.
        /// </summary>
        public CraftingTemplate(MaterialType[,] in_Template, Point in_Size, CraftingAreas in_Area)
        {
            this.MaterialTemplate = in_Template;
            this.RequiredArea = in_Area;
            this.Size = in_Size;

            Yield = 1;
        }

        public CraftingTemplate(string in_FileName, string in_Directory)
        {
            // The path is plain string concatenation, so in_Directory must end with a separator.
            using (Stream stream = TitleContainer.OpenStream(in_Directory + in_FileName))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    LoadTemplateFromStream(sr);
                }
            }
        }

        protected void LoadTemplateFromStream(StreamReader sr)
        {
            string TempStringName = sr.ReadLine();

            bool HasSetResult = false;
            // Item names are tried first. Example: a name matching both ItemType.Painting and
            // BlockType.Painting ends with ResultItem = Painting and ResultBlock = Painting,
            // because the block loop below sees the item already set and keeps it.
            for (byte b = 0; b <= 250; b++)
            {
                ItemType IT = (ItemType)b;

                if (IT == ItemType.MAX_TYPES)
                {
                    break;
                }

                if (IT.ToString() == TempStringName)
                {
                    ResultItem = IT;
                    ResultBlock = BlockType.None;
                    HasSetResult = true;
                    break;
                }
            }

            for (int b = 0; b <= 255; b++)
            {
                BlockType IT = (BlockType)b;

                if (IT == BlockType.MAX_TYPES)
                {
                    break;
                }

                if (IT.ToString() == TempStringName)
                {
                    ResultBlock = IT;

                    // If an item of the same name was matched above, keep it; otherwise the result
                    // is a block carried as ItemType.Block.
                    if (ResultItem.ToString() == TempStringName)
                        break;

                    ResultItem = ItemType.Block;

                    HasSetResult = true;
                    break;
                }
            }

            // A name matching neither enum stops loading with an exception, so no recipe is built
            // with default results.
            if (HasSetResult == false)
                throw new Exception("Unknown crafting result of " + TempStringName + " is being loaded. Check template file.");

            Size.X = MyExtensions.Read(Int32.MaxValue, sr);
            Size.Y = MyExtensions.Read(Int32.MaxValue, sr);

            // The grid is indexed [x, y], column first, to match the loops below.
            MaterialTemplate = new MaterialType[Size.X, Size.Y];

            string LineString = sr.ReadLine();

            // Only the first three CraftingAreas values are tried; an unmatched line leaves
            // RequiredArea at its default.
            for (byte h = 0; h < 3; h++)
            {
                if (LineString == ((CraftingAreas)h).ToString())
                {
                    RequiredArea = (CraftingAreas)h;

                    break;
                }
            }

            string LineOfString = null;

            for (int y = 0; y < Size.Y; y++)
            {
                LineOfString = sr.ReadLine();

                for (int x = 0; x < Size.X; x++)
                {
                    // Each grid character is compared with the first letter of each material name
                    // and the first match wins, so materials sharing an initial resolve to the
                    // earlier one. Each row line must be at least Size.X characters long.
                    for (byte b = 0; b <= 13; b++)
                    {
                        MaterialType MT = (MaterialType)b;

                        if (MT == MaterialType.MAX_TYPES)
                        {
                            throw new Exception("Material type of " + MT + " unknown. Check for out of date craft template, typo in name or out of date building code in cafting manager.");
                        }

                        if (LineOfString[x] == MT.ToString()[0])
                        {
                            MaterialTemplate[x, y] = MT;
                            break;
                        }
                    }
                }
            }

            // Yield is read last, after all grid rows.
            Yield = MyExtensions.Read(Int32.MaxValue, sr);
        }
    }
}
