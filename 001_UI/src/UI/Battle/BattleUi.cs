/*
 * Battle screen. Start caps the frame rate at 60, shows the briefing, hides the respawn counter
 * and subscribes to the game's end, death and connect events, which OnDestroy unsubscribes. Death
 * shows a 10 second respawn timer, new players are passed to the team list, and the game end
 * spawns the final dialog under this object.
 */
using Core;
using System.Collections;
using MMO.Client.Unity;
using Reseption;
using System.Collections.Generic;
using MMO.Client.Unity.World.Rules;
using UnityEngine;
using UnityEngine.UI;


namespace UI.Battle
{
    public class BattleUi : MonoBehaviour
    {
        public GameFinalDlg m_finalDlgPref;
        public Button m_videorecordBtn;
        public Sprite m_recVideoSprite;
        public Transform m_fpsCounter;
        public Transform m_brifingDlg;
        public RespTimeDlg m_respTimeCounter;
        public BattleMenuDlg m_battleMenu;

        public TeamListDlg m_teamListDlg;
        /// <summary>
        /// Two indicator objects for the team list button: the first is shown while the list is
        /// open and the second while it is closed. At least two entries are needed.
        /// </summary>
        public Transform[] m_teamListStates;

        private int m_iGoldsForEveryplay;

        public void OnPressBrifingExit()
        {
            m_brifingDlg.gameObject.SetActive(false);
        }

        public void OnShowBattleMenu()
        {
            m_battleMenu.gameObject.SetActive(true);
        }

        public void OnShowCommandsInfoDlg()
        {
            // Toggles the team list on its current visibility and swaps which indicator is shown.
            if (!m_teamListDlg.gameObject.activeInHierarchy)
            {
                m_teamListStates[0].gameObject.SetActive(true);
                m_teamListStates[1].gameObject.SetActive(false);
                m_teamListDlg.Show(true);
            }
            else
            {
                m_teamListStates[0].gameObject.SetActive(false);
                m_teamListStates[1].gameObject.SetActive(true);
                m_teamListDlg.Show(false);
            }
        }

        public void OnPressVideorecordBtn()
        {
        }

        private IEnumerator AnimateRecBtn()
        {
            yield return null;
        }

        void Start()
        {
            UnityEngine.Application.targetFrameRate = 60;
            m_brifingDlg.gameObject.SetActive(true);
            m_respTimeCounter.gameObject.SetActive(false);
            Game.Instance.OnGameEndResult += OnGameEndResult;
            Game.Instance.OnLocalPlayerDeath += OnLocalPlayerDeath;
            Game.Instance.OnConnectPlayer += OnConnectPlayer;
        }

        private void OnLocalPlayerDeath()
        {
            m_respTimeCounter.gameObject.SetActive(true);
            m_respTimeCounter.ShowTimer(10);
        }

        void OnDestroy()
        {
            Game.Instance.OnConnectPlayer -= OnConnectPlayer;
            Game.Instance.OnLocalPlayerDeath -= OnLocalPlayerDeath;
            Game.Instance.OnGameEndResult -= OnGameEndResult;
        }

        private void OnConnectPlayer(Item item)
        {
            m_teamListDlg.OnConnectPlayer(item);
        }

        void Update()
        {
        }

        private void OnGameEndResult(int iWinnerTeam, List<PlayerInfo> arInfo)
        {
            var oFinal = Instantiate(m_finalDlgPref);
            // With worldPositionStays false, the dialog keeps the prefab's local layout under this
            // object.
            oFinal.transform.SetParent(transform, false);
            oFinal.Init(iWinnerTeam, arInfo);
        }
    }
}
