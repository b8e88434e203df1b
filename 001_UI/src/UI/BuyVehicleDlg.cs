/*
 * Runs the box-shuffle vehicle purchase: the player starts a buy, the boxes shuffle while the
 * server answers, then the player picks a box and the bought vehicle appears under it. EState
 * moves to MIXED on the buy press, MIXED_SUCCESS on the server reply, WAIT_SELECT once
 * MixAnimation has seen that reply, and SELECTED on a pick; OnSelect ignores picks in every other
 * state. OnEnable resets the animator, buttons, effect and shown vehicle, and is reused after a
 * failed reply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;
using System.Collections.Generic;

namespace UI
{
    public class BuyVehicleDlg : MonoBehaviour
    {
        public SelectCharacterScreen m_root;
        public Button m_buyBtn;
        public Transform m_playBtn;
		public Animator m_boxAnimator;
		public Transform[] m_pivots;
		public Transform[] m_thimble;
		public Transform m_selectionEffect;

        public enum EState
        {
            START = 0,
            MIXED = 1,
            MIXED_SUCCESS = 2,
            WAIT_SELECT = 3,
            SELECTED = 4
        };
        private EState m_state;
        private LevelObjects.TankView m_view;
        private int m_vehicleId;
        private Transform m_effect;

        public void OnStartBuy()
        {
            m_buyBtn.gameObject.SetActive(false);
            m_playBtn.gameObject.SetActive(false);

            m_state = EState.MIXED;

            // Sends a vehicle buy with id -1 and empty order, signature and token strings; the
            // reply arrives in OpBuyVehicleResult.
            MMO.Client.Unity.Reseption.RcClient.Instance.Rc.TryBuyVehicle(-1, string.Empty, string.Empty, string.Empty, OpBuyVehicleResult);
			
			m_boxAnimator.SetTrigger("mix");
			StartCoroutine(MixAnimation());
        }

        /// <summary>
        /// iId is 1-based: 1 selects m_thimble[0] and m_pivots[0]. The same value goes to the
        /// animator, where OnEnable resets it to 0.
        /// </summary>
        public void OnSelect(int iId)
        {
            if (m_state != EState.WAIT_SELECT)
                return;

            m_state = EState.SELECTED;

            m_boxAnimator.SetInteger("select", iId);

            StartCoroutine(AnimateSelection(iId));
        }

        private IEnumerator AnimateSelection(int iId)
        {
			Transform thimble = m_thimble[iId - 1];
			if (m_selectionEffect != null)
			{
				// The effect is parented to the dialog and destroyed after 40 seconds or on the
				// next OnEnable, whichever comes first.
				m_effect = Instantiate(m_selectionEffect, thimble.position, thimble.rotation) as Transform;
				m_effect.localScale = new Vector3(6f, 6f, 6f);
				m_effect.parent = transform;
			    Object.Destroy(m_effect.gameObject, 40.0f);
			}
		
			// The vehicle is spawned under the chosen pivot 0.1 seconds after the pick, using the
			// id stored from the server reply; the play button appears 1 second later.
			yield return new WaitForSeconds(0.1f);
			Transform parent = m_pivots[iId - 1];
			m_view = LevelObjects.Factory.Instance.InstanceTankView(m_vehicleId, parent);
			m_view.transform.localScale = Vector3.one;
            m_view.EnableParticles(false);

            yield return new WaitForSeconds(1.0f);

            m_playBtn.gameObject.SetActive(true);
        }

		private IEnumerator MixAnimation()
		{
            // The shuffle plays for at least 2 seconds even if the server answers sooner; after
            // that the state is checked every frame.
            yield return new WaitForSeconds(2.0f);

            while (true)
            {
                yield return null;

				if (m_state == EState.MIXED_SUCCESS)
				{
					m_boxAnimator.SetTrigger("idle");
					// Selection is enabled one frame after the idle trigger is set.
					yield return null;
					m_state = EState.WAIT_SELECT;
					break;
				}
                
            }
			
			
		}
		
		public void OpBuyVehicleResult(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
		{
            // Ends the shuffle; a failure stops it and resets the dialog below.
            m_state = EState.MIXED_SUCCESS;

			TryBuyVehicle.Handler h = (handler as TryBuyVehicle.Handler);
			if (h.Response.m_bSuccess)
			{
				m_vehicleId = h.Response.m_iVehicleId;
				m_root.SelectedVehicle = m_vehicleId;
				
				m_root.m_vehicleList.SetActiveVehicle(m_vehicleId);
			}
			else
			{
				StopAllCoroutines();
				this.OnEnable();
			}
		}
		
		void OnEnable()
        {
            m_state = EState.START;
			m_boxAnimator.ResetTrigger("idle");
			m_boxAnimator.ResetTrigger("mix");
			m_boxAnimator.SetTrigger("idle");
            m_boxAnimator.SetInteger("select", 0);
            m_playBtn.gameObject.SetActive(false);
            m_buyBtn.gameObject.SetActive(true);
            
			if (m_effect != null)
			{
				Destroy(m_effect.gameObject);
			}
			
			m_effect = null;
			
			if (m_view != null)
			{
				GameObject.Destroy(m_view.gameObject);
			}
			
            m_view = null;
        }

        void Update()
        {
			if (m_view != null)
			{
				// Spins the shown vehicle about its local Y axis at 40 degrees per second, one
				// full turn every 9 seconds.
				m_view.transform.localRotation = m_view.transform.localRotation * Quaternion.Euler(0.0f, 40.0f * Time.deltaTime, 0.0f);
			}
        }
    }
}
