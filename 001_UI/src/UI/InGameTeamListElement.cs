/*
 * Shows one player's row in an in-game team list: the localized name, kills, deaths and level of
 * an AvatarItem. Init binds the row to an item, fills the texts at once and subscribes to the
 * item's change and destroy events and to the rules' local-team-change event. Each property change
 * redraws all four texts and moves the row under the own-team or enemy-team container by comparing
 * its team with the local player's. Destroying the item destroys the row, and OnDestroy removes
 * the handlers again.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;

namespace UI
{
    public class InGameTeamListElement : MonoBehaviour 
    {
        public Text m_name;
        public Text m_kills;
        public Text m_death;
        public Text m_level;

        /// <summary>
        /// Null until Init runs, so an OnEnable before Init returns early and leaves the texts as
        /// they are.
        /// </summary>
        private Item m_item = null;
        private RectTransform m_myTeamList = null;
        private RectTransform m_enamyTeamList = null;

        /// <summary>
        /// Called by Unity on every enable and directly from Init. Items that are not AvatarItem
        /// leave all texts unchanged.
        /// </summary>
        void OnEnable()
        {
            if (m_item == null)
                return;

            AvatarItem avatar = m_item as AvatarItem;
            if (avatar != null)
            {
                m_name.text = Core.Game.Instance.LocalizeString( m_item.Name);
                m_kills.text = avatar.KillsStats.ToString();
                m_death.text = avatar.DeathStats.ToString();
                m_level.text = Core.Game.Instance.Xp2LevelName(avatar.Xp);
            }
        }

        void OnDestroy()
        {
            if(Core.Game.Instance.Rules != null)
            {
                Core.Game.Instance.Rules.onChangeLocalPlayerTeam -= OnLocalPlayerChangeTeam;
            }

            if (m_item != null)
            {
                m_item.OnDestroy -= OnItemDestroy;
                m_item.PropertyChanged -= OnPropChanged;
            }
        }

        /// <summary>
        /// Init does not parent the row. It lands under a list only when OnPropChanged or
        /// OnLocalPlayerChangeTeam runs. The item must be non-null because it is dereferenced at
        /// once.
        /// </summary>
        public void Init(Item item, RectTransform myTeam, RectTransform enamyTeam)
        {
            m_item = item;
            m_item.OnDestroy += OnItemDestroy;
            m_item.PropertyChanged += OnPropChanged;

            m_myTeamList = myTeam;
            m_enamyTeamList = enamyTeam;

            OnEnable();

            // Rules is dereferenced without a check, so Init must run once the game rules exist.
            Core.Game.Instance.Rules.onChangeLocalPlayerTeam += OnLocalPlayerChangeTeam;
        }

        /// <summary>
        /// Ignores which property changed and redraws everything. SetParent with false keeps local
        /// layout values, so the target container's layout positions the row.
        /// </summary>
        private void OnPropChanged(Item item, string name, object val)
        {
            AvatarItem avatar = m_item as AvatarItem;

            m_name.text = Core.Game.Instance.LocalizeString(m_item.Name);
            m_kills.text = avatar.KillsStats.ToString();
            m_death.text = avatar.DeathStats.ToString();
            m_level.text = Core.Game.Instance.Xp2LevelName(avatar.Xp);

            // Until the local player and its item are known, the row stays where it is.
            if(Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item != null)
            {
                if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
                    transform.SetParent(m_myTeamList, false);
                else
                    transform.SetParent(m_enamyTeamList, false);
            }
        }

        private void OnLocalPlayerChangeTeam()
        {
            if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
                transform.SetParent(m_myTeamList, false);
            else
                transform.SetParent(m_enamyTeamList, false);
        }

        /// <summary>
        /// Clearing m_item first makes OnDestroy skip unsubscribing from the item that is being
        /// torn down.
        /// </summary>
        private void OnItemDestroy(Item item)
        {
            m_item = null;
            Destroy(gameObject);
        }
    }
}
