/*
 * Face profile: prefab-bearing profile data, parsed from JSON via JsonUtility.
 */
using UnityEngine;

public class FaceProfileData : ProfileWithPrefabData
{
    public static new FaceProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<FaceProfileData>(json);
    }
}
