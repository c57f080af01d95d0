using UnityEngine;

/// <summary>
/// A string kept in PlayerPrefs under one key. Reads go to PlayerPrefs each time, so two instances
/// with the same key always agree; each write is saved to disk at once.
/// </summary>
public class PersistentString
{
    private readonly string _key;
    private readonly string _defaultValue;

    public PersistentString(string key, string defaultValue)
    {
        _key = key;
        _defaultValue = defaultValue;
    }

    public string Value
    {
        get { return PlayerPrefs.GetString(_key, _defaultValue); }
        set
        {
            PlayerPrefs.SetString(_key, value);
            PlayerPrefs.Save();
        }
    }
}
