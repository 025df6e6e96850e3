/*
 * A placed lantern that draws one shared 3D model turned to its facing and adds flame and smoke
 * particles on every draw. Placing or removing it queues the region around its block for lighting
 * recalculation. It saves only its position and facing.
 */
using System;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Craft_World;
using Craft_World.Source.Gameplay;
using NORTALOR.MANAGERS;
using System.IO;
using Craft_World.Inventory;
using static Craft_World.Network.LightingManager;
using Craft_World.Network;
using NORTALOR.MATH;

namespace Craft_World.Source.Gameplay
{
    public class WO_Lantern : WorldObjectBase
    {
        /// <summary>
        /// Static, so all lanterns share one model. LoadContent must have run before the first
        /// Render.
        /// </summary>
        private static Model MyModel;

        public WO_Lantern() : base() { ComplexType = ComplexItemType.ComplexObject; TypeOfItem = ItemType.Lantern; TypeOfBlock = BlockType.Lantern; }

        public WO_Lantern(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, ItemType.Lantern, in_Direction)
        {
            ComplexType = ComplexItemType.ComplexObject;
            ObjectSize = new Vector3(1.0f, 1.0f, 1.0f);
            // The box spans one block from the placement position. LoadItem builds the same unit
            // box.
            Bounds = new Microsoft.Xna.Framework.BoundingBox(in_Pos, in_Pos + ObjectSize);
        }

        public override void LoadContent()
        {
            MyModel = NORTALOR.CONTENT.g_ContentLoader.GameContent.Load<Model>("Models\\Items\\Lantern");
        }

        public override void Render(Region in_Region)
        {
            // Centres the model horizontally in its block and lowers it a quarter block.
            Vector3 FinalPos = new Vector3(0.5f, -0.25f, 0.5f) + Position;
            float TempRotation = 0.0f;

            // Facing becomes a multiple of pi for a rotation about Y: E 0, S 0.5, W 1, N 1.5. Any
            // other direction keeps 0.
            if (Direction == ItemDirection.N) { TempRotation = 1.5f; }
            if (Direction == ItemDirection.S) { TempRotation = 0.5f; }
            if (Direction == ItemDirection.E) { TempRotation = 0f; }
            if (Direction == ItemDirection.W) { TempRotation = 1f; }

            // The flame point is the block centre at 0.65 height, pushed 0.25 outward along the
            // rotated X axis. Facing E gives Position + (0.75, 0.65, 0.5).
            Vector3 ParticlePos = Position + new Vector3(0.5f, 0.65f, 0.5f) + Vector3.Transform(new Vector3(0.25f, 0, 0), Matrix.CreateRotationY(MathHelper.Pi * TempRotation));
            // Particles are added each time Render runs, so emission follows the draw rate. Smoke
            // starts 0.1 above the flame.
            UniversalParticleManager.GET.AddParticle("PsFlames", ParticlePos);
            UniversalParticleManager.GET.AddParticle("PsSmoke", ParticlePos + new Vector3(0, 0.1f, 0));

            ((BasicEffect)MyModel.Meshes[0].Effects[0]).View = NortaLor.Source.PeldezaGame.GameCamera.View;
            ((BasicEffect)MyModel.Meshes[0].Effects[0]).World = Matrix.CreateRotationY(MathHelper.Pi * TempRotation) * Matrix.CreateTranslation(FinalPos);
            ((BasicEffect)MyModel.Meshes[0].Effects[0]).Projection = NortaLor.Source.PeldezaGame.GameCamera.Projection;
            // Only the first mesh is drawn, through its first effect treated as a BasicEffect and
            // given the game camera's view and projection.
            MyModel.Meshes[0].Draw();
        }

        public override void PrimaryAction(Microsoft.Xna.Framework.GameTime in_GameTime)
        {
        }

        public override void SecondaryAction(Microsoft.Xna.Framework.GameTime in_GameTime)
        {
        }

        public override void Poke()
        {
        }

        public override void AddToWorld(Point3D in_InPos)
        {
            // Queues the region holding this block for asynchronous lighting work, so light there
            // is recalculated with the lantern present. RemoveFromWorld does the same after
            // removal.
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
        }

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
        }

        protected override void SaveItem(StreamWriter sw)
        {
            System.MyExtensions.WriteLine(Position, sw);
            // Direction is stored as its integer enum value after the position. LoadItem reads the
            // two in this order and then rebuilds Bounds.
            System.MyExtensions.WriteLine((int)Direction, sw);
        }

        protected override void LoadItem(StreamReader sr)
        {
            Position = System.MyExtensions.Read(Vector3.Zero, sr);
            Direction = (ItemDirection)System.MyExtensions.Read(0, sr);
            Bounds = new Microsoft.Xna.Framework.BoundingBox(Position, Position + Vector3.One);
            HasLoadedFromFile = true;
        }
    }
}
