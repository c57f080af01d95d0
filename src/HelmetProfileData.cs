/*
 * Helmet profile: prefab-bearing profile data, parsed from JSON via JsonUtility.
 */
using UnityEngine;

public class HelmetProfileData : ProfileWithPrefabData
{
    public static new HelmetProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<HelmetProfileData>(json);
    }
}
