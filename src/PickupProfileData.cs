/*
 * Pickup profile adding initial spawn and respawn timers to the base profile data, parsed from
 * JSON.
 */
using UnityEngine;

public class PickupProfileData : BaseProfileData
{
    public float InitialSpawnTimer;
    public float RespawnTimer;

    public static new PickupProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<PickupProfileData>(json);
    }
}
