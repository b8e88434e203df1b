using LevelObjects;
using MMO.Client.Unity;
using UnityEngine;
using Utils;
namespace Core
{
    /// <summary>
    /// Links a network item to its spawned scene object through Item.UserData.
    /// </summary>
    public class ItemUserData
    {
        public Transform m_unityObject;
    }
}
