namespace MMO.Client.Unity.World.Rules
{
    /// <summary>
    /// One player's line of the battle results.
    /// </summary>
    public class PlayerInfo
    {
        public string name;

        public int team;

        public int kills;

        public int deaths;
    }
}
