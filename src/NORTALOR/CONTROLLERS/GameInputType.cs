namespace NORTALOR.CONTROLLERS
{
    /// <summary>
    /// Game actions that several keys/buttons can give (see g_Controller.IsGameInputPressed).
    /// </summary>
    public enum GameInputType
    {
        /// <summary>
        /// Keyboard and pad both feed these; F12 has no pad button.
        /// </summary>
        MENU_UP,
        MENU_DOWN,
        MENU_LEFT,
        MENU_RIGHT,
        GameInput_PictureModeScreenshotkeydown,
    }
}
