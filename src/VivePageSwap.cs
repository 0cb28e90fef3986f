/*
 * Serializable pair linking an original prefab to its Vive counterpart.
 */
using UnityEngine;

[System.Serializable]
public class VivePageSwap 
{
    public GameObject originalPrefab;
    public GameObject vivePrefab;
}
