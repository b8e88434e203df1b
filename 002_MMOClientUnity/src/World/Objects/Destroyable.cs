using System.Collections.Generic;
using UnityEngine;

namespace MMO.Client.Unity.World.Objects
{
    /// <summary>
    /// A scene object with hp (a base). m_iId is the game server's scene object id; NetGame sets
    /// hp and hpMax from its SCENE_OBJECT events.
    /// </summary>
    public class Destroyable : MonoBehaviour
    {
        static List<Destroyable> s_all = new List<Destroyable>();

        public int m_iId;
        public int hp;
        public int hpMax;

        public static Destroyable Find(int iId)
        {
            return s_all.Find(d => d.m_iId == iId);
        }

        void Awake()
        {
            s_all.Add(this);
        }

        void OnDestroy()
        {
            s_all.Remove(this);
        }
    }
}
