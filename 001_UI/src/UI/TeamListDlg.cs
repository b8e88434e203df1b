/*
 * Shows the in-game team list. OnConnectPlayer creates a row per connected item and hands it both
 * team containers, and Show fades a CanvasGroup in or out in coroutine steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Rules;
using MMO.Client.Unity;
using Core;
using MMO.Client.Unity.Items;

namespace UI
{
    public class TeamListDlg : MonoBehaviour
    {
        public CanvasGroup m_group = null;
        public RectTransform m_myTeamList = null;
        public RectTransform m_enamyTeamList = null;
        public InGameTeamListElement m_elementPref = null;

        void Start()
        {
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// The row is not parented here. InGameTeamListElement moves itself into one of the two
        /// lists.
        /// </summary>
        public void OnConnectPlayer(Item item)
        {
            InGameTeamListElement element = Instantiate(m_elementPref);
            element.Init(item, m_myTeamList, m_enamyTeamList);
        }

        /// <summary>
        /// The object is activated first because coroutines cannot run on an inactive object.
        /// StopAllCoroutines cancels a fade already running so two fades do not fight.
        /// </summary>
        public void Show(bool bShow)
        {
            if (bShow)
            {                
                gameObject.SetActive(true);
            }
            StopAllCoroutines();
            StartCoroutine(AnimateShow(bShow));
        }

        /// <summary>
        /// Steps alpha by 0.1 every 0.05 s, so a fade from 0 takes about nine steps (roughly half a
        /// second) before snapping to 1. A fade-out stops near 0.1 and then deactivates the object.
        /// </summary>
        IEnumerator AnimateShow(bool bShow)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                if (bShow)
                {
                    m_group.alpha += 0.1f;
                    if (m_group.alpha >= 0.9f)
                        break;
                }
                else
                {
                    m_group.alpha -= 0.1f;
                    if (m_group.alpha <= 0.1f)
                        break;
                }                
            }

            if(bShow)
                m_group.alpha = 1.0f;
            else
                gameObject.SetActive(false);
        }

        void Update()
        {
            
        }
    }
}
