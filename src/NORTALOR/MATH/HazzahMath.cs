namespace NORTALOR.MATH
{
    /// <summary>
    /// PeldezaMath's other name.
    /// </summary>
    public class HazzahMath : PeldezaMath
    {
    }
}
