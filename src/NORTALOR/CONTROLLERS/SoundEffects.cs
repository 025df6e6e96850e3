namespace NORTALOR.CONTROLLERS
{
    /// <summary>
    /// The game's sound effects. Each name is a file Content/Effects/NAME.wav; the splash screen loads the first ten.
    /// </summary>
    public enum SoundEffects
    {
        /// <summary>
        /// There are exactly ten values, so the splash screen's first ten are all of them.
        /// </summary>
        SelectSound,
        BtnConfirmLeft,
        UI_ONCLICK,
        PlaceBlock,
        BlockBreak,
        Dig_Dirt,
        Dig_Wood,
        Dig_Leaves,
        Step,
        Damage,
    }
}
