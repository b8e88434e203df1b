using UnityEngine;

namespace UI.MiniMap
{
    /// <summary>
    /// The minimap; it turns to the local player's team side.
    /// </summary>
    public class View : MonoBehaviour
    {
        public int Team { get; private set; }

        public void SetTeam(int iTeam)
        {
            Team = iTeam;
            transform.localRotation = Quaternion.Euler(0, 0, iTeam == 2 ? 180 : 0);
        }
    }

    /// <summary>
    /// The level's map bounds that the minimap shows.
    /// </summary>
    public class Map : MonoBehaviour
    {
    }
}
