/*
 * Builds level objects from prefabs loaded out of Resources by path, logging and returning null
 * when a path has no GameObject. Bullets and effects go through FromPool, which keeps one list per
 * prefab and reuses an instance whose InUse is false, or else instantiates a new one and gives it
 * an ObjectInPool if it lacks one. Tank views, interactors and objects named by path are
 * instantiated fresh each time. The single instance is created on first use, and its pools persist
 * until Cleanup destroys the idle entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace LevelObjects
{
    /// <summary>
    /// Makes level objects from the prefabs that Resources holds: "Vehicles/" + vehicle prefab,
    /// "Bullets/" + bullet name, "Interactors/" + interactor name, or a prefab by its name. Bullets
    /// and effects are pooled through ObjectInPool.
    /// </summary>
    public class Factory
    {
        static Factory s_instance;
        /// <summary>
        /// Keyed by the prefab; each list holds every instance ever made from that prefab, whether
        /// in use or idle.
        /// </summary>
        Dictionary<Object, List<ObjectInPool>> m_pools = new Dictionary<Object, List<ObjectInPool>>();

        public static Factory Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new Factory();
                }
                return s_instance;
            }
        }

        Transform Load(string strPath)
        {
            GameObject prefab = Resources.Load(strPath) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Factory: no prefab " + strPath);
                return null;
            }
            // Returning the Transform makes Object.Instantiate hand back the clone's Transform,
            // which the callers cast to.
            return prefab.transform;
        }

        ObjectInPool FromPool(Transform prefab, Vector3 vPos, Quaternion rot)
        {
            List<ObjectInPool> pool;
            // The first request for a prefab creates its list.
            if (!m_pools.TryGetValue(prefab, out pool))
            {
                pool = new List<ObjectInPool>();
                m_pools[prefab] = pool;
            }
            // Unity's overloaded == reports destroyed objects as null, for example after a scene
            // load, so those entries are dropped before an idle one is searched for.
            pool.RemoveAll(o => o == null);
            // Takes the first idle instance. When every instance is in use, a new one is
            // instantiated and added to the list.
            ObjectInPool obj = pool.Find(o => !o.InUse);
            if (obj == null)
            {
                Transform t = (Transform)Object.Instantiate(prefab, vPos, rot);
                obj = t.GetComponent<ObjectInPool>();
                // A prefab without ObjectInPool gets one added, so the pool can track whether the
                // instance is in use.
                if (obj == null)
                {
                    obj = t.gameObject.AddComponent<ObjectInPool>();
                }
                pool.Add(obj);
            }
            // Position and rotation are set for reused and new instances alike, before SetUse
            // activates the object and raises onAwake(true).
            obj.transform.position = vPos;
            obj.transform.rotation = rot;
            obj.SetUse();
            return obj;
        }

        public Transform InstanceBullet(int iDbId, Vector3 vPos)
        {
            // The path comes from the static bullet row's name. For example, a row named Shell
            // loads "Bullets/Shell".
            Transform prefab = Load("Bullets/" + StaticDb.Instance.bullet[iDbId].name.Value);
            return prefab == null ? null : FromPool(prefab, vPos, Quaternion.identity).transform;
        }

        public Transform InstanceObject(string strPrefab, Vector3 vPos)
        {
            Transform prefab = Load(strPrefab);
            // Not pooled: each call makes a new instance that the caller owns.
            return prefab == null ? null : (Transform)Object.Instantiate(prefab, vPos, Quaternion.identity);
        }

        public TankView InstanceTankView(int iVehicleId, Transform parent)
        {
            Transform prefab = Load("Vehicles/" + StaticDb.Instance.vehicle[iVehicleId].prefab.Value);
            if (prefab == null)
            {
                return null;
            }
            Transform view = (Transform)Object.Instantiate(prefab);
            // Passing false keeps the prefab's local position, rotation and scale under the new
            // parent instead of its world pose.
            view.SetParent(parent, false);
            return view.GetComponent<TankView>();
        }

        public InteractorView InstanceInteractor(int iInteractorId, int iInstanceId, Transform parent)
        {
            Transform prefab = Load("Interactors/" + StaticDb.Instance.interactor[iInteractorId].name.Value);
            if (prefab == null)
            {
                return null;
            }
            Transform t = (Transform)Object.Instantiate(prefab);
            t.SetParent(parent, false);
            InteractorView view = t.GetComponent<InteractorView>();
            // The view carries both the static interactor row id and the server's instance id.
            view.InteractorId = iInteractorId;
            view.InstanceId = iInstanceId;
            return view;
        }

        public ObjectInPool SpawnEffect(Transform prefab, Vector3 vPos, Quaternion rot, float fSeconds)
        {
            if (prefab == null)
            {
                return null;
            }
            ObjectInPool obj = FromPool(prefab, vPos, rot);
            // Schedules the return to the pool right away. A delay of zero or less, or an inactive
            // object, returns it at once.
            obj.SetNoUse(fSeconds);
            return obj;
        }

        /// <summary>
        /// Destroys the pooled objects that are not in use.
        /// </summary>
        public void Cleanup()
        {
            foreach (List<ObjectInPool> pool in m_pools.Values)
            {
                // Object.Destroy only takes effect at the end of the frame, so these objects are
                // not yet null on the next line. That is why RemoveAll also drops entries by
                // !InUse.
                foreach (ObjectInPool obj in pool.FindAll(o => o != null && !o.InUse))
                {
                    Object.Destroy(obj.gameObject);
                }
                pool.RemoveAll(o => o == null || !o.InUse);
            }
        }
    }

    /// <summary>
    /// Holder of the level's destructible scenery, made once per battle by Game.DestructibleEnvPool.
    /// </summary>
    public class DestructibleEnvPoolObj : MonoBehaviour
    {
    }
}
