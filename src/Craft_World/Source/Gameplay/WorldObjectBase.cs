using System.IO;
using System.IO.IsolatedStorage;
using NORTALOR.MATH;
using NORTALOR.OUTPUT;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyExtensions = System.MyExtensions;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// Base for placed and held objects. Subclasses supply content, drawing, actions and their own
    /// save format.
    /// </summary>
    public abstract class WorldObjectBase
    {
        #region Constants

        /// <summary>
        /// Gets set to this value when this item can not degrade.
        /// </summary>
        public const float NonDegradingHP = -999;

        public const string ItemSaveDirectory = "Items";
        public const string ItemSaveExtension = ".itm";

        public const float StandardDiggingDamage = 2f;

        /// <summary>
        /// A standard uses time, four per second
        /// </summary>
        public const float StandardUsageSpeed = 1f;

        #endregion

        protected float BonusDamageMulti;
        protected float PenaltyDamageMulti;

        public BoundingBox Bounds;
        public bool CanLightPassThrough, CanPhysicsPassThrough;
        protected ComplexItemType ComplexType;
        public ItemDirection Direction;
        protected bool HasBeenLoaded;
        protected bool HasLoadedFromFile;
        protected long ID;
        public Vector3 ObjectSize;
        public Vector3 Position;
        public Region MyRegion;

        public BlockType TypeOfBlock;
        public ItemType TypeOfItem;
        public float BaseDegradationPerUse = 1f;
        /// <summary>
        /// Starts at the sentinel, so the setter drops every write until a subclass assigns this
        /// field directly.
        /// </summary>
        protected float internalDegradationHP = NonDegradingHP;


        public float DiggingDamage = StandardDiggingDamage;
        public float MaxDegradationHP = NonDegradingHP;
        protected float PrimaryUsageSpeed = StandardUsageSpeed;
        protected float SecondaryUsageSpeed = StandardUsageSpeed;

        /// <summary>
        /// Called externally to set the degradation HP, 
        /// checks to see if this item%s broken (empties the held hand item stack).
        /// </summary>
        public float DegradationHP
        {
            get { return internalDegradationHP; }
            protected set
            {
                // Items holding the sentinel never change HP through this setter; the tolerance is
                // 1e-05.
                if (System.Math.Abs(internalDegradationHP - NonDegradingHP) < 1e-05f)
                    return;

                internalDegradationHP = value;

                // The value is stored first. The stack emptied is whichever one EquipmentManager
                // holds in hand, so this assumes the object is the held item.
                if (value <= 0)
                    //Empty this stack - once this items hp reaches 0.
                    EquipmentManager.GET.HeldItemStack.EmptyThisStack();
            }
        }

        /// <summary>
        /// The directory where the folder containing this world
        /// is stored.
        /// </summary>
        public static string WorldItemSaveDirectory
        {
            get
            {
                // For example, a world named "MyWorld" gives "MyWorld/Items".
                return GameManager.GET.CurrentWorldSummary.GetCurrentWorldName + "/" + ItemSaveDirectory;
            }
        }

        /// <summary>
        /// Draws a fresh ID. The ID constructor keeps a given one instead.
        /// </summary>
        public WorldObjectBase()
        {
            ID = Inventory.Inventory.GET.GetNewID();
            CanLightPassThrough = true;
            CanPhysicsPassThrough = true;
        }

        public WorldObjectBase(long in_ID)
        {
            CanLightPassThrough = true;
            CanPhysicsPassThrough = true;
            ID = in_ID;
        }

        /// <summary>
        /// Unlike the other constructors, this one leaves both pass-through flags false. Types not
        /// listed below keep the default BlockType.
        /// </summary>
        public WorldObjectBase(Vector3 in_Pos, ItemType in_Type, ItemDirection in_Direction)
        {
            ID = Inventory.Inventory.GET.GetNewID();
            Position = in_Pos;
            TypeOfItem = in_Type;
            Direction = in_Direction;

            switch (in_Type)
            {
                case ItemType.Painting:
                    TypeOfBlock = BlockType.Painting;
                    break;
                case ItemType.Chest:
                    TypeOfBlock = BlockType.Chest;
                    break;
                case ItemType.WoodDoor:
                    TypeOfBlock = BlockType.WoodDoor;
                    break;
                case ItemType.Lantern:
                    TypeOfBlock = BlockType.Lantern;
                    break;
                case ItemType.Torch:
                    TypeOfBlock = BlockType.Torch;
                    break;
            }

            // A virtual call made before any derived constructor body runs, so fields a subclass
            // sets in its own constructor are not yet set here.
            AddToWorld(new Point3D(in_Pos));
        }

        public bool GetHasLoadedFromFile
        {
            get { return HasLoadedFromFile; }
        }

        /// <summary>
        /// Gets the time it takes for a primary action to happen, 1 = 250 miliseconds, 2 = 500ms, 4 = 1000ms.
        /// </summary>
        public float GetPrimaryUsageSpeed
        {
            get { return PrimaryUsageSpeed; }
        }

        /// <summary>
        /// Gets the time it takes for a secondary action to happen, 1 = 250 miliseconds, 2 = 500ms, 4 = 1000ms.
        /// </summary>
        public float GetSecondaryUsageSpeed
        {
            get { return SecondaryUsageSpeed; }
        }

        /// <summary>
        /// Gets the unique identifier of this item.
        /// </summary>
        public long GetID
        {
            get { return ID; }
        }

        /// <summary>
        /// Gets true if this item can degrade - it is off 0 hp.
        /// </summary>
        public bool GetIsBroken
        {
            get
            {
                // An exact match with the sentinel; items that never set a maximum are never
                // broken.
                if (MaxDegradationHP == NonDegradingHP)
                    return false;

                if (DegradationHP <= 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Used internally to determin if this item will be streamlined or heavily serialised.
        /// </summary>
        public bool GetIsComplex
        {
            get
            {
                switch (ComplexType)
                {
                    case ComplexItemType.SimpleEnum:
                        return false;

                    case ComplexItemType.ComplexObject:
                        return true;

                    default:
                        // Any ComplexType other than the two above throws.
                        throw new System.Exception("Object incorrectly or not initialised.");
                }
            }
        }

        /// <summary>
        /// Assigned during initilization or from loded in save data, loads the content for this item.
        /// should only load once.
        /// </summary>
        public abstract void LoadContent();

        /// <summary>
        /// Does the 3D rendering for this object. if needed.
        /// Initially used for drawing the doors.
        /// </summary>
        public abstract void Render(Region region);

        /// <summary>
        /// As WorldObjectBase's cannot be inited with out a
        /// world position, because they are serialized, this
        /// will initialise and do other setup stuff.
        /// </summary>
        public abstract void Poke();

        /// <summary>
        /// Called when this object is removed from the world
        /// i.e. when i right click a painting, this is called.
        /// </summary>
        /// <param name="in_Pos"></param>
        public abstract void RemoveFromWorld(Point3D in_Pos);

        /// <summary>
        /// Called when this item is added to the world, e.g
        /// a chest has been placed somewhere, it needs to do
        /// some setup.
        /// </summary>
        /// <param name="in_Pos"></param>
        public abstract void AddToWorld(Point3D in_Pos);

        /// <summary>
        /// Gets called when left clicking this item.
        /// uses the time from property "PrimaryUsageSpeed" to limit the use of this function
        /// </summary>
        /// <param name="in_Gametime"></param>
        public abstract void PrimaryAction(GameTime in_Gametime);

        /// <summary>
        /// Gets called when right clicking this item.
        /// uses the time from property "SecondaryUsageSpeed" to limit the use of this function
        /// </summary>
        /// <param name="in_Gametime"></param>
        public abstract void SecondaryAction(GameTime in_Gametime);

        /// <summary>
        /// Save this item to file.
        /// </summary>
        /// <param name="sw"></param>
        protected abstract void SaveItem(StreamWriter sw);

        /// <summary>
        /// Loads this item from a given file.
        /// </summary>
        /// <param name="sr"></param>
        protected abstract void LoadItem(StreamReader sr);

        /// <summary>
        /// take and save this object to file
        /// </summary>
        public void SaveToFile()
        {
            // The file is named by ID, for example ID 42 gives "42.itm" under
            // WorldItemSaveDirectory.
            g_SaveManager.GET.Save(SaveItem, GetID + ItemSaveExtension, WorldItemSaveDirectory, false);
        }

        /// <summary>
        /// Required to fill this object with save data.
        /// </summary>
        public void LoadFromFile()
        {
            g_SaveManager.GET.Load(LoadItem, GetID + ItemSaveExtension, WorldItemSaveDirectory + "/", true, false);
        }

        /// <summary>
        /// Loads this object from a specific file, and sets a new unique ID.
        /// </summary>
        /// <param name="in_NewID">The unique identifier to set for this object.</param>
        public void LoadFromFile(long in_NewID)
        {
            // The ID is replaced before loading, so the file read is the one named by the new ID,
            // and later saves use it too.
            ID = in_NewID;
            g_SaveManager.GET.Load(LoadItem, GetID + ItemSaveExtension, WorldItemSaveDirectory + "/", true, false);
        }

        public void DeleteSaveData()
        {
            try
            {
                using var userStore = IsolatedStorageFile.GetUserStoreForApplication();
                // A missing directory returns quietly. Any exception from the delete, such as a
                // missing file, is swallowed below.
                if (!userStore.DirectoryExists(WorldItemSaveDirectory))
                    return;
                userStore.DeleteFile(WorldItemSaveDirectory + "/" + GetID + ItemSaveExtension);
            }
            catch (System.Exception)
            {
                //Ignore the file unable to delete & file doesnt exist messages.
                return;
            }
        }
    }
}
