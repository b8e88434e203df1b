namespace MMO.Client.Unity
{
    /// <summary>
    /// An item's state as the game server sends it; Idle and Destroyed are the same values as
    /// Activate and Deactivate.
    /// </summary>
    public enum EItemStates : byte
    {
        Activate = 0,
        Idle = Activate,
        Deactivate = 1,
        Destroyed = Deactivate
    }
}
