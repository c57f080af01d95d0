/*
 * Wraps Unity PlayerPrefs with per-key change listeners for float, int, string and bool values.
 * Listeners registered with AddListener are called at once with the stored value, then again each
 * time SaveValue writes that key with the matching type. Each type has its own listener table and
 * bools are stored as ints, so saving a bool does not notify int listeners on the same key, and
 * saving an int does not notify bool listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provides an extended utility functionality for usage of Unity's PlayerPrefs.
/// Broadcasts changes to a number of subscribers.
/// </summary>
public static class PlayerPrefsManager {

	/// <summary>
	/// The listener is invoked immediately with the current stored value, which is PlayerPrefs'
	/// default of 0 when the key is unset. Registering the same delegate twice makes it fire twice
	/// per save.
	/// </summary>
	public static void AddListener(string key, Action<float> listener)
	{
		if (!_floatUpdateListeners.ContainsKey(key))
		{
			_floatUpdateListeners.Add(key, new List<Action<float>>());
		}
		_floatUpdateListeners[key].Add(listener);
		listener(PlayerPrefs.GetFloat(key));
	}

	public static void AddListener(string key, Action<int> listener)
	{
		if (!_intUpdateListeners.ContainsKey(key))
		{
			_intUpdateListeners.Add(key, new List<Action<int>>());
		}
		_intUpdateListeners[key].Add(listener);
		listener(PlayerPrefs.GetInt(key));
	}

	public static void AddListener(string key, Action<string> listener)
	{
		if (!_stringUpdateListeners.ContainsKey(key))
		{
			_stringUpdateListeners.Add(key, new List<Action<string>>());
		}
		_stringUpdateListeners[key].Add(listener);
		listener(PlayerPrefs.GetString(key));
	}

	public static void AddListener(string key, Action<bool> listener)
	{
		if (!_boolUpdateListeners.ContainsKey(key))
		{
			_boolUpdateListeners.Add(key, new List<Action<bool>>());
		}
		_boolUpdateListeners[key].Add(listener);
		listener(GetBool(key));
	}

	/// <summary>
	/// Removes a single registration of the delegate. Once a key has no listeners its list is
	/// dropped, so SaveValue finds no entry to notify.
	/// </summary>
	public static void RemoveListener(string key, Action<float> listener)
	{
		List<Action<float>> listenersForKey;
		if (_floatUpdateListeners.TryGetValue(key, out listenersForKey))
		{
			listenersForKey.Remove(listener);
			if (listenersForKey.Count == 0)
			{
				_floatUpdateListeners.Remove(key);
			}
		}
	}

	public static void RemoveListener(string key, Action<int> listener)
	{
		List<Action<int>> listenersForKey;
		if (_intUpdateListeners.TryGetValue(key, out listenersForKey))
		{
			listenersForKey.Remove(listener);
			if (listenersForKey.Count == 0)
			{
				_intUpdateListeners.Remove(key);
			}
		}
	}

	public static void RemoveListener(string key, Action<string> listener)
	{
		List<Action<string>> listenersForKey;
		if (_stringUpdateListeners.TryGetValue(key, out listenersForKey))
		{
			listenersForKey.Remove(listener);
			if (listenersForKey.Count == 0)
			{
				_stringUpdateListeners.Remove(key);
			}
		}
	}

	public static void RemoveListener(string key, Action<bool> listener)
	{
		List<Action<bool>> listenersForKey;
		if (_boolUpdateListeners.TryGetValue(key, out listenersForKey))
		{
			listenersForKey.Remove(listener);
			if (listenersForKey.Count == 0)
			{
				_boolUpdateListeners.Remove(key);
			}
		}
	}

	public static void SaveValue(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
		if (_floatUpdateListeners.ContainsKey(key))
		{
			// Iterating over a copy lets a listener add or remove listeners for this key during
			// notification without breaking the loop; null entries are skipped.
			foreach (Action<float> listener in _floatUpdateListeners[key].ToArray())
			{
				if (listener != null)
				{
					listener(value);
				}
			}
		}
	}

	public static void SaveValue(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		if (_intUpdateListeners.ContainsKey(key))
		{
			foreach (Action<int> listener in _intUpdateListeners[key].ToArray())
			{
				if (listener != null)
				{
					listener(value);
				}
			}
		}
	}

	public static void SaveValue(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		if (_stringUpdateListeners.ContainsKey(key))
		{
			foreach (Action<string> listener in _stringUpdateListeners[key].ToArray())
			{
				if (listener != null)
				{
					listener(value);
				}
			}
		}
	}

	public static void SaveValue(string key, bool value)
	{
		// Stored as 1 or 0. GetBool reads any non-zero int as true, so a key written with
		// SaveValue(key, 5) as an int reads back as true.
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		if (_boolUpdateListeners.ContainsKey(key))
		{
			foreach (Action<bool> listener in _boolUpdateListeners[key].ToArray())
			{
				if (listener != null)
				{
					listener(value);
				}
			}
		}
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static bool GetBool(string key)
	{
		return PlayerPrefs.GetInt(key) != 0;
	}

	/// <summary>
	/// Keyed by preference name; a key stays in a table only while it has at least one listener.
	/// </summary>
	private static Dictionary<string, List<Action<float>>> _floatUpdateListeners = new Dictionary<string, List<Action<float>>>();
	private static Dictionary<string, List<Action<int>>> _intUpdateListeners = new Dictionary<string, List<Action<int>>>();
	private static Dictionary<string, List<Action<string>>> _stringUpdateListeners = new Dictionary<string, List<Action<string>>>();
	private static Dictionary<string, List<Action<bool>>> _boolUpdateListeners = new Dictionary<string, List<Action<bool>>>();
}
