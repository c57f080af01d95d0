/*
 * Tombstone profile that adds a HexValue string to the prefab data, parsed from JSON.
 */
using UnityEngine;

public class TombstoneProfileData : ProfileWithPrefabData
{
    public string HexValue;

    public static new TombstoneProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<TombstoneProfileData>(json);
    }
}
