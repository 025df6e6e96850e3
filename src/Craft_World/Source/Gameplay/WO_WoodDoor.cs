/*
 * Represents a placed wooden door that occupies a 1 x 2 x 1 box and blocks physics. Every door
 * draws one shared model, turned by the door's direction. Removing a door queues its region for
 * relighting. Only the position and the direction are saved and loaded.
 */
using System.IO;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.WorldEngine;
using Craft_World.Cameras;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaLor.Source;
using NORTALOR.MATH;
using MyExtensions = System.MyExtensions;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// A two block high wooden door that blocks the way.
    /// </summary>
    public class WO_WoodDoor : WorldObjectBase
    {
        /// <summary>
        /// The model is static and shared by every door. Render uses it, so LoadContent must have
        /// run before the first draw.
        /// </summary>
        static Model MyModel;

        public WO_WoodDoor()
            : base()
        {
            BuildDoor();
        }

        public WO_WoodDoor(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, ItemType.WoodDoor, in_Direction)
        {
            BuildDoor();
        }

        private void BuildDoor()
        {
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfBlock = BlockType.WoodDoor;
            TypeOfItem = ItemType.WoodDoor;

            CanPhysicsPassThrough = false;
            ObjectSize = new Vector3(1, 2, 1);
            // Bounds is derived from Position, so it has to be rebuilt whenever Position changes,
            // as LoadItem does.
            Bounds = new BoundingBox(Position, Position + ObjectSize);
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded == true) { return; }
            HasBeenLoaded = true;

            MyModel = NORTALOR.CONTENT.g_ContentLoader.GameContent.Load<Model>("Models\\Items\\WoodDoor");
        }

        /// <summary>
        /// Stands the door in its cell, turned to face the way it was placed.
        /// </summary>
        public override void Render(Region in_Region)
        {
            // N and S turn the model a quarter turn, while E and W leave it unturned.
            float Rotation = (Direction == ItemDirection.N || Direction == ItemDirection.S) ? MathHelper.PiOver2 : 0f;

            BasicEffect Effect = (BasicEffect)MyModel.Meshes[0].Effects[0];
            // The model is rotated about its own origin, and that origin is then placed at
            // Position + 0.5 on X and Z, the middle of the cell's floor.
            Effect.World = Matrix.CreateRotationY(Rotation) * Matrix.CreateTranslation(Position + new Vector3(0.5f, 0f, 0.5f));
            // The current camera matrices are written into the model's shared effect just before
            // each door draws.
            Effect.View = PeldezaGame.GameCamera.View;
            Effect.Projection = PeldezaGame.GameCamera.Projection;
            MyModel.Meshes[0].Draw();
        }

        public override void PrimaryAction(GameTime in_GameTime)
        {
            return;
        }

        public override void SecondaryAction(GameTime in_GameTime)
        {
            return;
        }

        public override void Poke()
        {
            return;
        }

        public override void AddToWorld(Point3D in_InPos)
        {
            return;
        }

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            // Only removal has a world effect: the region holding the block position is queued for
            // lighting processing.
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
        }

        protected override void SaveItem(StreamWriter sw)
        {
            // LoadItem reads these back in the same order, Position then Direction as an int, so
            // the two methods must change together.
            MyExtensions.WriteLine(Position, sw);
            MyExtensions.WriteLine((int)Direction, sw);
        }

        protected override void LoadItem(StreamReader sr)
        {
            Position = MyExtensions.Read(Vector3.Zero, sr);
            Direction = (ItemDirection)MyExtensions.Read(0, sr);
            Bounds = new BoundingBox(Position, Position + ObjectSize);
            // The bounds are rebuilt from the loaded position before the object is marked as
            // loaded from file.
            HasLoadedFromFile = true;
        }
    }
}
