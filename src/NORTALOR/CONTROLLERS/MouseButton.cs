/*
 * Names the two mouse buttons that the controller's mouse queries tell apart.
 */
namespace NORTALOR.CONTROLLERS
{
    public enum MouseButton
    {
        Left,
        Right,
    }
}
