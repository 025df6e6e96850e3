/*
 * Parameterless delegates that supply a float, bool or enum, and matching delegates that accept
 * such a value.
 */
namespace GameStateManagement
{
    public delegate float UpdateDataSetFloat();

    public delegate bool UpdateDataSetBool();

    public delegate System.Enum UpdateDataSetEnum();

    public delegate void ReturnDataSetFloat(float Val);

    public delegate void ReturnDataSetBool(bool Val);

    public delegate void ReturnDataSetEnum(System.Enum Val);
}
