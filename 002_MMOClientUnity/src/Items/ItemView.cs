using UnityEngine;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A scene object that shows an Item.
    /// </summary>
    public class ItemView : MonoBehaviour
    {
        public Item Item
        {
            get;
            set;
        }
    }
}
