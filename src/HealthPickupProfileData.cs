/*
 * Pickup profile with a health Amount and Rate, and an Instantaneous value kept as a string,
 * parsed from JSON.
 */
using UnityEngine;

public class HealthPickupProfileData : PickupProfileData
{
    public float Amount;
    public float Rate;
    public string Instantaneous;

    public static new HealthPickupProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<HealthPickupProfileData>(json);
    }
}
