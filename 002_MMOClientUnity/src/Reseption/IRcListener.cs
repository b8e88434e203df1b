using ExitGames.Client.Photon;

namespace MMO.Client.Unity.Reseption
{
    public interface IRcListener
    {
        void OnConnect();
        void OnDisconnect(StatusCode returnCode);
        void OnLogining(int iAccountId, string strToken);
    }

    /// <summary>
    /// CONNECTED, DISCONNECTED and CONNECTING are the same values as the names Rc sets.
    /// </summary>
    public enum ERcConnectState
    {
        DISCONNECT = 0,
        DISCONNECTED = DISCONNECT,
        WAITING_FOR_CONNECT = 1,
        CONNECTING = WAITING_FOR_CONNECT,
        CONNECT = 2,
        CONNECTED = CONNECT
    }
}
