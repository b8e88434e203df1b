/*
 * One card of the vehicle strip. Init spawns a tank model under the pivot's parent and marks the
 * card owned if the server lists an item for that vehicle. Each LateUpdate spins owned models,
 * then moves the model between a small resting pose and an enlarged pose in front of the camera,
 * following the flag VehicleList sets through SetSelected.
 */
using LevelObjects;
using Reseption;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VehicleListElement : MonoBehaviour
    {
        public Transform m_viewPivot;
        public Button m_startBtn;
        public Transform m_firstElement;
        public Transform m_endElement;

        private TankView m_view;
        private bool m_bIsActive;
        private VehicleList m_owner;
        private bool m_bIsSelected;

        public bool IsActive
        {
            set { m_bIsActive = value; }
            get { return m_bIsActive; }
        }
        public Button StartBtn { get { return m_startBtn; } }
        /// <summary>
        /// World position of the pivot; VehicleList compares its x across cards to find the centred
        /// one.
        /// </summary>
        public Vector3 ViewPos
        {
            get
            {
                return m_viewPivot.position;
            }
        }

        public StaticData.vehicle Record { get; private set; }

        public void Init(StaticData.vehicle record, VehicleList owner)
        {
            m_owner = owner;
            Record = record;

            m_view = Factory.Instance.InstanceTankView(Record.id.Value, m_viewPivot.parent);
            m_view.EnableParticles(false);

            // Owned means at least one server item refers to this vehicle id. Without a match the
            // card stays unowned until IsActive is set.
            foreach (var item in RcClient.Instance.Rc.Items)
            {
                if (item.vehicle_id.Value == record.id.Value)
                {
                    m_bIsActive = true;
                    break;
                }
            }
        }

        public void SetSelected(bool bSelected)
        {
            m_bIsSelected = bSelected;
        }

        void Start()
        {
        }

        void LateUpdate()
        {
            if (m_view == null)
                return;
            // Owned models turn 35 degrees per second about their local y axis.
            if (m_bIsActive == true)
                m_view.transform.localRotation = m_view.transform.localRotation * Quaternion.Euler(0, 35 * Time.deltaTime, 0);
            if (m_bIsSelected == false)
            {
                m_view.transform.localScale = Vector3.Lerp(m_view.transform.localScale, new Vector3(70,70,70), Time.deltaTime * 20);
                m_view.transform.position = m_viewPivot.parent.position + new Vector3(0, -1, 0);   
            }
            else
            {
                // Growing to 120 uses factor 6, while shrinking back to 70 uses factor 20 and is
                // faster. The selected model is placed at a fixed offset from the main camera
                // rather than on its card.
                m_view.transform.localScale = Vector3.Lerp(m_view.transform.localScale, new Vector3(120, 120, 120), Time.deltaTime * 6);
                m_view.transform.position = Camera.main.transform.position + new Vector3(0, -2, 18);
            }
        }
    }
}
