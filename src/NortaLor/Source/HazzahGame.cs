namespace NortaLor.Source
{
    /// <summary>
    /// PeldezaGame under its other name: its static members are reached through this class too.
    /// </summary>
    public class HazzahGame : PeldezaGame
    {
    }
}
