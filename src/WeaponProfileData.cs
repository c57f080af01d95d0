/*
 * Weapon profile read from JSON as flat fields: firing, reload and accuracy stats; projectile
 * settings; explosion radii and damage modifiers; movement tuning; health and regeneration; and
 * display flags. JsonUtility maps JSON keys to fields by exact name, so renaming a field breaks
 * parsing of existing data.
 */
using UnityEngine;

public class WeaponProfileData : ProfileWithPrefabData
{
    public string ClassName;
    public float RateOfFire;
    public int MagazineSize;
    public int VolleySize;
    public float ReloadSpeed;
    public float Accuracy;
    public float RotationSpeed;
    /// <summary>
    /// WeaponSlot and WeaponClass are plain strings, so any text in the JSON is accepted here
    /// without checks.
    /// </summary>
    public string WeaponSlot;
    public string WeaponClass;
    public float Damage;
    public float HorizontalRotationSpeed;
    public float VerticalRotationSpeed;
    public bool CanLock;
    public float LockTime;
    public float ProjectileSpeed;
    public float ProjectileRotationSpeed;
    public string ProjectilePrefab;

    public float ExplosionRadius;
    public float MidDamageRadius;
    public float HighDamageRadius;
    public float MidDamageModifier;
    public float LowDamageModifier;

    public float ZeroAccuracyMultiplier;
    public int TracerFrequency;

    public float MovableMaxSpeed;
    public float MovableAcceleration;
    public float MovableDeceleration;
    public float MovableRotateSpeed;
    public float MovableJumpStrength;
    public float MovableRotationOverrideRange;

    public float MaxHealth;
    public float HealthRegenRate;
    public float HealthRegenDelay;
    /// <summary>
    /// DamageReductions stays a raw string; nothing in this class parses it.
    /// </summary>
    public string DamageReductions;

    public string LoadingIconName;

    /// <summary>
    /// A bool field, so a missing key parses as false.
    /// </summary>
    public bool IsDisplayOnly;

    public static new WeaponProfileData FromJson(string json)
    {
        return JsonUtility.FromJson<WeaponProfileData>(json);
    }
}
