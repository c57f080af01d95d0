/*
 * Shows a match loading screen that survives scene loads and displays the room's map and both
 * teams' players. ShowLoadingPopup loads and instantiates the prefab only while a static flag is
 * clear, then sets the flag. Awake then fills in the map info and player plates.
 * DestroyLoadingPopup removes the instance, and OnDestroy clears the flag so the popup can be
 * shown again.
 */
using System;
using System.Collections.Generic;
using Snails;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchLoadingPopup : MonoBehaviour
{
	protected static UIMatchLoadingPopup _instance = null;

	private const string LOADING_POPUP_PATH = "UIMatchLoadingPopup";

	private static bool _popupIsVisible;

	[SerializeField]
	private List<UIMatchLoadingPlate> _redTeamPlayerPlates;

	[SerializeField]
	private List<UIMatchLoadingPlate> _blueTeamPlayerPlates;

	[SerializeField]
	private Image _mapBackground;

	[SerializeField]
	private TextMeshProUGUI _mapName;

	[SerializeField]
	private TextMeshProUGUI _modeName;

	public static void ShowLoadingPopup()
	{
		if (!_popupIsVisible)
		{
			_popupIsVisible = true;

			GameObject ui = SkyVuResources.Instance.Load(LOADING_POPUP_PATH) as GameObject;

			UIMatchLoadingPopup._instance = GameObject.Instantiate(ui).GetComponent<UIMatchLoadingPopup>();
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		Resources.UnloadUnusedAssets();
		SetMatchInfo();
		PopulatePlayerPlates();
	}

	/// <summary>
	/// The local player's team always fills the blue plates and the other team fills the red ones.
	/// Each player takes the first remaining plate, which is then dropped from the list, so three
	/// teammates fill what were plates 0, 1 and 2.
	/// </summary>
	private void PopulatePlayerPlates()
	{
		Team teamOne = TeamManager.Instance.Teams[0];
		Team teamTwo = TeamManager.Instance.Teams[1];

		Team friendlyTeam, opponentTeam;
		if (PhotonNetwork.player.TeamId() == teamOne.TeamId)
		{
			friendlyTeam = teamOne;
			opponentTeam = teamTwo;
		}
		else
		{
			friendlyTeam = teamTwo;
			opponentTeam = teamOne;
		}

		foreach (PhotonPlayer teammate in friendlyTeam.Teammates)
		{
			_blueTeamPlayerPlates[0].Populate(teammate);
			_blueTeamPlayerPlates.RemoveAt(0);
		}

		foreach (PhotonPlayer opposingTeamPlayer in opponentTeam.Teammates)
		{
			_redTeamPlayerPlates[0].Populate(opposingTeamPlayer);
			_redTeamPlayerPlates.RemoveAt(0);
		}
	}

	private void SetMatchInfo()
	{
		// The map art and name change only when the room has a Level property; otherwise the
		// prefab's values stay.
		ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;
		if(roomProperties.ContainsKey("Level"))
		{
			string envName = (string)roomProperties["Level"];
			_mapBackground.sprite = SkyVuResources.Instance.Load<Sprite>(envName);
			_mapName.text = Constants.SceneNames.GetSceneFriendlyName(envName);
		}
	}

	public static void DestroyLoadingPopup()
	{
		System.GC.Collect();

		if (_instance != null)
		{
			Destroy(_instance.gameObject);
		}
	}

	private void OnDestroy()
	{
		_popupIsVisible = false;
	}
}
