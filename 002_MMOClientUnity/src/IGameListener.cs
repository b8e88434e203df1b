/*
 * NetGame calls these callbacks. Connection changes come from peer status, and item and scene
 * object changes come from server events. For this client's own avatar, OnItemAdded comes before
 * OnSpawnLocalPlayer. OnGameEnd carries the winning team and the per-player results.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// What NetGame tells the game about the world the server sends.
    /// </summary>
    public interface IGameListener
    {
        void OnConnect(NetGame game);
        void OnDisconnect(NetGame game, StatusCode returnCode);
        void OnSpawnLocalPlayer(NetGame game, Item item, string strPrefabName, Vector3 pos);
        void OnItemAdded(NetGame game, Item item);
        void OnItemRemoved(NetGame game, Item item);
        void ShowKillInfo(NetGame game, string killer, string target);
        void OnSceneObjectAdded(World.Objects.SceneObjectWrapper so);
        void LogDebug(NetGame game, string message);
        void LogError(NetGame game, string message);
        void OnGameEnd(int iWinnerTeam, List<World.Rules.PlayerInfo> arPlayersInfo);
    }
}
