namespace NORTALOR.CONTROLLERS
{
    /// <summary>
    /// Number of fingers on the screen; on a desktop one finger is the left mouse button.
    /// </summary>
    public enum TouchCount
    {
        /// <summary>
        /// Starts at 1 so the value is the finger count; on a desktop IsScreenReleased ignores it.
        /// </summary>
        One = 1,
    }
}
