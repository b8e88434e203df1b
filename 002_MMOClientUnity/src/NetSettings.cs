/*
 * Holds connection settings: per-instance application name, world name and server address, plus
 * static channel values shared by every connection. The static constructor sets three channels,
 * with diagnostics and operations both on channel 0. Peer copies ChannelCount when it is built.
 */
using System;

namespace MMO.Client.Unity
{
    //-------------------------------------------------
    [Serializable]
    public class NetSettings
    {
        public static byte ChannelCount
        {
            get;
            set;
        }
        public static byte DiagnosticsChannel
        {
            get;
            set;
        }
        public static byte OperationChannel
        {
            get;
            set;
        }
        public string ApplicationName
        {
            get;
            set;
        }
        public string WorldName
        {
            get;
            set;
        }
        public string ServerAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Runs before the first use of NetSettings, so Peer reads a ChannelCount of 3 unless other
        /// code has changed it.
        /// </summary>
        static NetSettings()
        {
            ChannelCount = 3;
            DiagnosticsChannel = 0;
            OperationChannel = 0;
        }
    }

}
