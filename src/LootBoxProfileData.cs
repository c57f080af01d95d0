/*
 * Loot box profile; the raw level string from JSON is converted to the LootBoxLevel enum through
 * ToEnum each time Level is read.
 */
using UnityEngine;

public class LootBoxProfileData : BaseProfileData
{
    public string level;

    public static new LootBoxProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<LootBoxProfileData>(json);
    }
    public Constants.LootBoxLevel Level
    {
        get
        {
            return level.ToEnum<Constants.LootBoxLevel>();
        }
    }
}
