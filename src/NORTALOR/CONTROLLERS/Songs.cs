namespace NORTALOR.CONTROLLERS
{
    /// <summary>
    /// The game's music tracks. Each name is a file Content/Music/NAME.ogg.
    /// </summary>
    public enum Songs
    {
        /// <summary>
        /// Renaming a value changes the file name it stands for.
        /// </summary>
        Song1,
        Song2,
        Song3,
        Song4,
    }
}
