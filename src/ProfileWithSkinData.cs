/*
 * Profile data that adds a material name for a skin; the shell profile builds on it.
 */
using UnityEngine;

public class ProfileWithSkinData : BaseProfileData
{
    public string MaterialName;

    public static new ProfileWithSkinData FromJson(string json)
    {
        return JsonUtility.FromJson<ProfileWithSkinData>(json);
    }
}
