namespace DorteRen
{
    /// <summary>
    /// Test of an input event: return true when the input happened.
    /// </summary>
    public delegate bool OnTryInput();
}
