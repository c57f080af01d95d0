/*
 * A switch whose handle slides between x = 0 (off) and the serialized right position (on). Awake
 * wires the Button's click to OnClick. A click animates the handle, flips the state, then raises
 * the Toggled C# event and the inspector UnityEvent with the new value.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(RectTransform))]
public class UIToggleButton : MonoBehaviour
{
	[SerializeField]
	private RectTransform _handle;
	[SerializeField]
	private bool _on;
	[SerializeField]
	private ToggleButtonEventType _onToggleEvent;

	private Button _button;

	[SerializeField]
	private float _changeDuration = .25f;
	[SerializeField]
	private float _rightPos = 41f;

	private event Action<bool> _toggled;
	public event Action<bool> Toggled
	{
		add { _toggled += value; }
		remove { _toggled -= value; }
	}

	/// <summary>
	/// The setter stops a running slide, jumps the handle with no animation and raises no events,
	/// unlike a click.
	/// </summary>
	public bool On
	{
		get { return _on; }
		set
		{
			StopAllCoroutines();
			_on = value;
			if (_on)
			{
				MoveToOn();
			}
			else
			{
				MoveToOff();
			}
		}
	}

	private void Awake()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClick);
	}

	[Serializable]
	public class ToggleButtonEventType : UnityEngine.Events.UnityEvent<bool>
	{
	}

	private void OnClick()
	{
		if (_on)
		{
			FlipOff();
		}
		else
		{
			FlipOn();
		}
		// The state flips after the slide starts, so listeners receive the new value.
		_on = !_on;

		if (_toggled != null)
		{
			_toggled(_on);
		}

		_onToggleEvent.Invoke(_on);
	}

	private void FlipOn()
	{
		// Stopping first keeps two slides from fighting over the handle when clicks come faster
		// than the animation.
		StopAllCoroutines();
		StartCoroutine(SlideToPosition(_rightPos));
	}

	private void FlipOff()
	{
		StopAllCoroutines();
		StartCoroutine(SlideToPosition(0));
	}

	private IEnumerator SlideToPosition(float pos)
	{
		Vector2 start = _handle.anchoredPosition;
		Vector2 end = new Vector2(pos, start.y);
		// With the default 0.25 s duration the step is 4, so time passes 1 after about a quarter
		// second. SmoothStep eases the start and end of the move.
		float step = 1.0f / _changeDuration;
		for (float time = 0.0f; time <= 1.0f; time += Time.deltaTime * step)
		{
			_handle.anchoredPosition = Vector2.Lerp(start, end, Mathf.SmoothStep(0, 1, time));
			yield return null;
		}
		// The loop ends with time just past 1, so the last frame may stop short of the end; this
		// line sets the exact position.
		_handle.anchoredPosition = end;
	}

	private void MoveToOn()
	{
		_handle.anchoredPosition = new Vector2(_rightPos, _handle.anchoredPosition.y);
	}

	private void MoveToOff()
	{
		_handle.anchoredPosition = new Vector2(0, _handle.anchoredPosition.y);
	}
}
