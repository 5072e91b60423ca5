/*
 * Builds per-student lookups of equipped cosmetic unlockables (a hex color, a visor, an icon and a
 * pattern) from one flat array of equipped records. PopulateData stores the array, empties every
 * map, collects the distinct student ids, then runs one Load pass per category. Each pass filters
 * the records by student, matches them against a category id resolved by name from the categories
 * asset, and fetches the Unlockable from the store asset. The getters answer from those maps, and
 * the category-based lookups scan the whole array without filtering by student.
 */
using SyneZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;


[CreateAssetMenu(menuName = "Blue Streak Math/Leader board Players Equip Unlockables")]
public class LeaderboardPlayersEquipUnlockables : ScriptableObject {

    /// <summary>
    /// Must be set, by PopulateData or in the asset, before any lookup method runs, because the
    /// loops and LINQ calls dereference it directly.
    /// </summary>
    public UserEquippedUnlockables[] userEquippedUnlockables;
    /// <summary>
    /// Keyed by student id with at most one entry per student, so the first matching record in
    /// array order wins.
    /// </summary>
    Dictionary<string, string> playerColors = new Dictionary<string, string>();
    Dictionary<string, Unlockable> playerVisors = new Dictionary<string, Unlockable>();
    Dictionary<string, Unlockable> playerIcons = new Dictionary<string, Unlockable>();
    Dictionary<string, Unlockable> playerPatterns = new Dictionary<string, Unlockable>();
    /// <summary>
    /// Rebuilt by GetAllPlayerStudendIds and walked by every Load pass.
    /// </summary>
    List<string> studentIdsList = new List<string>();

    public void OnEnable()
    {
        // Stops Resources.UnloadUnusedAssets from unloading this asset while nothing references
        // it, so the filled maps survive between scenes.
        hideFlags = HideFlags.DontUnloadUnusedAsset;
    }

    public void PopulateData(UserEquippedUnlockables[] userEquippedUnlockables)
    {
        this.userEquippedUnlockables = userEquippedUnlockables;
        // The Load passes skip keys that already exist, so without these clears a player's earlier
        // color or visor would survive a repopulate.
        studentIdsList.Clear();
        playerColors.Clear();
        playerVisors.Clear();
        playerIcons.Clear();
        playerPatterns.Clear();
        // Must run before the Load calls, which iterate studentIdsList.
        GetAllPlayerStudendIds();
        LoadPlayerColors();
        LoadPlayerVisor();
        LoadPlayerIcons();
        LoadPlayerPatterns();
    }

