/*
 * Holds a storage path with its total and available sizes.
 */
using UnityEngine;


public class StorageInfo
{
    public string path;
    public float totoalSize;
    public float availableSize;
}
