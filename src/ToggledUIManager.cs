/*
 * Tracks open toggled UIs in a static list whose last entry counts as the active one, and raises
 * shown and hidden events as callers report state changes through NotifyStateChange. Hide closes
 * every entry except an optional exception. Init hooks scene loads so that UIs still open are
 * hidden on each scene change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Utils;

public static class ToggledUIManager
{
	private static List<ToggledUI> _activeUIs = new List<ToggledUI>();


	public static event Action<ToggledUI> ToggledUIShown
	{
		add
		{
			_toggledUIShown += value;
		}

		remove
		{
			_toggledUIShown -= value;
		}
	}

	private static event Action<ToggledUI> _toggledUIShown;

	public static event Action<ToggledUI> ToggledUIHidden
	{
		add
		{
			_toggledUIHidden += value;
		}

		remove
		{
			_toggledUIHidden -= value;
		}
	}

	private static event Action<ToggledUI> _toggledUIHidden;


	public static bool HasActiveUI
	{
		get
		{
			return _activeUIs.Count > 0;
		}
	}

	public static ToggledUI ActiveUI
	{
		get
		{
			// The most recently added entry is the active UI; returns null when the list is empty.
			return _activeUIs.Count > 0 ? _activeUIs.Last() : null;
		}
	}

	public static bool CanOpenOthers
	{
		get
		{
			return !HasActiveUI || !ActiveUI.PreventOthersOpening;
		}
	}


	public static void Init()
	{
		// Removing before adding keeps repeated Init calls from subscribing twice.
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Drops null entries before hiding the rest.
		_activeUIs.RemoveAll(toggledUI => toggledUI == null);

		if (_activeUIs.Count > 0)
		{
			// For some reason Hide changes _activeUIs so enumerate a copy...
			List<ToggledUI> activeUIsCopy = new List<ToggledUI>(_activeUIs);
			foreach (ToggledUI toggledUI in activeUIsCopy)
			{
				toggledUI.Hide();
			}
		}
		else if(_toggledUIHidden != null)
		{
			// With nothing open, listeners still receive a hidden event carrying a null UI.
			_toggledUIHidden(null);
		}
	}

	/// <summary>
	/// Replaces the current last entry with the given UI without raising any shown or hidden event.
	/// </summary>
	public static void NotifyStateSwap(ToggledUI toggledUI)
	{
		if(_activeUIs.Count > 0)
		{
			// If there's an active UI, remove it from view when this new toggled UI is shown
			_activeUIs.Remove(_activeUIs.Last());
		}

		_activeUIs.Add(toggledUI);
	}

	public static void NotifyStateChange(ToggledUI toggledUI, bool isShown)
	{
		if (isShown)
		{
			if (!_activeUIs.Contains(toggledUI))
			{
				_activeUIs.Add(toggledUI);
			}

			// A UI that closes others hides every other active UI, passing itself as the
			// exception, before the shown event fires.
			if (toggledUI.ClosesOthersOnOpen)
			{
				Hide(toggledUI);
			}

			if (_toggledUIShown != null)
			{
				_toggledUIShown(toggledUI);
			}
		}
		else
		{
			_activeUIs.Remove(toggledUI);

			if(_toggledUIHidden != null)
			{
				_toggledUIHidden(toggledUI);
			}
		}
	}

	public static void Hide(ToggledUI exceptThisUI = null)
	{
		// For some reason calls to Hide (due to closesOthersOnOpen being true) change _activeUIs and mess up the iterator, so enumerate over a copy
		List<ToggledUI> activeUIsCopy = new List<ToggledUI>(_activeUIs);

		foreach (ToggledUI ui in activeUIsCopy)
		{
			if (exceptThisUI != null && ui == exceptThisUI)
			{
				continue;
			}

			// A null entry has nothing to hide, so it is just removed from the live list.
			if(ui == null)
			{
				_activeUIs.Remove(ui);
			}
			else
			{
				ui.Hide();
			}
		}
	}
}
