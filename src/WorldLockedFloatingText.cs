/*
 * Each positioning call projects the label's world position through the main camera into screen
 * space.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class WorldLockedFloatingText : FloatingText
{
	protected override void PositionOnScreen()
	{
		Vector2 screenPos = Camera.main.WorldToScreenPoint(_position);
		_rect.position = screenPos;
	}
}
