// Stand-in for the mobile-services plug-in (ads, share): accepts its calls and logs them, not the plug-in's code.
using System;
using UnityEngine;

public static class UM_AdManager
{
    public static void Init()
    {
        Console.WriteLine("[UM] ads init");
    }

    public static void LoadInterstitialAd()
    {
        Console.WriteLine("[UM] interstitial ad loaded");
    }
}

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        Console.WriteLine("[UM] share: " + caption + " " + message + (texture != null ? " (image)" : ""));
    }
}
