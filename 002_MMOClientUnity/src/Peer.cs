/*
 * Photon peer that takes its channel count from NetSettings, owns one OperationsManager built
 * around itself, and records whether it was built for Rc.
 */
using ExitGames.Client.Photon;

namespace MMO.Client.Unity
{
    //-----------------------------------------------------
    public class Peer : PhotonPeer
    {
        OperationsManager m_operationManager;
        public OperationsManager OpManager 
        {
            get 
            {
                return m_operationManager;
            }
        }



        public bool IsRc
        {
            get;
            private set;
        }



        //-----------------------------------------------------
        public Peer(IPhotonPeerListener listener, ConnectionProtocol protocolType, bool bToRc)
            : base(listener, protocolType)
        {
            // Set in the constructor, so the count is in place before Rc.Init calls Connect.
            ChannelCount = NetSettings.ChannelCount;
            m_operationManager = new OperationsManager(this);
            IsRc = bToRc;
        }
    }

}
