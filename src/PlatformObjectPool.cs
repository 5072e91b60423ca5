/*
 * Keeps reusable instances of orb and platform-block prefabs in per-kind lists, so spawning reuses
 * an inactive instance before instantiating a new one. Each GetInactive method scans its list for
 * the first object whose own active flag is off. Each Spawn method either moves and reactivates
 * that object, or instantiates the matching prefab, adds it to the list and activates it. Orbs
 * come in two variants, and the cached quality, kept current through the quality controller
 * subscription, decides whether the low-quality or normal prefab and list are used. Objects return
 * to circulation only when something else deactivates them, because nothing here deactivates or
 * removes them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformObjectPool : MonoBehaviour, IQualitySubscriber
{
    public GameObject healthOrb;
    public GameObject energyOrb;
    public GameObject bombOrb;
    public GameObject healthOrbLowQual;
    public GameObject energyOrbLowQual;
    public GameObject bombOrbLowQual;

    public GameObject blockAA;
    public GameObject blockAB;
    public GameObject blockBA;
    public GameObject blockBB;

    /// <summary>
    /// Lists only grow: an entry is added whenever a spawn finds no inactive object, and entries
    /// are never removed here.
    /// </summary>
    public List<GameObject> bombOrbPool = new List<GameObject>();
    public List<GameObject> healthOrbPool = new List<GameObject>();
    public List<GameObject> energyOrbPool = new List<GameObject>();

    /// <summary>
    /// Low-quality lists are filled only while quality is Low or Medium. Changing quality does not
    /// move existing instances, so objects in the other set stay in their list but are no longer
    /// handed out.
    /// </summary>
    public List<GameObject> bombOrbPoolLowQual = new List<GameObject>();
    public List<GameObject> healthOrbPoolLowQual = new List<GameObject>();
    public List<GameObject> energyOrbPoolLowQual = new List<GameObject>();

    public List<GameObject> blockAAPool = new List<GameObject>();
    public List<GameObject> blockABPool = new List<GameObject>();
    public List<GameObject> blockBAPool = new List<GameObject>();
    public List<GameObject> blockBBPool = new List<GameObject>();

    /// <summary>
    /// Low and Medium both select the low-quality orb variants, while High or any other value
    /// selects the normal ones.
    /// </summary>
    private Quality quality;

    void Awake()
    {
        // Subscribe returns the current quality, so the pool has a setting before any spawn in the
        // first frame.
        QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, gameObject));
    }

    private void OnEnable()
    {
        StartCoroutine(OnEnableAction());
    }

    private System.Collections.IEnumerator OnEnableAction()
    {
        // Re-reads the quality each time the component is enabled, after the current frame's
        // updates have run.
        yield return new WaitForEndOfFrame();
        QualityChanged(Singleton<QualityController>.Instance.GetQuality());
    }

    public GameObject GetInactiveHealthOrbObject()
    {
        // Linear scan returning the first inactive orb in the list for the current quality, or
        // null if the list is empty or every entry is active. activeSelf looks only at the
        // object's own flag, so an orb with its flag on under an inactive parent is not returned.
        if (quality == Quality.Low || quality == Quality.Medium)
        {
            foreach (GameObject temp in healthOrbPoolLowQual)
            {
                if (!temp.activeSelf) return temp;
            }
        }
        else
        {
            foreach (GameObject temp in healthOrbPool)
            {
                if (!temp.activeSelf) return temp;
            }
        }
            

        return null;
    }

    public GameObject GetInactiveEnergyOrbObject()
    {
        if (quality == Quality.Low || quality == Quality.Medium)
        {
            foreach (GameObject temp in energyOrbPoolLowQual)
            {
                if (!temp.activeSelf) return temp;
            }
        }
        else
        {
            foreach (GameObject temp in energyOrbPool)
            {
                if (!temp.activeSelf) return temp;
            }
        }
            

        return null;
    }

    public GameObject GetInactiveBombOrbObject()
    {
        if (quality == Quality.Low || quality == Quality.Medium)
        {
            foreach (GameObject temp in bombOrbPoolLowQual)
            {
                if (!temp.activeSelf) return temp;
            }
        }
        else
        {
            foreach (GameObject temp in bombOrbPool)
            {
                if (!temp.activeSelf) return temp;
            }
        }
            

        return null;
    }

    /// <summary>
    /// Blocks have no quality variants and use the same first-inactive scan, returning null when
    /// none is free.
    /// </summary>
    public GameObject GetInactiveBlockAAObject()
    {
        foreach (GameObject temp in blockAAPool)
        {
            if (!temp.activeSelf) return temp;
        }

        return null;
    }

    public GameObject GetInactiveBlockABObject()
    {
        foreach (GameObject temp in blockABPool)
        {
            if (!temp.activeSelf) return temp;
        }

        return null;
    }

    public GameObject GetInactiveBlockBAObject()
    {
        foreach (GameObject temp in blockBAPool)
        {
            if (!temp.activeSelf) return temp;
        }

        return null;
    }
    public GameObject GetInactiveBlockBBObject()
    {
        foreach (GameObject temp in blockBBPool)
        {
            if (!temp.activeSelf) return temp;
        }

        return null;
    }

    public void SpawnHealthOrbWithPosition(Vector3 newPosition)
    {
        // A null result means no free orb, so a new one is created and registered in the list for
        // the current quality.
        GameObject existing = GetInactiveHealthOrbObject();

        if (existing == null)
        {
            if (quality == Quality.Low || quality == Quality.Medium)
            {
                // New orbs get a 20 degree z rotation at creation.
                GameObject newOrb = (GameObject)Instantiate(healthOrbLowQual, newPosition, Quaternion.Euler(0, 0, 20));
                healthOrbPoolLowQual.Add(newOrb);
                newOrb.SetActive(true);
            }
            else
            {
                GameObject newOrb = (GameObject)Instantiate(healthOrb, newPosition, Quaternion.Euler(0, 0, 20));
                healthOrbPool.Add(newOrb);
                newOrb.SetActive(true);
            }

        }
        else
        {
            // Reused orbs only get a new position; their rotation and any other state left from
            // their last use are kept.
            existing.transform.position = newPosition;
            existing.SetActive(true);
        }
    }

    public void SpawnEnergyOrbWithPosition(Vector3 newPosition)
    {
        GameObject existing = GetInactiveEnergyOrbObject();

        if (existing == null)
        {
            if (quality == Quality.Low || quality == Quality.Medium)
            {
                GameObject newOrb = (GameObject)Instantiate(energyOrbLowQual, newPosition, Quaternion.Euler(0, 0, 20));
                energyOrbPoolLowQual.Add(newOrb);
                newOrb.SetActive(true);
            }
            else
            {
                GameObject newOrb = (GameObject)Instantiate(energyOrb, newPosition, Quaternion.Euler(0, 0, 20));
                energyOrbPool.Add(newOrb);
                newOrb.SetActive(true);
            }
        }
        else
        {
            existing.transform.position = newPosition;
            existing.SetActive(true);
        }
    }
    public void SpawnBombOrbWithPosition(Vector3 newPosition)
    {
        GameObject existing = GetInactiveBombOrbObject();

        if (existing == null)
        {
            if (quality == Quality.Low || quality == Quality.Medium)
            {
                GameObject newOrb = (GameObject)Instantiate(bombOrbLowQual, newPosition, Quaternion.Euler(0, 0, 20));
                bombOrbPoolLowQual.Add(newOrb);
                newOrb.SetActive(true);
            }
            else
            {
                GameObject newOrb = (GameObject)Instantiate(bombOrb, newPosition, Quaternion.Euler(0, 0, 20));
                bombOrbPool.Add(newOrb);
                newOrb.SetActive(true);
            }
           
        }
        else
        {
            existing.transform.position = newPosition;
            existing.SetActive(true);
        }
    }

    public GameObject SpawnBlockAAWithPosition(Vector3 newPosition)
    {
        GameObject existing = GetInactiveBlockAAObject();

        if (existing == null)
        {
            // All four block kinds share this one name.
            GameObject newBlock = (GameObject)Instantiate(blockAA, newPosition, Quaternion.Euler(0, 0, 0));
            newBlock.name = "PlatformBlock(Clone)";
            blockAAPool.Add(newBlock);
            newBlock.SetActive(true);
            // Block spawns return the new or reused instance, whereas orb spawns return nothing.
            return newBlock;
        }
        else
        {
            // Reused blocks are renamed as well, so the name is the same whether the block is new
            // or recycled.
            existing.name = "PlatformBlock(Clone)";
            existing.transform.position = newPosition;
            existing.SetActive(true);
            return existing;
        }
    }

    public GameObject SpawnBlockABWithPosition(Vector3 newPosition)
    {
        GameObject existing = GetInactiveBlockABObject();

        if (existing == null)
        {
            GameObject newBlock = (GameObject)Instantiate(blockAB, newPosition, Quaternion.Euler(0, 0, 0));
            blockABPool.Add(newBlock);
            newBlock.name = "PlatformBlock(Clone)";
            newBlock.SetActive(true);
            return newBlock;
        }
        else
        {
            existing.transform.position = newPosition;
            existing.name = "PlatformBlock(Clone)";
            existing.SetActive(true);
            return existing;
        }
    }

    public GameObject SpawnBlockBAWithPosition(Vector3 newPosition)
    {
        GameObject existing = GetInactiveBlockBAObject();

        if (existing == null)
        {
            GameObject newBlock = (GameObject)Instantiate(blockBA, newPosition, Quaternion.Euler(0, 0, 0));
            blockBAPool.Add(newBlock);
            newBlock.name = "PlatformBlock(Clone)";
            newBlock.SetActive(true);
            return newBlock;
        }
        else
        {
            existing.transform.position = newPosition;
            existing.name = "PlatformBlock(Clone)";
            existing.SetActive(true);
            return existing;
        }
    }

    public GameObject SpawnBlockBBWithPosition(Vector3 newPosition)
    {
        GameObject existing = GetInactiveBlockBBObject();

        if (existing == null)
        {
            GameObject newBlock = (GameObject)Instantiate(blockBB, newPosition, Quaternion.Euler(0, 0, 0));
            blockBBPool.Add(newBlock);
            newBlock.name = "PlatformBlock(Clone)";
            newBlock.SetActive(true);
            return newBlock;
        }
        else
        {
            existing.transform.position = newPosition;
            existing.name = "PlatformBlock(Clone)";
            existing.SetActive(true);
            return existing;
        }
    }

    public void QualityChanged(Quality quality)
    {
        // Only the stored value changes. Orbs that are already active keep their variant, and only
        // later spawns switch lists.
        if (this.quality != quality)
        {
            this.quality = quality;
        }
    }
}
