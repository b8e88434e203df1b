/*
 * Base class for a level's rules. On Start it registers itself as Game.Instance.Rules and calls
 * Init, and on destroy it clears that slot. Update forwards to the virtual OnUpdate for subclasses
 * such as DestroyBase. The player calls OnCreatePlayer to become LocalPlayer, and team changes
 * update the minimap and raise onChangeLocalPlayerTeam.
 */
using System;
using LevelObjects;
using UI.MiniMap;
using UnityEngine;
using Core;

namespace Rules
{
    public class GameRules : MonoBehaviour
    {
        public Player LocalPlayer { get; private set; }
        public View m_miniMap;
        public Canvas m_canvas;
        public Map m_map;

        public Map Map
        {
            get { return m_map; }
        }
        public View MiniMap
        {
            get { return m_miniMap; }
        }

        void Start()
        {
            Game.Instance.Rules = this;
            Init();
        }

        void OnDestroy()
        {
            Game.Instance.Rules = null;
        }

        void Update()
        {
            OnUpdate();
        }

        protected virtual void Init()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        public virtual void OnCreatePlayer(Player pl)
        {
            LocalPlayer = pl;
        }
        
        public Action onChangeLocalPlayerTeam;
        public virtual void OnCangePlayerTeam(Player pl, int iNewTeam)
        {
            MiniMap.SetTeam(iNewTeam);
            if (onChangeLocalPlayerTeam != null)
            {
                onChangeLocalPlayerTeam();
            }
        }
    }
}
