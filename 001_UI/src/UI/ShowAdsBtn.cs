/*
 * Blinking button that plays a rewarded video ad and reports a finished view to the server. Token
 * comes from SelectCharacterScreen.WaitAds, and a finished video sends it with a finish request. A
 * successful reply stores the granted gold in Core.Game.Instance.Gift, which the select screen and
 * RewardDlg then show and claim.
 */
using UnityEngine;
using System.Collections;
using UI;
using MMO.Client.Unity.Operations;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class ShowAdsBtn : MonoBehaviour
    {
        public Sprite m_animSprite;
        private Sprite m_defSprite = null;
        public string Token { get; set; }

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnAddWatchRevardedVideo);
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Coroutines stop when the object is disabled, so the blink restarts on each enable.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(AnimateBtn());
        }

        private IEnumerator AnimateBtn()
        {
            Image im = GetComponent<Image>();
            // The look before the first blink, kept so an enable during the blink keeps it.
            if (m_defSprite == null)
                m_defSprite = im.sprite;
            Sprite def = m_defSprite;

            while (true)
            {
                // Swaps between the default and animated sprites every 0.5 seconds, one full blink
                // each second.
                yield return new WaitForSeconds(0.5f);

                im.sprite = m_animSprite;

                yield return new WaitForSeconds(0.5f);

                im.sprite = def;
            }
        }

        private bool m_bPressed = false;
        /// <summary>
        /// The finish request goes to the server once the video has been watched to the end.
        /// </summary>
        public void OnAddWatchRevardedVideo()
        {
            // When ads are unsupported or not ready, the press does nothing.
            if (UnityEngine.Advertisements.Advertisement.isSupported)
            {
                if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
                {
                    UnityEngine.Advertisements.ShowOptions opts = new UnityEngine.Advertisements.ShowOptions();
                    opts.resultCallback = delegate(UnityEngine.Advertisements.ShowResult sr)
                    {
                        // Only a fully watched video is reported and hides the button here.
                        if (sr == UnityEngine.Advertisements.ShowResult.Finished)
                        {
                            Cl2Rc_FinishRevardedAds.SendRequest(MMO.Client.Unity.Reseption.RcClient.Instance.Rc, Token, Rc_OnFinishRevardedAds);
                            this.gameObject.SetActive(false);
                        }
                    };

                    UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", opts);
                }
            }
        }


        private static int s_iAdsShowCounter = 0;
        private void Rc_OnFinishRevardedAds(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet ret)
        {
            // The button is hidden again on reply, whether or not the server reports success.
            this.gameObject.SetActive(false);

            Cl2Rc_FinishRevardedAds.Handler h = handler as Cl2Rc_FinishRevardedAds.Handler;
            if (h.Response.m_bSuccess == true)
            {
                UnityEngine.Debug.Log("Gift gold:" + h.Response.m_iGolds.ToString());

                // A Gift above zero makes SelectCharacterScreen show the gift button on its next
                // Update.
                Core.Game.Instance.Gift = h.Response.m_iGolds;
            }
        }
    }
}
