namespace MMO.Client.Unity
{
    public static class GameStates
    {
        /// <summary>
        /// Where NetGame stands with its game server.
        /// </summary>
        public enum GameState
        {
            Disconnected,
            WaitingForConnect,
            Connected,
            WorldEntered
        }
    }
}
