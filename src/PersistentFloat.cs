using UnityEngine;

/// <summary>
/// A float kept in PlayerPrefs under one key. Reads go to PlayerPrefs each time, so two instances
/// with the same key always agree; each write is saved to disk at once.
/// </summary>
public class PersistentFloat
{
    private readonly string _key;
    private readonly float _defaultValue;

    public PersistentFloat(string key, float defaultValue)
    {
        _key = key;
        _defaultValue = defaultValue;
    }

    public float Value
    {
        get { return PlayerPrefs.GetFloat(_key, _defaultValue); }
        set
        {
            PlayerPrefs.SetFloat(_key, value);
            PlayerPrefs.Save();
        }
    }
}
