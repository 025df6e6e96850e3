/*
 * Byte blast particle kinds; MAX_STATES equals three, their count.
 */
namespace NORTALOR.MANAGERS
{
    public enum EmittableBlastParticleTypes : byte
    {
        Fire,
        Smoke,
        Spark,
        MAX_STATES
    }
}
