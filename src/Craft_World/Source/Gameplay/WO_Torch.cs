/*
 * A placeable torch world object. All torches share two static models, and each render draws the
 * model rotated to the torch's facing and emits flame and smoke particles. Adding or removing a
 * torch queues its region for asynchronous relighting by block position. SaveItem writes the
 * position and then the direction as an int, and LoadItem reads them back in that same order
 * before rebuilding a unit bounding box. The parameterless constructor marks the torch
 * ComplexObject and sets its item and block types, while the ID constructor marks it SimpleEnum.
 */
namespace Craft_World.Source.Gameplay
{
    using NORTALOR.MATH;
    using NortaLor.Source;
    using System.IO;
    using NORTALOR.RENDERING_3D;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using Craft_World.Network;
    using Craft_World.WorldEngine;
    using NORTALOR.CONTENT;
    using NORTALOR.MANAGERS;
    using Craft_World.Cameras;
    using Craft_World.Inventory;

    public class WO_Torch : WorldObjectBase
    {
        /// <summary>
        /// Static, so one loaded copy serves every torch. Render uses MyModel, so LoadContent must
        /// run before the first Render.
        /// </summary>
        static Model MyModel;
		static Model MyModelSS;

        public WO_Torch()
            : base()
        {
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfItem = ItemType.Torch;
            TypeOfBlock = BlockType.Torch;
        }

        public WO_Torch(long in_ID)
            : base(in_ID)
        {
            ComplexType = ComplexItemType.SimpleEnum;
        }

        public WO_Torch(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, ItemType.Torch, in_Direction)
        {
            ComplexType = ComplexItemType.ComplexObject;
            ObjectSize = new Vector3(1, 1, 1);
            // A 1x1x1 box whose lowest corner is the given position.
            Bounds = new BoundingBox(in_Pos, in_Pos + ObjectSize);
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded)
                return;

            HasBeenLoaded = true;

            MyModel = g_ContentLoader.GameContent.Load<Model>("Models" + "\\" + "Items" + "\\" + "Torch");
			MyModelSS = g_ContentLoader.GameContent.Load<Model>("Models" + "\\" + "Items" + "\\" + "Copy of Torch");
		}
        
		public override void Render(Region in_Region)
		{
			// Centre of the block in X and Z, at its base height.
			Vector3 Position = (new Vector3(0.5f, 0.0f, 0.5f) + this.Position);
			float Offset = 0.0f;

			// Offset times pi is the Y rotation: E 0°, S 90°, W 180°, N 270°. INVALID leaves 0 and
			// draws like E.
			if (Direction == ItemDirection.N) { Offset = 3f / 2f; ; }
			if (Direction == ItemDirection.S) { Offset = 1f / 2f; ; }
			if (Direction == ItemDirection.E) { Offset = 0f / 2f; ; }
			if (Direction == ItemDirection.W) { Offset = 2f / 2f; ; }

			// Particle point: the block centre raised 0.65 and pushed 0.25 along the rotated X
			// axis. Facing W (pi), the vector (0.25,0,0) becomes about (-0.25,0,0).
			Vector3 TransformedRelativeTranslation = this.Position + new Vector3(0.5f, (0.35f + 0.3f), 0.5f) + Vector3.Transform(new Vector3(0.25f, 0.0f, 0.0f), Matrix.CreateRotationY(MathHelper.Pi * Offset));
			UniversalParticleManager.GET.AddParticle("PsFlames", TransformedRelativeTranslation);
			// Smoke starts 0.1 above the flames.
			UniversalParticleManager.GET.AddParticle("PsSmoke", TransformedRelativeTranslation + new Vector3(0.0f, 0.1f, 0.0f));
			((BasicEffect)MyModel.Meshes[0].Effects[0]).View = PeldezaGame.GameCamera.View;
			((BasicEffect)MyModel.Meshes[0].Effects[0]).World = Matrix.CreateRotationY(MathHelper.Pi * Offset) * Matrix.CreateTranslation(Position + Vector3.Transform(new Vector3(0.5f, 0.0f, 0.0f), Matrix.CreateRotationY(MathHelper.Pi * Offset)));
			((BasicEffect)MyModel.Meshes[0].Effects[0]).Projection = PeldezaGame.GameCamera.Projection;
			// Only the first mesh with its first effect is set up and drawn. Its world matrix
			// applies the same rotation and shifts 0.5 along the rotated X axis.
			MyModel.Meshes[0].Draw();
		}

        public override void PrimaryAction(GameTime in_GameTime)
        {
            
        }

        public override void SecondaryAction(GameTime in_GameTime)
        {
            // Digs with DiggingDamage through the player.
            LanraVan.Player.GET.DigBlock(DiggingDamage, in_GameTime);
        }

        public override void Poke()
        {
        }

        public override void AddToWorld(Point3D in_InPos)
        {
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
		}

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
        }

        /// <summary>
        /// Field order here must match LoadItem exactly.
        /// </summary>
        protected override void SaveItem(StreamWriter sw)
        {
            System.MyExtensions.WriteLine(Position, sw);
            System.MyExtensions.WriteLine((int)Direction, sw);
        }

        protected override void LoadItem(StreamReader sr)
        {
            Position = System.MyExtensions.Read(Vector3.Zero, sr);
            Direction = (ItemDirection)System.MyExtensions.Read(0, sr);
            // Same unit box that the positional constructor builds.
            Bounds = new BoundingBox(Position, Position + Vector3.One);
            HasLoadedFromFile = true;
        }
    }
}
