/*
 * Base view that forwards Unity's Start, Update, OnDestroy and OnCollisionEnter to overridable
 * hooks and ties the view to an Item. AttachTo unhooks any current item before hooking a new one.
 * Interactor events add and remove child InteractorView objects. OnDestroy runs OnEnd and then
 * detaches, so subclasses drop their event handlers.
 */
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using UnityEngine;

namespace LevelObjects
{
    public class ItemView : MMO.Client.Unity.Items.ItemView
    {
        /// <summary>
        /// Callbacks run after OnAttachItem and OnDetachItem respectively.
        /// </summary>
        public System.Action onAttachItem;
        public System.Action onDetachItem;
        void Start()
        {
            OnStart();
        }

        void Update()
        {
            OnUpdate();
        }

        void OnDestroy()
        {
            OnEnd();
            AttachTo(null);
        }

        void OnCollisionEnter(Collision col)
        {
            OnCollision(col);
        }

        public virtual float DestroyDelay{get { return 0; }}

        /// <summary>
        /// Any current item is detached first, even when the same item is attached again, so
        /// handlers are never added twice. Passing null only detaches.
        /// </summary>
        public void AttachTo(Item item)
        {
            if (Item != null)
            {
                Item.AddInteractor -= OnAddInteractor;
                Item.RemoveInteractor -= OnRemoveInteractor;
                OnDetachItem();
                if(onDetachItem != null) onDetachItem();
            }
            if (item != null)
            {
                Item = item;
                OnAttachItem();
                if (onAttachItem != null) onAttachItem();
                Item.AddInteractor += OnAddInteractor;
                Item.RemoveInteractor += OnRemoveInteractor;
            }
            else
            {
                Item = null;
            }
        }

        public virtual void HideFromRadar(bool bHide)
        {

        }

        protected virtual void OnAddInteractor(Item item, int interactorId, int iInstanceId)
        {
            Factory.Instance.InstanceInteractor(interactorId, iInstanceId, transform);
        }

        /// <summary>
        /// Scans direct children only and destroys every InteractorView whose InstanceId matches.
        /// Unity defers Destroy to the end of the frame, so the child count stays valid during the
        /// loop.
        /// </summary>
        protected virtual void OnRemoveInteractor(Item item, int iInstanceId)
        {
            int iCount = transform.childCount;
            for (int i = 0; i < iCount; i++)
            {
                var ints = transform.GetChild(i).GetComponent<InteractorView>();
                if (ints != null && ints.InstanceId == iInstanceId)
                {
                    Destroy(ints.gameObject);
                }
            }
        }

        protected virtual void OnAttachItem()
        {
        }

        protected virtual void OnDetachItem()
        {
        }

        protected virtual void OnCollision(Collision col)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnEnd()
        {
        }
    }
}
