namespace NORTALOR.CONTROLLERS
{
    public enum MouseButton
    {
        Left,
        Right,
        LeftButton = Left,
        LeftMouse = Left,
        LEFT = Left,
    }
}
