/*
 * Which way a left/right control was pressed.
 */
namespace GameStateManagement
{
    public enum ButtonPressDirection
    {
        LEFT,
        RIGHT
    }

}
