namespace NORTALOR.MATH
{
    /// <summary>
    /// utilities.MathHelperFast's engine name.
    /// </summary>
    public class MathHelperFast : utilities.MathHelperFast
    {
    }
}
