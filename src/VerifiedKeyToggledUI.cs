/*
 * A key-toggled panel that can refuse to open or close through an IToggleVerifiable found on
 * optional serialized objects. Start resolves those components; when no object is set for a
 * direction, that direction is always allowed. A refused toggle leaves the panel as it is and
 * calls the verifier's matching notify method.
 */
using UnityEngine;

[RequireComponent(typeof(IToggleVerifiable))]
public class VerifiedKeyToggledUI : KeyToggledUI
{
	[SerializeField]
	private GameObject _onOpenVerifiableGameObject;
	[SerializeField]
	private GameObject _onCloseVerifiableGameObject;

	private IToggleVerifiable _onOpenVerifiable;
	private IToggleVerifiable _onCloseVerifiable;

	private void Start()
	{
		if (_onOpenVerifiableGameObject != null)
		{
			_onOpenVerifiable = _onOpenVerifiableGameObject.GetComponent<IToggleVerifiable>();
		}

		if (_onCloseVerifiableGameObject != null)
		{
			_onCloseVerifiable = _onCloseVerifiableGameObject.GetComponent<IToggleVerifiable>();
		}
	}

	protected override void HandleToggleInput()
	{
		if (IsShown)
		{
			if (_onCloseVerifiable == null || _onCloseVerifiable.CanClose())
			{
				Hide();
			}
			else if (_onCloseVerifiable != null)
			{
				_onCloseVerifiable.NotifyCantClose();
			}
		}
		else
		{
			if (_onOpenVerifiable == null || _onOpenVerifiable.CanOpen())
			{
				Show(false);
			}
			else if (_onOpenVerifiable != null)
			{
				_onOpenVerifiable.NotifyCantOpen();
			}
		}
	}
}
