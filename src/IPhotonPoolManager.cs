using UnityEngine;

/// <summary>
/// Keeps a pool of network-instantiated objects; clients that are not the master add the copies they receive.
/// </summary>
public interface IPhotonPoolManager
{
    void SlaveAddObjectToPool(GameObject obj, string poolname);
}
