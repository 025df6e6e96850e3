namespace NORTALOR.MATH
{
    /// <summary>
    /// utilities.FastRandom's engine name.
    /// </summary>
    public class FastRandom : utilities.FastRandom
    {
        public FastRandom()
        {
        }

        public FastRandom(int in_Seed)
            : base(in_Seed)
        {
        }
    }
}
