using UnityEngine;

/// <summary>
/// Finds scene objects by name for the scripts that need them, inactive ones included (panels are
/// often hidden right after lookup and shown later). It looks at every live object each time, so it
/// works from any Awake and for objects kept across scene loads.
/// </summary>
public class ReferenceManager : Singleton<ReferenceManager>
{
    /// <summary>
    /// Returns the object with this name, or null when there is none. When several share the name,
    /// an active one wins over an inactive one, then the most recently created: a newly loaded scene
    /// shadows older copies, and a duplicate persistent object that is about to be destroyed finds
    /// its own children instead of those of the kept one.
    /// </summary>
    public GameObject Find(string name)
    {
        GameObject inactive = null;
        GameObject[] objects = Resources.FindObjectsOfTypeAll<GameObject>();
        for (int i = objects.Length - 1; i >= 0; i--)
        {
            if (objects[i].name != name)
                continue;
            if (objects[i].activeInHierarchy)
                return objects[i];
            if (inactive == null)
                inactive = objects[i];
        }
        return inactive;
    }
}
