/*
 * Opens the game settings manager when the button is clicked.
 */
using Snails;
using UnityEngine;

public class UIOpenSettingsButton : UIButtonOnClickHandler
{
	protected override void HandleOnClick()
	{
		UIGameSettingsManager.Instance.Open();
	}
}
