// Stand-in for the mobile-services plug-in (game-service sign-in, achievements): plain working replacement, not the plug-in's code.
using System;

public enum UM_ConnectionState
{
    DISCONNECTED,
    CONNECTED
}

public class UM_Player
{
    public string PlayerId;
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;

    private UM_ConnectionState m_state = UM_ConnectionState.DISCONNECTED;
    private UM_Player m_player;

    public bool IsConnected
    {
        get { return m_state == UM_ConnectionState.CONNECTED; }
    }

    public UM_ConnectionState ConnectionSate
    {
        get { return m_state; }
    }

    public UM_Player Player
    {
        get { return m_player; }
    }

    // Signs in the local player named by STANDIN_PLAYER_ID (default "player1").
    public void Connect()
    {
        if (IsConnected)
            return;
        string id = Environment.GetEnvironmentVariable("STANDIN_PLAYER_ID");
        m_player = new UM_Player();
        m_player.PlayerId = string.IsNullOrEmpty(id) ? "player1" : id;
        m_state = UM_ConnectionState.CONNECTED;
        Console.WriteLine("[UM] player connected: " + m_player.PlayerId);
        if (OnPlayerConnected != null)
            OnPlayerConnected();
    }

    /// <summary>
    /// Only writes the id to the console. Nothing is kept or reported, unlike a real game service,
    /// which records the unlock for the player.
    /// </summary>
    public void UnlockAchievement(string id)
    {
        Console.WriteLine("[UM] achievement unlocked: " + id);
    }

    public void ShowAchievementsUI()
    {
        Console.WriteLine("[UM] achievements UI shown");
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public string currentAccount
    {
        get
        {
            UM_Player p = UM_GameServiceManager.Instance.Player;
            return p == null ? string.Empty : p.PlayerId + "@example.com";
        }
    }
}
