/*
 * Shows or hides a set of content objects to follow its Toggle. Start forces the toggle to the
 * default state before adding the listener. The listener changes the content only when the value
 * actually flips, which is tracked in _wasOn.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UITab : MonoBehaviour
{
	[SerializeField]
	protected Toggle _toggle;
	[SerializeField]
	protected bool _onByDefault;
	[SerializeField]
	protected GameObject[] _content;

	private bool _wasOn;

	public Toggle Toggle
	{
		get { return _toggle; }
	}

	private void Reset()
	{
		_toggle = GetComponent<Toggle>();
	}

	private void Start()
	{
		_toggle.isOn = _onByDefault;
		_wasOn = _toggle.isOn;
		SetContentState(_toggle.isOn);

		_toggle.onValueChanged.AddListener(OnValueChanged);
	}

	private void OnValueChanged(bool isOn)
	{
		if (isOn && !_wasOn)
		{
			SetContentState(true);
		}
		else if (!isOn && _wasOn)
		{
			SetContentState(false);
		}

		_wasOn = isOn;
	}

	private void SetContentState(bool isActive)
	{
		foreach (var content in _content)
		{
			content.SetActive(isActive);
		}
	}
}
