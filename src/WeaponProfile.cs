/*
 * Turns a game item's JSON custom data into a weapon's stats. GetAttributes parses the data into a
 * WeaponProfileData and stores it in _attributes. SetAttributes then runs the base setup, casts
 * that same object back, and copies its fields onto this class's properties. It also derives two
 * values: the weapon class enum and the list of per-section damage reductions. GetAttributes must
 * therefore have filled _attributes before SetAttributes reads it.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A weapon: its model, its stats, and the movement and health stats it gives the snail that
/// carries it. A display-only weapon is shown in the lobby and never fights.
/// </summary>
public class WeaponProfile : ProfileWithPrefab
{
    /// <summary>
    /// Each of these is copied unchanged from the WeaponProfileData field of the same name. Their
    /// private setters leave SetAttributes as the only writer in this class, so they keep their
    /// type defaults (0, false, null) until it has run.
    /// </summary>
    public string ClassName { get; private set; }
    public float RateOfFire { get; private set; }
    public int MagazineSize { get; private set; }
    public int VolleySize { get; private set; }
    public float ReloadSpeed { get; private set; }
    public float Accuracy { get; private set; }
    public float RotationSpeed { get; private set; }
    public string WeaponSlot { get; private set; }
    public float Damage { get; private set; }
    public float HorizontalRotationSpeed { get; private set; }
    public float VerticalRotationSpeed { get; private set; }
    public bool CanLock { get; private set; }
    public float LockTime { get; private set; }
    public float ProjectileSpeed { get; private set; }
    public float ProjectileRotationSpeed { get; private set; }
    public string ProjectilePrefab { get; private set; }
    public float ExplosionRadius { get; private set; }
    public float MidDamageRadius { get; private set; }
    public float HighDamageRadius { get; private set; }
    public float MidDamageModifier { get; private set; }
    public float LowDamageModifier { get; private set; }
    public float ZeroAccuracyMultiplier { get; private set; }
    public int TracerFrequency { get; private set; }
    public float MovableMaxSpeed { get; private set; }
    public float MovableAcceleration { get; private set; }
    public float MovableDeceleration { get; private set; }
    public float MovableRotateSpeed { get; private set; }
    public float MovableJumpStrength { get; private set; }
    public float MovableRotationOverrideRange { get; private set; }
    public float MaxHealth { get; private set; }
    public float HealthRegenRate { get; private set; }
    public float HealthRegenDelay { get; private set; }
    public string LoadingIconName { get; private set; }
    public bool IsDisplayOnly { get; private set; }

    /// <summary>
    /// The weapon's class, from the WeaponClass text of its data; the first class when it has
    /// none.
    /// </summary>
    public WeaponClass Class { get; private set; }

    /// <summary>
    /// Damage reduction of each damageable section of the snail, in the sections' order, from the
    /// comma-separated DamageReductions text of the data; empty when it has none.
    /// </summary>
    public List<float> DamageableSettings { get; private set; }

    /// <summary>
    /// Adds nothing to the base constructor; the attributes are filled only through the two
    /// overrides below.
    /// </summary>
    public WeaponProfile(GameItem gameItem) : base(gameItem)
    {
    }

    protected override void GetAttributes()
    {
        // The parsed object is kept as _attributes so that SetAttributes can cast it back to
        // WeaponProfileData.
        _attributes = WeaponProfileData.FromJson(gameItem.CustomData);
    }

    protected override void SetAttributes()
    {
        // The base setup runs first, then this method reads the same _attributes object as weapon
        // data.
        base.SetAttributes();
        // A direct cast: if _attributes holds another type, this throws InvalidCastException. If
        // it is null, data is null and the next line throws NullReferenceException.
        WeaponProfileData data = (WeaponProfileData)_attributes;
        ClassName = data.ClassName;
        RateOfFire = data.RateOfFire;
        MagazineSize = data.MagazineSize;
        VolleySize = data.VolleySize;
        ReloadSpeed = data.ReloadSpeed;
        Accuracy = data.Accuracy;
        RotationSpeed = data.RotationSpeed;
        WeaponSlot = data.WeaponSlot;
        Damage = data.Damage;
        HorizontalRotationSpeed = data.HorizontalRotationSpeed;
        VerticalRotationSpeed = data.VerticalRotationSpeed;
        CanLock = data.CanLock;
        LockTime = data.LockTime;
        ProjectileSpeed = data.ProjectileSpeed;
        ProjectileRotationSpeed = data.ProjectileRotationSpeed;
        ProjectilePrefab = data.ProjectilePrefab;
        ExplosionRadius = data.ExplosionRadius;
        MidDamageRadius = data.MidDamageRadius;
        HighDamageRadius = data.HighDamageRadius;
        MidDamageModifier = data.MidDamageModifier;
        LowDamageModifier = data.LowDamageModifier;
        ZeroAccuracyMultiplier = data.ZeroAccuracyMultiplier;
        TracerFrequency = data.TracerFrequency;
        MovableMaxSpeed = data.MovableMaxSpeed;
        MovableAcceleration = data.MovableAcceleration;
        MovableDeceleration = data.MovableDeceleration;
        MovableRotateSpeed = data.MovableRotateSpeed;
        MovableJumpStrength = data.MovableJumpStrength;
        MovableRotationOverrideRange = data.MovableRotationOverrideRange;
        MaxHealth = data.MaxHealth;
        HealthRegenRate = data.HealthRegenRate;
        HealthRegenDelay = data.HealthRegenDelay;
        LoadingIconName = data.LoadingIconName;
        IsDisplayOnly = data.IsDisplayOnly;
        // Null or empty text gives default(WeaponClass), which is Cannon, the enum's first member.
        // Any other text, such as "Rocket", goes to Enum<WeaponClass>.Parse.
        Class = string.IsNullOrEmpty(data.WeaponClass) ? default(WeaponClass) : Enum<WeaponClass>.Parse(data.WeaponClass);
        DamageableSettings = ParseDamageReductions(data.DamageReductions);
    }

    /// <summary>
    /// Splits a comma-separated list into floats in the same order. For example, "0.5, 0.25,1"
    /// gives [0.5, 0.25, 1].
    /// </summary>
    private static List<float> ParseDamageReductions(string damageReductions)
    {
        List<float> settings = new List<float>();
        // Null or empty input returns an empty list rather than null, so DamageableSettings is
        // never null after SetAttributes.
        if (string.IsNullOrEmpty(damageReductions))
        {
            return settings;
        }

        // Split keeps empty pieces. A doubled or trailing comma, as in "0.5,,1", therefore passes
        // an empty string to float.Parse, which throws FormatException and aborts the whole list.
        foreach (string value in damageReductions.Split(','))
        {
            // Trim allows spaces around each value. InvariantCulture makes '.' the decimal
            // separator on every machine's locale, so "0.5" parses the same everywhere.
            settings.Add(float.Parse(value.Trim(), CultureInfo.InvariantCulture));
        }
        return settings;
    }
}
