/*
 * Wall painting world object that draws one shared model with a texture chosen per instance.
 * LoadContent fills the static model and texture list. Render reuses the model's first effect for
 * every painting, so each call sets texture, world, view and projection before drawing. The
 * picture index, position and direction are saved and restored in that order.
 */
using System.Collections.Generic;
using Craft_World.Cameras;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.WorldEngine;
using NORTALOR.CONTENT;
using NORTALOR.MATH;
using NortaLor.Source;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Craft_World.Source.Gameplay
{
	public class WO_Painting : WorldObjectBase
	{
		/// <summary>
		/// Shared by all paintings and indexed by MyPicture.
		/// </summary>
		public static List<Texture2D> PaintingTextures = new List<Texture2D>();
		static Model MyModel;

		public int MyPicture;
		
		public WO_Painting() { ComplexType = ComplexItemType.ComplexObject; TypeOfItem = ItemType.Painting; TypeOfBlock = BlockType.Painting; }
		
		public WO_Painting(Vector3 in_Pos, ItemDirection in_Direction) : base(in_Pos, ItemType.Painting, in_Direction)
		{
			ComplexType = ComplexItemType.ComplexObject;
			this.ObjectSize = new Vector3(1, 1, 1);
			this.Bounds = new BoundingBox(in_Pos, in_Pos + ObjectSize);
			
			// GetPaintingID pre-increments, so the first painting placed gets 1.
			MyPicture = Settings.GetPaintingID;
		}
		
		public override void LoadContent()
		{
			if (HasBeenLoaded)
			{
				return;
			}

			MyModel = g_ContentLoader.GameContent.Load<Model>("Models\\Items\\Painting");

			// Each load that gets past the HasBeenLoaded check appends another entry to the shared
			// list.
			PaintingTextures.Add(g_ContentLoader.GameContent.Load<Texture2D>("Textures\\Painting1"));
		

			HasBeenLoaded = true;
		}

		public override void Render(Region in_Region)
		{
			// An out-of-range index falls back to the first texture. Example: with one texture
			// loaded, Count is 1, so MyPicture = 1 fails 1 > 1 and index 0 is drawn.
			if (PaintingTextures.Count > MyPicture)
			{
				((BasicEffect)MyModel.Meshes[0].Effects[0]).Texture = PaintingTextures[MyPicture];
			}
			else
			{
				((BasicEffect)MyModel.Meshes[0].Effects[0]).Texture = PaintingTextures[0];
			}

			// Each direction rotates the model about Y and places it from the block's corner
			// Position; the 0.46 or 0.54 offset moves it slightly off the block centre along the
			// axis it faces.
			if (Direction == ItemDirection.W)
			{
				((BasicEffect)MyModel.Meshes[0].Effects[0]).World = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(new Vector3(0.54f, .5f, .5f) + Position);
			}

			if (Direction == ItemDirection.S)
			{
				((BasicEffect)MyModel.Meshes[0].Effects[0]).World = Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(new Vector3(0.5f, .5f, 0.54f) + Position);
				
			}

			if (Direction == ItemDirection.E)
			{
				((BasicEffect)MyModel.Meshes[0].Effects[0]).World = Matrix.CreateTranslation(new Vector3(0.46f, 0.5f, .5f) + Position);
			}

			if (Direction == ItemDirection.N)
			{
				((BasicEffect)MyModel.Meshes[0].Effects[0]).World = Matrix.CreateRotationY(MathHelper.PiOver2 + MathHelper.Pi) * Matrix.CreateTranslation(new Vector3(0.5f, .5f, 0.46f) + Position);
			}

			((BasicEffect)MyModel.Meshes[0].Effects[0]).View = PeldezaGame.GameCamera.View;
			((BasicEffect)MyModel.Meshes[0].Effects[0]).Projection = PeldezaGame.GameCamera.Projection;

			// The effect is shared, so these settings stay on it until the next painting's Render
			// overwrites them.
			MyModel.Meshes[0].Draw();
		}

		public override void AddToWorld(Point3D in_InPos)
		{
		}

		public override void RemoveFromWorld(Point3D in_InPos)
		{
			// Queues lighting recomputation for the region holding the removed block's position.
			LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
		}

		public override void PrimaryAction(GameTime in_GameTime)
		{
		}

		public override void SecondaryAction(GameTime in_GameTime)
		{
		}

		public override void Poke()
		{
		}

		protected override void SaveItem(System.IO.StreamWriter sw)
		{
			// LoadItem reads these three values back in this same order.
			System.MyExtensions.WriteLine(MyPicture, sw);
			System.MyExtensions.WriteLine(Position, sw);
			System.MyExtensions.WriteLine((int)Direction, sw);
		}

		protected override void LoadItem(System.IO.StreamReader sr)
		{
			MyPicture = System.MyExtensions.Read(MyPicture, sr);
			Position = System.MyExtensions.Read(Vector3.Zero, sr);
			Direction = (ItemDirection)System.MyExtensions.Read(0, sr);
			// Rebuilds a unit box, matching the ObjectSize set by the placing constructor.
			Bounds = new BoundingBox(Position, Position + Vector3.One);
			HasLoadedFromFile = true;
		}
	}
}
