/*
 * Holds the catalog of unlockables both as an array and as a dictionary keyed by id. PopulateData
 * assigns the array and then rebuilds the dictionary from it. The category and id lookups below
 * scan the array, not the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

[CreateAssetMenu (menuName = "Blue Streak Math/Agent Store Unlockables")]
public class AgentStoreUnlockables : ScriptableObject
{
    public Unlockable[] unlockables;

    public Dictionary<string, Unlockable> unlockablesDictionary = new Dictionary<string, Unlockable>();

    public void OnEnable()
    {
        hideFlags = HideFlags.DontUnloadUnusedAsset;
    }

    public void PopulateData(Unlockable[] unlockables)
    {
            this.unlockables= unlockables;
            MakeDictionary();
    }

    public void MakeDictionary()
    {

        // Clearing first lets a repeated PopulateData rebuild without clashing with keys left over
        // from the previous array.
        unlockablesDictionary.Clear();
        for (int index = 0; index < unlockables.Length; index++)
        {
            // Dictionary.Add throws ArgumentException if two unlockables share an id.
            unlockablesDictionary.Add(unlockables[index].id, unlockables[index]);
        }
    }

    public Unlockable[] GetUnlockablesByCategoryID(string categoryId)
    {

        // Returns a new array, which is empty when no unlockable has that category id.
        return System.Array.FindAll(unlockables, element => element.unlockable_category_id == categoryId);

    }

    public Unlockable GetUnlockableById(string id)
    {

        // Stays null when no id matches; otherwise the first match in array order is returned.
        Unlockable unlockable = null;
        for (int index = 0; index < unlockables.Length; index++)
        {
            if (unlockables[index].id == id)
            {
                unlockable = unlockables[index];
                break;
            }
        }

        return unlockable;
    }
}
