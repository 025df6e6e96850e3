namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// Named by MapGeneratorManager only; nothing generates with it.
    /// </summary>
    public class FlatGenerator
    {
    }
}
