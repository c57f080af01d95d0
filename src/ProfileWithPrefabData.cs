/*
 * Profile data that adds a prefab name; the ears, eyes, face, helmet, tombstone and weapon
 * profiles build on it.
 */
using UnityEngine;

public class ProfileWithPrefabData : BaseProfileData
{
    public string PrefabName;

    public static new ProfileWithPrefabData FromJson(string json)
    {
        return JsonUtility.FromJson<ProfileWithPrefabData>(json);
    }
}
