// Stand-in for the Photon client's public types (ExitGames.Client.Photon): plain working replacement, not Photon's code.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Udp, Tcp
    }

    public enum DebugLevel
    {
        OFF, ERROR, WARNING, INFO, ALL
    }

    public enum StatusCode
    {
        /// <summary>
        /// Photon's client numbers these codes differently, with Connect as 1024 and Disconnect as
        /// 1025.
        /// </summary>
        Connect = 1,
        Disconnect = 2,
        ExceptionOnConnect = 3,
        TimeoutDisconnect = 4,
        DisconnectByServer = 5,
        DisconnectByServerUserLimit = 6,
        DisconnectByServerLogic = 7
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }
}
