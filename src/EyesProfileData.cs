/*
 * Eyes profile: prefab-bearing profile data, parsed from JSON via JsonUtility.
 */
using UnityEngine;

public class EyesProfileData : ProfileWithPrefabData
{
    public static new EyesProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<EyesProfileData>(json);
    }
}
