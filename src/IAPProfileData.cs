/*
 * In-app purchase profile; IsConsumable is a property, so JsonUtility leaves it unset when
 * parsing.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPProfileData : BaseProfileData
{
    public static new IAPProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<IAPProfileData>(json);
    }

    public bool IsConsumable { get; protected set; }
}
