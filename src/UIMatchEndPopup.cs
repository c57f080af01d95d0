using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shown when the match ends: victory, defeat or draw for the local player's team, and both
/// teams' scores (team 0 red, team 1 blue).
/// </summary>
public class UIMatchEndPopup : MonoBehaviour
{
	private const string VICTORY = "VICTORY";
	private const string DEFEAT = "DEFEAT";
	private const string DRAW = "DRAW";

	[SerializeField]
	private GameObject _container;

	[SerializeField]
	private TextMeshProUGUI _resultText;

	[SerializeField]
	private TextMeshProUGUI _scoreText;

	private void Awake()
	{
		_container.SetActive(false);
	}

	public void Show(Enums.TeamNumbers winner, int localTeamId)
	{
		if (winner == Enums.TeamNumbers.None || winner == Enums.TeamNumbers.Spectator)
		{
			_resultText.text = DRAW;
		}
		else
		{
			_resultText.text = (int)winner == localTeamId ? VICTORY : DEFEAT;
		}

		Dictionary<int, Team> teams = TeamManager.Instance.Teams;
		if (teams != null && teams.ContainsKey(0) && teams.ContainsKey(1))
		{
			_scoreText.text = string.Format("Red {0} - {1} Blue", teams[0].Score, teams[1].Score);
		}
		else
		{
			_scoreText.text = string.Empty;
		}

		_container.SetActive(true);
	}

	public void Hide()
	{
		_container.SetActive(false);
	}
}
