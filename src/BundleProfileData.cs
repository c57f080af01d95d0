/*
 * Bundle profile that adds a background hex color and DLC app id; FromJson hides the base parser,
 * so which one runs depends on the static type named.
 */
using UnityEngine;

public class BundleProfileData : BaseProfileData
{
    public string BackgroundHexColor;
    public uint DLCAppId;

    public static new BundleProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<BundleProfileData>(json);
    }
}
