/*
 * Shows or hides its object for a fixed team id whenever the local player's team changes. Start
 * waits frame by frame until the rules exist and then subscribes once; OnDestroy unsubscribes. The
 * enemy flag wins over the friend flag, and with neither set nothing changes. For example, with
 * team id 1 and the enemy flag set, a local team of 2 makes the object active.
 */
using System.Collections;
using Core;
using UnityEngine;

namespace Rules
{
    public class TeamVisibleChange : MonoBehaviour
    {
        public int m_iTeamId;
        public bool m_bVisibleIfFriend;
        public bool m_bVisibleIfEnamy;

        private IEnumerator Start()
        {
            while (true)
            {
                while (Game.Instance.Rules == null)
                {
                    yield return null;
                }
                Game.Instance.Rules.onChangeLocalPlayerTeam += OnChangeLocalPlayerTeam;
                break;
            }
        }

        public void OnDestroy()
        {
            if (Game.Instance.Rules != null)
            {
                Game.Instance.Rules.onChangeLocalPlayerTeam -= OnChangeLocalPlayerTeam;
            }
        }

        private void OnChangeLocalPlayerTeam()
        {
            if (m_bVisibleIfEnamy)
            {
                gameObject.SetActive(Game.Instance.Rules.LocalPlayer.Item.Team != m_iTeamId);
            }
            else if (m_bVisibleIfFriend)
            {
                gameObject.SetActive(Game.Instance.Rules.LocalPlayer.Item.Team == m_iTeamId);
            }
        }
    }
}
