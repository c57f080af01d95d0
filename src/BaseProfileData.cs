/*
 * Holds the profile fields every item type shares and parses them from JSON with JsonUtility,
 * matching fields by name.
 */
using UnityEngine;

public class BaseProfileData
{
    public int ReleaseVersion;
    public string IconName;
    public int LevelRequirement;
    public int SortOrder;
    public string Rarity;

    public static BaseProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<BaseProfileData>(json);
    }
} 
