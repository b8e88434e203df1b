/*
 * Builds the horizontal vehicle-selection strip and drives purchases from it. Start creates one
 * VehicleListElement per shown vehicle record. Each Update picks the card whose pivot is nearest
 * world x = 0, switches between the start and buy buttons, and stores that card's id in
 * m_root.SelectedVehicle. Purchases go through the InAppBilling singleton. Its
 * OnTransactionComplite event sends the order to the server with TryBuyVehicle, and a successful
 * reply marks the card owned. While m_processingScreen is shown, Update does not reselect. Start
 * also replays store purchases for cards the server has not marked owned.
 */
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Common;
using Reseption;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class VehicleList : MonoBehaviour
    {
        public RectTransform m_content;
        public VehicleListElement m_elementPrefab;
        public SelectCharacterScreen m_root;
        public Button m_startBtn;
        public Button m_buyBtn;
        public Text m_tankPrice;
        public Transform m_processingScreen;
        public Material m_disableMat;
        public ScrollRect m_rect;

        private List<VehicleListElement> m_arList
            = new List<VehicleListElement>();
        /// <summary>
        /// Card chosen by Update. Start also points it at a card just before replaying that card's
        /// purchase, so the handler's product check matches.
        /// </summary>
        private VehicleListElement m_currentSelected;
        private AudioSource m_audio;
        private InAppBilling m_inapp;
        
        IEnumerator Start()
        {
            m_inapp = InAppBilling.Instance;
            // Subscribed before the loops below because ComplitePurchase raises this event while
            // the loops run.
            m_inapp.OnTransactionComplite += OnTransactionComplite;
            m_processingScreen.gameObject.SetActive(false);

            int iBuyedCount = 0;
            int iAllCount = 0;
            float fSize = 0f;
            // Last chosen id, defaulting to 2. Here it only decides which card to scroll to, and
            // Update soon overwrites it with the centred card.
            m_root.SelectedVehicle = PlayerPrefs.GetInt("selected", 2);

            VehicleListElement selectedElem = null;

            StaticData.Data db = StaticDb.Instance;

            #region random buy vehicles
            // This pass lists shown vehicles whose can_random_buy is not zero, plus vehicle 2. The
            // second pass skips vehicle 2 and can_random_buy 1, so the cards from this pass come
            // first in the strip.
            foreach (var d in db.vehicle)
            {
                if (d.Value.show_in_game.Value == 0)
                    continue;
                if (d.Value.can_random_buy.Value == 0 && d.Value.id.Value != 2)
                    continue;
                iAllCount++;

                VehicleListElement element = Instantiate(m_elementPrefab);
                // Passing false keeps the prefab's local values rather than its world position, so
                // the grid layout places the card.
                element.transform.SetParent(m_content, false);
                element.Init(d.Value, this);

                m_arList.Add(element);

                // Unowned on the server but reported bought by the store: m_currentSelected is set
                // before ComplitePurchase so OnTransactionComplite accepts the replayed
                // transaction and asks the server to grant the vehicle.
                if (element.IsActive == false)
                {
                    if (m_inapp.IsProductPurchased(d.Value.store_id.Value))
                    {
                        m_currentSelected = element;
                        m_inapp.ComplitePurchase(d.Value.store_id.Value);
                    }
                }
                else
                    iBuyedCount++;

                if (d.Value.id.Value == m_root.SelectedVehicle)
                {
                    selectedElem = element;
                }

                // Content width grows by one cell width per card; for example, 6 cards with
                // 250-wide cells give 1500.
                fSize += m_content.GetComponent<GridLayoutGroup>().cellSize.x;
            }
            #endregion

            #region not random buy vehicles
            foreach (var d in db.vehicle)
            {
                if (d.Value.show_in_game.Value == 0)
                    continue;
                if (d.Value.id.Value == 2)
                    continue;
                if (d.Value.can_random_buy.Value == 1)
                    continue;
                iAllCount++;

                VehicleListElement element = Instantiate(m_elementPrefab);
                element.transform.SetParent(m_content, false);
                element.Init(d.Value, this);

                m_arList.Add(element);

                if (element.IsActive == false)
                {
                    if (m_inapp.IsProductPurchased(d.Value.store_id.Value))
                    {
                        m_currentSelected = element;
                        m_inapp.ComplitePurchase(d.Value.store_id.Value);
                    }
                }
                else
                    iBuyedCount++;

                if (d.Value.id.Value == m_root.SelectedVehicle)
                {
                    selectedElem = element;
                }

                fSize += m_content.GetComponent<GridLayoutGroup>().cellSize.x;
            }
            #endregion

            // Counts owned cards among those listed. The checks are independent, so 20 owned
            // unlocks both the 10 and 20 achievements, and owning every listed card unlocks the
            // third.
            if (iBuyedCount >= 10)
            {
                SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("new_kollekcioner");
            }
            if (iBuyedCount >= 20)
            {
                SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("advanced_kollekcioner");
            }
            if (iBuyedCount >= iAllCount)
            {
                SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("best_kollekcioned");
            }

            m_content.GetComponent<RectTransform>().sizeDelta = new Vector2(fSize, m_content.GetComponent<RectTransform>().sizeDelta.y);

            // Shows the leading marker on the first card and the trailing marker on the last; at
            // least one card must have been created.
            m_arList[0].m_firstElement.gameObject.SetActive(true);
            m_arList[m_arList.Count - 1].m_endElement.gameObject.SetActive(true);

            m_audio = GetComponent<AudioSource>();

            // If a TryBuy has set the BeginTransaction flag since the last restore, the store is
            // asked to restore purchases and the flag is cleared.
            m_inapp.RestoreIfNeed();

            // The scroll position is set a frame later, after the cards added above have been
            // through layout.
            yield return null;

            if (selectedElem != null)
            {
                // Maps the card's sibling index onto 0..1 across the strip; with 5 cards, index 2
                // gives 2 / 4 = 0.5.
                m_rect.horizontalNormalizedPosition = selectedElem.transform.GetSiblingIndex() / (float)(m_content.childCount - 1);
            }
        }
        /// <summary>
        /// The billing singleton outlives this screen, so its handler must be removed or it keeps
        /// calling into the destroyed object.
        /// </summary>
        void OnDestroy()
        {
            m_inapp.OnTransactionComplite -= OnTransactionComplite;
        }

        /// <summary>
        /// Marks the first card with a matching record id as owned; an unknown id changes nothing.
        /// On its next run Update shows the start button for that card.
        /// </summary>
        public void SetActiveVehicle(int iId)
        {
            foreach (var v in m_arList)
            {
                if (v.Record.id.Value == iId)
                {
                    v.IsActive = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Buys the product of the card Update last chose; the outcome arrives through
        /// OnTransactionComplite.
        /// </summary>
        public void TryBuySelected()
        {
            m_buyBtn.gameObject.SetActive(false);
            VehicleListElement element = m_currentSelected;
            m_inapp.TryBuy(element.Record.store_id.Value);
        }

        

        /// <summary>
        /// Handles both live purchases and those replayed by Start. Showing the processing screen
        /// pauses Update's reselection until the server replies.
        /// </summary>
        void OnTransactionComplite(InAppTransaction transaction)
        {
            // Only a purchase of the current card's product buys it (a gold pack is not a vehicle).
            if (transaction.success && m_currentSelected != null && transaction.productId == m_currentSelected.Record.store_id.Value)
            {
                m_processingScreen.gameObject.SetActive(true);
                VehicleListElement element = m_currentSelected;
                
                // Sends the vehicle id with the store's order id and signature; the reply comes
                // back as a TryBuyVehicle.Handler.
                RcClient.Instance.Rc.TryBuyVehicle(element.Record.id.Value, transaction.orderId, transaction.signature,
                    string.Empty, (handler, retCode) =>
                        {
                            TryBuyVehicle.Handler h = handler as TryBuyVehicle.Handler;
                            if (h.Response.m_bSuccess)
                            {
                                // The card this purchase was for: replies to replayed purchases
                                // arrive after the current card has moved on.
                                element.IsActive = true;
                            }
                            // Hidden whatever the outcome, so a refused purchase also lets
                            // selection resume.
                            m_processingScreen.gameObject.SetActive(false);
                        });
            }
        }

        

        /// <summary>
        /// Picks the card whose pivot has the smallest absolute world x; strict comparison means
        /// ties keep the earlier card.
        /// </summary>
        void Update()
        {
            if (m_processingScreen.gameObject.activeInHierarchy)
                return;
            VehicleListElement element = null;

            foreach (var e in m_arList)
            {
                if (element == null)
                {
                    element = e;
                    continue;
                }

                if (Mathf.Abs(e.ViewPos.x) < Mathf.Abs(element.ViewPos.x))
                {
                    element = e;
                }
            }

            // The sound and the old card's shrink happen only on a real change, not when no card
            // was chosen before.
            if (m_currentSelected != element && m_currentSelected != null)
            {
                m_audio.Play();
                m_currentSelected.SetSelected(false);
            }

            m_currentSelected = element;

            m_currentSelected.SetSelected(true);

            // Both branches record the id, so an unowned card also becomes the selection; only the
            // buttons and price differ.
            if (m_currentSelected.IsActive)
            {
                m_root.SelectedVehicle = m_currentSelected.Record.id.Value;
                m_startBtn.gameObject.SetActive(true);
                m_buyBtn.gameObject.SetActive(false);
            }
            else
            {
                m_root.SelectedVehicle = m_currentSelected.Record.id.Value;
                m_startBtn.gameObject.SetActive(false);
                m_buyBtn.gameObject.SetActive(true);
                // GetPriceStr returns the store's localized price, or "Buy" when no product is
                // found.
                m_tankPrice.text = m_inapp.GetPriceStr(m_currentSelected.Record.store_id.Value.ToString());
            }
        }
    }
}
