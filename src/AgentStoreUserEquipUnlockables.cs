/*
 * Tracks which unlockable the user has equipped in each category. Category names such as "COLOR"
 * become category ids through the AgentStoreUnlockableCategories asset loaded from Resources.
 * Every lookup scans the array and takes the first entry whose category matches. GetPrimaryColor
 * follows the chain from category name to category id, then to the equipped unlockable id, then to
 * that catalog entry's hex_color. GetRandomColor instead picks any catalog entry in the colour
 * category.
 */
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

[CreateAssetMenu(menuName = "Blue Streak Math/User Equip Unlockables")]
public class AgentStoreUserEquipUnlockables : ScriptableObject
{
    public UserEquippedUnlockables[] userEquippedUnlockables;

    public void OnEnable()
    {
        hideFlags = HideFlags.DontUnloadUnusedAsset;
    }

    public void PopulateData(UserEquippedUnlockables[] userEquippedUnlockables)
    {
        this.userEquippedUnlockables = userEquippedUnlockables;
        // The handler is notified only after the array is assigned, so whatever it does in
        // response reads the new data.
        Singleton<RequestHandler>.Instance.UserEquipUnlockableItemLoaded();
    }

    public string GetUserEquippedUnlockableUnlockableIDByCategoryID(string categoryId)
    {
        // An empty string means no equipped entry exists for that category id.
        string id = string.Empty;
        for (int index = 0; index < userEquippedUnlockables.Length; index++)
        {
            if (userEquippedUnlockables[index].unlockable_category_id == categoryId)
            {
                id = userEquippedUnlockables[index].unlockable_id;
                break;
            }
        }

        return id;

    }

    public UserEquippedUnlockables GerUserEquippedUnlockables(string categoryId)
    {
        for (int index = 0; index < userEquippedUnlockables.Length; index++)
        {
            if (userEquippedUnlockables[index].unlockable_category_id == categoryId)
            {
                return userEquippedUnlockables[index];
            }
        }

        // Null means the category has no equipped entry.
        return null;
    }

    public void UpdateUserEquippedUnlockables(string unlockableId, string categoryName)
    {


        AgentStoreUnlockableCategory unlockableCategories = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");

        UnlockableCategory unlockableCategoryToCheck = unlockableCategories.GetUnlockableCategoryByUID(categoryName);

        // The name must resolve to a category that already has an equipped entry, because this
        // method only changes the unlockable id of an existing entry and never adds one.
        UserEquippedUnlockables userEquippedUnlockableCategory = GerUserEquippedUnlockables(unlockableCategoryToCheck.id);

        userEquippedUnlockableCategory.unlockable_id = unlockableId;

        for (int index = 0; index < userEquippedUnlockables.Length; index++)
        {
            // Every entry carrying that category id is set to the updated entry.
            if (userEquippedUnlockables[index].unlockable_category_id == userEquippedUnlockableCategory.unlockable_category_id)
            {
                userEquippedUnlockables[index] = userEquippedUnlockableCategory;
            }
        }
    }

    public string GetPrimaryColor()
    {
        // The trace runs like this: "COLOR" becomes the colour category id, the equipped entry for
        // that id gives an unlockable id, and the catalog entry for that id supplies the returned
        // hex string.
        string unlockableId = GetUserEquippedUnlockableUnlockableIdByCategoryUID("COLOR");

        AgentStoreUnlockables unlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");

        Unlockable unlockable = unlockables.GetUnlockableById(unlockableId);

        return unlockable.hex_color;
    }

    public string GetRandomColor()
    {
        AgentStoreUnlockableCategory unlockableCategories = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");

        UnlockableCategory colorCategory = unlockableCategories.GetUnlockableCategoryByUID("COLOR");

        AgentStoreUnlockables unlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");

        Unlockable[] colors = unlockables.GetUnlockablesByCategoryID(colorCategory.id);

        // The integer Random.Range excludes its upper bound, so four colours give an index from 0
        // to 3.
        return colors[Random.Range(0, colors.Length)].hex_color;
    }

    public string GetUserEquippedUnlockableUnlockableIdByCategoryUID(string CategoryName)
    {
        AgentStoreUnlockableCategory unlockableCategories = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");

        UnlockableCategory unlockableCategoryToCheck = unlockableCategories.GetUnlockableCategoryByUID(CategoryName);

        // Returns an empty string when nothing is equipped in that category.
        string unlockableId = GetUserEquippedUnlockableUnlockableIDByCategoryID(unlockableCategoryToCheck.id);

        return unlockableId;
    }

    public bool IsUnlockbleEquiped(string unlockableId)
    {

        // Matches the id in any category, not just in one.
        for (int index = 0; index < userEquippedUnlockables.Length; index++)
        {
            if (userEquippedUnlockables[index].unlockable_id == unlockableId)
            {
                return true;
            }
        }
        return false;
    }
}
