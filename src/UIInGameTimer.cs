using Snails;
using TMPro;
using UnityEngine;

/// <summary>
/// The match clock on the HUD, "m:ss" of time left; before the start it shows the seconds until
/// the match begins.
/// </summary>
public class UIInGameTimer : MonoBehaviour
{
	private const string STARTING_FORMAT = "Starting in {0}";

	[SerializeField]
	private TextMeshProUGUI _timerText;

	private bool _subscribed;

	private void Update()
	{
		// The game mode of a match is made before its map loads, but a timer placed before that
		// waits for it.
		if (!_subscribed && GameManager.IsInstantiated && GameManager.Instance.HasGameMode)
		{
			GameManager.Instance.UpdateGameTime += HandleUpdateGameTime;
			_subscribed = true;
		}
	}

	private void OnDestroy()
	{
		if (_subscribed && GameManager.IsInstantiated)
		{
			GameManager.Instance.UpdateGameTime -= HandleUpdateGameTime;
		}
	}

	private void HandleUpdateGameTime(float secondsLeft, bool matchClockRunning)
	{
		int seconds = Mathf.CeilToInt(secondsLeft);
		if (matchClockRunning)
		{
			_timerText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
		}
		else
		{
			_timerText.text = string.Format(STARTING_FORMAT, seconds);
		}
	}
}
