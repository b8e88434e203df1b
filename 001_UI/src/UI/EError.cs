namespace UI
{
    /// <summary>
    /// Why the start screen was shown again: the game service or the reception dropped.
    /// </summary>
    public enum EError
    {
        None,
        GC_DISCONNECT,
        PG_DISCONNECT
    }
}
