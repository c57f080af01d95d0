using TMPro;
using UnityEngine;

/// <summary>
/// A name tag that follows one lobby snail on screen. Depth grows as the snail comes closer to the
/// camera, so nearer tags are drawn in front. The tag takes itself off the canvas once its snail
/// is gone.
/// </summary>
public class UILobbyPlayerInfo : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _nameText;

	[SerializeField]
	private Vector3 _worldOffset = new Vector3(0f, 1.5f, 0f);

	private Transform _playerTransform;
	private PhotonView _playerPhotonView;
	private int _viewId;

	/// <summary>
	/// Minus the distance from the camera; hidden tags are furthest back.
	/// </summary>
	public float Depth { get; private set; }

	public void Init(Transform playerTransform, PhotonView playerPhotonView)
	{
		_playerTransform = playerTransform;
		_playerPhotonView = playerPhotonView;
		_viewId = playerPhotonView.viewID;
		_nameText.text = playerPhotonView.owner != null ? playerPhotonView.owner.NickName : string.Empty;
		UpdatePosition();
	}

	private void LateUpdate()
	{
		if (_playerTransform == null)
		{
			LobbyPlayerUIManager.TryRemoveFromCanvas(_viewId);
			return;
		}
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return;
		}

		Vector3 screenPoint = camera.WorldToScreenPoint(_playerTransform.position + _worldOffset);
		bool inFront = screenPoint.z > 0f;
		_nameText.gameObject.SetActive(inFront);
		transform.position = new Vector3(screenPoint.x, screenPoint.y, 0f);
		Depth = inFront ? -screenPoint.z : float.MinValue;
	}
}
