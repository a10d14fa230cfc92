using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one prefab. A copy that is inactive is free: nextFree wakes a free copy, or
/// makes a new one under parent when none is free; freeAll puts every copy away. It works before
/// Init too, as the recyclers Prefabs.Init skips are used without it.
/// </summary>
[Serializable]
public class ObjectRecycler
{
    public GameObject prefab;

    /// <summary>
    /// Where new copies are made; the root when empty.
    /// </summary>
    public Transform parent;

    [NonSerialized]
    private List<GameObject> items = new List<GameObject>();

    /// <summary>
    /// Forgets copies that are gone and puts the rest away.
    /// </summary>
    public void Init()
    {
        items.RemoveAll(item => item == null);
        freeAll();
    }

    public GameObject nextFree
    {
        get
        {
            foreach (GameObject item in items)
            {
                if (item != null && !item.activeSelf)
                {
                    item.SetActive(true);
                    return item;
                }
            }

            GameObject copy = (parent != null)
                ? UnityEngine.Object.Instantiate(prefab, parent)
                : UnityEngine.Object.Instantiate(prefab);
            copy.SetActive(true);
            items.Add(copy);
            return copy;
        }
    }

    public void freeAll()
    {
        foreach (GameObject item in items)
        {
            if (item != null)
            {
                item.SetActive(false);
            }
        }
    }
}
