namespace Craft_World.Save
{
    /// <summary>
    /// How a screenshot is kept: SharedAsPiece also hands it to the paintings.
    /// </summary>
    public enum GenerateScreenShotMode
    {
        /// <summary>
        /// Only member, so it is also the value of a default instance.
        /// </summary>
        SharedAsPiece
    }
}
