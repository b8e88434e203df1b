/*
 * Shows the end-of-battle screen. Init compares the local player's team with the winning team to
 * choose the win or loss panel. It then instantiates one row from m_rowPref under m_list for each
 * PlayerInfo, showing the localized name, kills, deaths and team. Exit ends the game and loads
 * SelectCharacter.
 */
using System.Collections.Generic;
using MMO.Client.Unity.World.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The results of the battle: win or loss from the local team's side, a row a player, and
    /// leaving back to SelectCharacter.
    /// </summary>
    public class GameFinalDlg : MonoBehaviour
    {
        public Transform m_winState;
        public Transform m_loseState;
        public RectTransform m_list;
        public InGameTeamListElement m_rowPref;

        public void Init(int iWinnerTeam, List<PlayerInfo> arPlayers)
        {
            var rules = Core.Game.Instance.Rules;
            // Missing rules or a missing local player counts as a loss.
            bool bWin = rules != null && rules.LocalPlayer != null && rules.LocalPlayer.Item.Team == iWinnerTeam;
            m_winState.gameObject.SetActive(bWin);
            m_loseState.gameObject.SetActive(!bWin);
            foreach (PlayerInfo info in arPlayers)
            {
                // Rows are only added, so calling Init twice lists each player twice.
                InGameTeamListElement row = Instantiate(m_rowPref);
                row.transform.SetParent(m_list, false);
                row.m_name.text = Core.Game.Instance.LocalizeString(info.name);
                row.m_kills.text = info.kills.ToString();
                row.m_death.text = info.deaths.ToString();
                // The level column shows the player's team number.
                row.m_level.text = info.team.ToString();
            }
        }

        public void OnPressExit()
        {
            Core.Game.Instance.EndGame();
            Application.LoadLevel("SelectCharacter");
        }
    }
}
