namespace DorteRen
{
    /// <summary>
    /// What to do when an input event's test (OnTryInput) passes.
    /// </summary>
    public delegate void OnDoIfInput();
}
