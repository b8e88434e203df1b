/*
 * Trigger on a shield child object. When a Bullet item from another team than the parent
 * ItemView's item enters, that bullet's Bullet component is destroyed.
 */
using UnityEngine;

namespace LevelObjects
{
    public class ShieldInteractorView : InteractorView 
    {
        private void OnTriggerEnter(Collider col)
        {
            var oBullet = col.GetComponent<Bullet>();
            if (oBullet!=null && oBullet.Item!=null)
            {
                var oItemView = transform.parent.GetComponent<ItemView>();
                if (oBullet.Item.Team != oItemView.Item.Team)
                {
                    Destroy(oBullet);
                }
            }
        }
    }
}
