/*
 * Keeps the ids of unlockables the user has bought in a Unity asset. PopulateData replaces the
 * whole list from an array. IsUnlockbleAlreadyPurchased scans that list by id, and
 * UpdateUnlockablePurchases appends one new entry. The list has to be populated or deserialized
 * before either of those methods is called.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

[CreateAssetMenu (menuName = "Blue Streak Math/Agent Store Unlockable Purchases")]
public class AgentStoreUnlockablePurchases : ScriptableObject
{
    [SerializeField]
    public List<UnlockablePurchases> unlockablePurchaseslist;

    public void OnEnable()
    {
        // Keeps the asset loaded when nothing references it, so data filled in at runtime survives
        // unused-asset unloads between scenes.
        hideFlags = HideFlags.DontUnloadUnusedAsset;
    }

    public void PopulateData(UnlockablePurchases [] unlockablePurchases)
    {
            // A new list replaces any earlier contents instead of merging with them.
            unlockablePurchaseslist = new List<UnlockablePurchases>();

            unlockablePurchaseslist.AddRange(unlockablePurchases);
    }

    public bool IsUnlockbleAlreadyPurchased(string unlockableId) {
        
       for(int index = 0 ; index < unlockablePurchaseslist.Count ; index++)          
        {
            if (unlockablePurchaseslist[index].unlockable_id == unlockableId)
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateUnlockablePurchases(string unlockableId) {
        UnlockablePurchases unlockablePurchases = new UnlockablePurchases();
        unlockablePurchases.unlockable_id = unlockableId;
        // Nothing checks for duplicates, so the same id can be stored twice; the lookup still
        // returns true either way.
        unlockablePurchaseslist.Add(unlockablePurchases);
    }
}
