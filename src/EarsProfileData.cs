/*
 * Ears profile: prefab-bearing profile data, parsed from JSON through JsonUtility.
 */
using UnityEngine;

public class EarsProfileData : ProfileWithPrefabData
{
    public static new EarsProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<EarsProfileData>(json);
    }
}
