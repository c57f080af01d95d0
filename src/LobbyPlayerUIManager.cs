/*
 * Keeps one instantiated player-info widget per networked player under this object, keyed by
 * Photon view id. Every frame it reorders the widgets' sibling order by their Depth, so drawing
 * order follows Depth. The static Try methods let callers add or remove widgets without checking
 * that the singleton exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

public class LobbyPlayerUIManager : MonoBehaviourSingleton<LobbyPlayerUIManager>
{
	[SerializeField]
	private UILobbyPlayerInfo _playerInfoPrefab;

	private Dictionary<int, UILobbyPlayerInfo> _playerInfoByViewId;



	protected override void Awake()
	{
		base.Awake();

		_playerInfoByViewId = new Dictionary<int, UILobbyPlayerInfo>();
	}


	public static void TryAddToCanvas(Transform playerTransform, PhotonView playerPhotonView)
	{
		if(IsInstantiated)
		{
			Instance.AddToCanvas(playerTransform, playerPhotonView);
		}
	}

	public void AddToCanvas(Transform playerTransform, PhotonView playerPhotonView)
	{
		UILobbyPlayerInfo playerInfo = Instantiate(_playerInfoPrefab, transform);
		playerInfo.Init(playerTransform, playerPhotonView);
		// Dictionary.Add throws for a view id that is already present, and the widget has already
		// been created by then, so each player is added once before any removal.
		_playerInfoByViewId.Add(playerPhotonView.viewID, playerInfo);
	}

	public static void TryRemoveFromCanvas(int viewId)
	{
		if (IsInstantiated)
		{
			Instance.RemoveFromCanvas(viewId);
		}
	}

	public void RemoveFromCanvas(int viewId)
	{
		if (_playerInfoByViewId.ContainsKey(viewId))
		{
			Destroy(_playerInfoByViewId[viewId].gameObject);
			_playerInfoByViewId.Remove(viewId);
		}
	}

	private void Update()
	{
		Sort();
	}

	private void Sort()
	{
		List<UILobbyPlayerInfo> playerInfos = _playerInfoByViewId.Values.ToList();
		// Sorts by ascending Depth, so the lowest Depth becomes the first sibling and draws
		// underneath. For example, widgets with Depths 3, 1 and 2 end up at sibling indices 2, 0
		// and 1.
		playerInfos.Sort((UILobbyPlayerInfo x, UILobbyPlayerInfo y) => { return x.Depth.CompareTo(y.Depth); });

		for(int index = 0; index < playerInfos.Count; index++)
		{
			playerInfos[index].transform.SetSiblingIndex(index);
		}
	}
}
