/*
 * Caches each student's display color and visor, icon and pattern textures for a multiplayer game.
 * Save methods add only when the id is absent, so the first value wins. Update methods overwrite
 * or insert. Getters index the maps directly and throw KeyNotFoundException for a student never
 * saved, and Clear empties all four maps.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Blue Streak Math/Multiplayer Equip Unlockables")]
public class MultiplayerGameEquipUnlockablesForPlayer : ScriptableObject {

    Dictionary<string, string> studentColors = new Dictionary<string, string>();
    Dictionary<string, Texture2D> studentVisors = new Dictionary<string, Texture2D>();
    Dictionary<string, Texture2D> studentIcons = new Dictionary<string, Texture2D>();
    Dictionary<string, Texture2D> studentPatterns = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Empties every map so the next Save calls store fresh values instead of being ignored.
    /// </summary>
    public void Clear()
    {
        studentColors.Clear();
        studentVisors.Clear();
        studentIcons.Clear();
        studentPatterns.Clear();
    }

    public string GetColorByStudentId(string studentId)
    {
        // Throws KeyNotFoundException if no color was saved for this id.
        return studentColors[studentId];
    }

    /// <summary>
    /// There is no color update method, so a saved color can change only after Clear.
    /// </summary>
    public void SaveStudentColors(string studentId, string color)
    {
        if (!studentColors.ContainsKey(studentId))
        {
            studentColors.Add(studentId, color);
        }
    }

    public void SaveStudentVisor(string studentId, Texture2D texture2D)
    {
        if (!studentVisors.ContainsKey(studentId))
        {
            studentVisors.Add(studentId, texture2D);
        }
    }

    /// <summary>
    /// Indexer assignment replaces an existing texture or adds the id if it is missing.
    /// </summary>
    public void UpdateStudentVisor(string studentId, Texture2D texture2D)
    {
        studentVisors[studentId] = texture2D;
    }

    public Texture2D GetVisorByStudentId(string studentId)
    {
        return studentVisors[studentId];
    }

    public void SaveStudentIcon(string studentId, Texture2D texture2D)
    {
        if (!studentIcons.ContainsKey(studentId))
        {
            studentIcons.Add(studentId, texture2D);
        }
    }
    /// <summary>
    /// Overwrites or inserts, unlike SaveStudentIcon.
    /// </summary>
    public void UpdateStudentIcon(string studentId, Texture2D texture2D)
    {
        studentIcons[studentId] = texture2D;
    }

    public Texture2D GetIconByStudentId(string studentId)
    {
        return studentIcons[studentId];
    }

    public void SaveStudentPattern(string studentId, Texture2D texture2D)
    {
        if (!studentPatterns.ContainsKey(studentId))
        {
            studentPatterns.Add(studentId, texture2D);
        }
    }

    /// <summary>
    /// Overwrites or inserts, unlike SaveStudentPattern.
    /// </summary>
    public void UpdateStudentPattern(string studentId, Texture2D texture2D)
    {
        studentPatterns[studentId] = texture2D;
    }
    public Texture2D GetPatternByStudentId(string studentId)
    {
        return studentPatterns[studentId];
    }
}
