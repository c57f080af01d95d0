using UnityEngine;

public class ShellProfileData : ProfileWithSkinData
{
    /// <summary>
    /// Hides the base parser so the result is a ShellProfileData.
    /// </summary>
    public static new ShellProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<ShellProfileData>(json);
    }
}
