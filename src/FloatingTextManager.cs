/*
 * Spawns a floating text label on request from a global singleton. Each DisplayFloatingText
 * overload picks a prefab by FloatSpace through InstantiateFloatingText, then passes the start
 * position, text, colour, optional icon and float direction to the new label's SetText. Overloads
 * without a colour parameter use the serialized default colour, which starts as black.
 */
using System;
using UnityEngine;

public class FloatingTextManager : Utils.MonoBehaviourSingleton<FloatingTextManager>
{
	public enum FloatSpace
	{
		Worldspace,
		Screenspace
	}

	[SerializeField]
	private FloatingText _floatingTextPrefab;
	[SerializeField]
	private WorldLockedFloatingText _worldSpaceFloatingTextPrefab;

	[SerializeField]
	private Transform _screenSpaceParent;

	[SerializeField]
	private Color _defaultTextColor = Color.black;

	private Camera _mainCamera
	{
		get { return Camera.main; }
	}

	public void DisplayFloatingText(string text, Color textColor, Sprite icon, Vector3 startposition, FloatSpace scope = FloatSpace.Screenspace, bool floatsUp = true)
	{
		FloatingText floatingText = InstantiateFloatingText(scope);
		floatingText.SetText(startposition, text, textColor, icon, floatsUp);
	}

	public void DisplayFloatingText(string text, Color textColor, Vector3 startposition, FloatSpace scope = FloatSpace.Screenspace, bool floatsUp = true)
	{
		FloatingText floatingText = InstantiateFloatingText(scope);
		floatingText.SetText(startposition, text, textColor, floatsUp);
	}

	public void DisplayFloatingText(string text, Sprite icon, Vector3 startposition, FloatSpace scope = FloatSpace.Screenspace, bool floatsUp = true)
	{
		FloatingText floatingText = InstantiateFloatingText(scope);
		floatingText.SetText(startposition, text, _defaultTextColor, icon, floatsUp);
	}

	public void DisplayFloatingText(string text, Vector3 startposition, FloatSpace scope = FloatSpace.Screenspace, bool floatsUp = true)
	{
		FloatingText floatingText = InstantiateFloatingText(scope);
		floatingText.SetText(startposition, text, _defaultTextColor, floatsUp);
	}

	/// <summary>
	/// World-space labels are parented to this manager's own transform and screen-space ones to the
	/// serialized screen-space parent. WorldLockedFloatingText derives from FloatingText, so both
	/// prefabs come back as the same type.
	/// </summary>
	private FloatingText InstantiateFloatingText(FloatSpace scope)
	{
		switch (scope)
		{
			case FloatSpace.Worldspace:
				return Instantiate(_worldSpaceFloatingTextPrefab, transform);
			case FloatSpace.Screenspace:
				return Instantiate(_floatingTextPrefab, _screenSpaceParent);
			// Only reached by a FloatSpace value outside the two named members, such as one made
			// by casting an int.
			default:
				throw new ArgumentOutOfRangeException("Invalid FloatSpace scope");
		}
	}
}
