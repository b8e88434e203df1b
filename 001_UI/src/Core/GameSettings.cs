/*
 * Supplies the client's default network settings and applies the stored render quality and sound
 * choices from PlayerPrefs, using the public key strings declared here.
 */
using Core;
using ExitGames.Client.Photon;
using MMO.Common;
using System;
using UnityEngine;
using MMO.Client.Unity;

namespace Core
{
    public class GameSettings : NetSettings
    {
        public static readonly String PlayerPrefs_Region = "Op.Region";
        public static readonly String PlayerPrefs_RenderQuality = "Op.RenderQuality";
        public static readonly String PlayerPrefs_ControlId = "Op.ControlId";
        public static readonly String PlayerPrefs_Sound = "Op.Sound";

        public GameSettings()
            : base()
        {
            ApplicationName = "MMO";
            ServerAddress = "203.0.113.10:5040";
            WorldName = "Start";

        }

        public static void ApplyRenderQuality()
        {
            // A missing key falls back to quality level 0.
            int iLevel = PlayerPrefs.GetInt(PlayerPrefs_RenderQuality, 0);
            QualitySettings.SetQualityLevel(iLevel);
        }

        public static void ApplySound()
        {
            int iVal = PlayerPrefs.GetInt(PlayerPrefs_Sound, 0);
            // A stored 0, which is also the default when the key is unset, means sound on; any
            // other value mutes the AudioListener and pauses it.
            if (iVal == 0)
            {
                AudioListener.volume = 1;
                AudioListener.pause = false;
            }
            else
            {
                AudioListener.volume = 0;
                AudioListener.pause = true;
            }
        }
    }
}
