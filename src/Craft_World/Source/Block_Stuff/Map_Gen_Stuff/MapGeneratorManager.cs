/*
 * Holds one shared instance of each terrain generator in static fields, all created before any
 * field is first read, so callers pick a generator by field instead of constructing one.
 */
using Craft_World.WorldEngine.Generators;

namespace Craft_World.Source.Block_Stuff.Map_Gen_Stuff
{
    class MapGeneratorManager
    {
        public MapGeneratorManager(){}

        public static DebugGenerator DebugGen = new DebugGenerator();

        public static FlatGenerator FlatGen = new FlatGenerator();

        public static DualLayerTerrainWithMediumValleysForRivers LandscapeGen = new DualLayerTerrainWithMediumValleysForRivers();

        public static SimpleTerrainGenerator SimpleGen = new SimpleTerrainGenerator();

        public static AntModeGenerator AntModeGen = new AntModeGenerator();
    }
}
