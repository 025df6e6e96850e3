namespace NORTALOR.CONTROLLERS
{
    /// <summary>
    /// Pad buttons; each also has a desktop key (see g_Controller.IsPressed).
    /// </summary>
    public enum Button
    {
        A,
        B,
        /// <summary>
        /// Back and MenuRight both answer to Escape; Action and Enter both answer to pad A and
        /// Enter.
        /// </summary>
        Back,
        MenuRight,
        Action,
        Enter,
        DPadUp,
        DPadDown,
        DpadLeft,
        DpadRight,
        Left,
        Right,
        LeftShoulder,
        RightShoulder,
        LeftTrigger,
        RightTrigger,
    }
}