    /// <summary>
    /// Stores only the hex_color string, not the Unlockable; for records (s1, COLOR, u5) and (s1,
    /// COLOR, u9), s1 maps to u5's hex.
    /// </summary>
    void LoadPlayerColors()
    {
        AgentStoreUnlockables agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        foreach (string id in studentIdsList)
        {
            List<UserEquippedUnlockables> userEquippedUnlockables = GetUserEquippedUnlockables(this.userEquippedUnlockables, id);
            foreach (UserEquippedUnlockables item in userEquippedUnlockables)
            {
                // GetCategroyId reloads the categories asset and resolves the name again for every
                // record checked.
                if (GetCategroyId("COLOR") == item.unlockable_category_id)
                {
                    Unlockable unlockable_ = agentStoreUnlockables.GetUnlockableById(item.unlockable_id);
                    // Keeps the first match so that a second record in the same category does not
                    // make Add throw a duplicate-key exception.
                    if (!playerColors.ContainsKey(id))
                    {
                        playerColors.Add(id, unlockable_.hex_color);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same pass as LoadPlayerColors for the "VISOR" category, keeping the whole Unlockable.
    /// </summary>
    void LoadPlayerVisor()
    {
        AgentStoreUnlockables agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        foreach (string id in studentIdsList)
        {
            List<UserEquippedUnlockables> userEquippedUnlockables = GetUserEquippedUnlockables(this.userEquippedUnlockables, id);
            foreach (UserEquippedUnlockables item in userEquippedUnlockables)
            {
                if (GetCategroyId("VISOR") == item.unlockable_category_id)
                {
                    Unlockable unlockable_ = agentStoreUnlockables.GetUnlockableById(item.unlockable_id);
                    if (!playerVisors.ContainsKey(id))
                    {
                        playerVisors.Add(id, unlockable_);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same pass for "ASTROPATTERN".
    /// </summary>
    void LoadPlayerPatterns()
    {
        AgentStoreUnlockables agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        foreach (string id in studentIdsList)
        {
            List<UserEquippedUnlockables> userEquippedUnlockables = GetUserEquippedUnlockables(this.userEquippedUnlockables, id);
            foreach (UserEquippedUnlockables item in userEquippedUnlockables)
            {
                if (GetCategroyId("ASTROPATTERN") == item.unlockable_category_id)
                {
                    Unlockable unlockable_ = agentStoreUnlockables.GetUnlockableById(item.unlockable_id);
                    if (!playerPatterns.ContainsKey(id))
                    {
                        playerPatterns.Add(id, unlockable_);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same pass for "ICON".
    /// </summary>
    void LoadPlayerIcons()
    {
        AgentStoreUnlockables agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        foreach (string id in studentIdsList)
        {
            List<UserEquippedUnlockables> userEquippedUnlockables = GetUserEquippedUnlockables(this.userEquippedUnlockables, id);
            foreach (UserEquippedUnlockables item in userEquippedUnlockables)
            {
                if (GetCategroyId("ICON") == item.unlockable_category_id)
                {
                    Unlockable unlockable_ = agentStoreUnlockables.GetUnlockableById(item.unlockable_id);
                    if (!playerIcons.ContainsKey(id))
                    {
                        playerIcons.Add(id, unlockable_);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the unlockable_id of the first record in this category across all students, or an
    /// empty string if none matches.
    /// </summary>
    public string GetUnlockableIDByCategoryID(string categoryId)
    {
        string unlockableId = string.Empty;
        for (int i = 0; i < this.userEquippedUnlockables.Length; i++)
        {
            if (this.userEquippedUnlockables[i].unlockable_category_id == categoryId)
            {
                unlockableId = this.userEquippedUnlockables[i].unlockable_id;
                break;
            }
        }
        return unlockableId;
    }

    /// <summary>
    /// Like GetUnlockableIDByCategoryID, but returns the whole first matching record, or null.
    /// </summary>
    public UserEquippedUnlockables GerUserEquippedUnlockables(string categoryId)
    {
        for (int i = 0; i < this.userEquippedUnlockables.Length; i++)
        {
            if (this.userEquippedUnlockables[i].unlockable_category_id == categoryId)
            {
                return (this.userEquippedUnlockables[i]);
            }
        }
        return null;
    }

    /// <summary>
    /// Turns a category name into its id through the categories asset, then takes the first
    /// equipped record in that category.
    /// </summary>
    public string GetUnlockableId(string categoryName)
    {
        AgentStoreUnlockableCategory agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        UnlockableCategory unlockableCategory = agentStoreUnlockableCategory.GetUnlockableCategoryByUID(categoryName);
        string unlockableId = GetUnlockableIDByCategoryID(unlockableCategory.id);
        return unlockableId;
    }

    /// <summary>
    /// Keeps array order and yields an empty list for an unknown id.
    /// </summary>
    public List<UserEquippedUnlockables> GetUserEquippedUnlockables(UserEquippedUnlockables[] userUnlockables, string studentId)
    {
        List<UserEquippedUnlockables> studentEqippedUnlockables =
            userUnlockables.Where(userUnlockable => userUnlockable.student_id == studentId).ToList();
        return studentEqippedUnlockables;
    }

    public void GetAllPlayerStudendIds()
    {
        // Distinct keeps the first-seen order, so the players are processed in the order they
        // first appear in the array.
        IEnumerable<string> studentIds = userEquippedUnlockables.Select(x => x.student_id).Distinct();
        studentIdsList = studentIds.ToList();
    }

    public string GetCategroyId(string categoryName)
    {
        AgentStoreUnlockableCategory agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        UnlockableCategory unlockableCategory = agentStoreUnlockableCategory.GetUnlockableCategoryByUID(categoryName);
        return unlockableCategory.id;
    }

    /// <summary>
    /// An empty string means the student had no COLOR record.
    /// </summary>
    public string GetPrimayColorByStudentId(string studentId)
    {
        if(playerColors.ContainsKey(studentId)) 
        {
            return playerColors[studentId];
        }
        return string.Empty;
    }

    /// <summary>
    /// Null means no ICON record for this student, and the same holds for the visor and pattern
    /// getters below.
    /// </summary>
    public Unlockable GetIconByStudentId(string studentId)
    {
        if (playerIcons.ContainsKey(studentId))
        {
            return playerIcons[studentId];
        }
        return null;
    }

    public Unlockable GetVisorByStudentId(string studentId)
    {
        if (playerVisors.ContainsKey(studentId))
        {
            return playerVisors[studentId];
        }
        return null;
    }

    public Unlockable GetPatternByStudentId(string studentId)
    {
        if (playerPatterns.ContainsKey(studentId))
        {
            return playerPatterns[studentId];
        }
        return null;
    }
}
