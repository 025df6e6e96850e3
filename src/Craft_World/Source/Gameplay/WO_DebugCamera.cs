/*
 * World object for a degrading camera item: primary use takes a photo through PhotoCameraManager
 * and secondary use leaves camera mode, each costing BaseDegradationPerUse. It renders nothing and
 * saves only its degradation HP.
 */
using System.IO;
using NORTALOR.MATH;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;
using MyExtensions = System.MyExtensions;

namespace Craft_World.Source.Gameplay
{
    public class WO_DebugCamera : WorldObjectBase
    {
        public WO_DebugCamera() : base()
        {
        }

        public WO_DebugCamera(long in_ID) : base(in_ID)
        {
            MaxDegradationHP = 100;
            // Assigned to the backing field because the DegradationHP setter ignores writes while
            // the field still holds NonDegradingHP, which it does until this line.
            internalDegradationHP = MaxDegradationHP;
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfItem = ItemType.DebugCamera;
            TypeOfBlock = BlockType.None;
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded)
                return;

            HasBeenLoaded = true;
        }

        public override void Render(Region in_Region)
        {
        }

        public override void PrimaryAction(GameTime in_GameTime)
        {
            // Subtracted before the photo is taken; reaching 0 makes the setter empty the held
            // item stack.
            DegradationHP -= BaseDegradationPerUse;

            PhotoCameraManager.GET.TryTakePhoto();
        }

        public override void SecondaryAction(GameTime in_GameTime)
        {
            if (GetIsBroken)
                return;

            DegradationHP -= BaseDegradationPerUse;
            PhotoCameraManager.GET.ExitCameraMode();
        }

        public override void Poke()
        {
        }

        public override void AddToWorld(Point3D in_InPos)
        {
        }

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            // Queues lighting recalculation for the region that contains the removed position.
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
        }

        protected override void SaveItem(StreamWriter sw)
        {
            // Writes only DegradationHP, so LoadItem must read exactly that one value back.
            MyExtensions.Write(DegradationHP, sw);
        }

        protected override void LoadItem(StreamReader sr)
        {
            DegradationHP = MyExtensions.Read(DegradationHP, sr);
            HasLoadedFromFile = true;
        }
    }
}
