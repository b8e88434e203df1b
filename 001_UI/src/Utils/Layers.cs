/*
 * Depth-first helpers for layers in a Transform hierarchy. CollectLayersInfo records each object's
 * layer, one SetLayerReqursive overload applies a single layer to the whole tree, and the other
 * restores the recorded layers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Utils
{
    public class LayersInfo : Dictionary<Transform, int>
    {
    }

    public class Layers
    {
        public static void CollectLayersInfo(Transform obj, LayersInfo layersInfo)
        {
            layersInfo[obj] = obj.gameObject.layer;

            foreach (Transform child in obj)
            {
                CollectLayersInfo(child, layersInfo);
            }
        }

        public static void SetLayerReqursive(Transform obj, int iLayerId)
        {
            obj.gameObject.layer = iLayerId;

            foreach (Transform child in obj)
            {
                SetLayerReqursive(child, iLayerId);
            }
        }

        public static void SetLayerReqursive(Transform obj, LayersInfo layersInfo)
        {
            // Every transform in the tree must be in the snapshot, or the dictionary indexer
            // throws KeyNotFoundException.
            obj.gameObject.layer = layersInfo[obj];

            foreach (Transform child in obj)
            {
                SetLayerReqursive(child, layersInfo);
            }
        }

    }
}
