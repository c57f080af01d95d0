/*
 * Fetches a remote image by a serialized file id and shows it on an image that stays hidden until
 * the download succeeds. The handlers subscribe to static events that other listeners share, so
 * each handler ignores other file ids and unsubscribes after its own result. OnDestroy
 * unsubscribes in case no result arrived.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITVDisplayController : MonoBehaviour
{
	[SerializeField]
	private string _fileId;

	[SerializeField]
	private Image _tvImage;

	private void Awake()
	{
		_tvImage.gameObject.SetActive(false);
		FetchTVImage();
	}

	private void OnDestroy()
	{
		RemoteFileManager.FileFetched -= OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;
	}

	private void FetchTVImage()
	{
		RemoteFileManager.FileFetched += OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed += OnRemoteFileFetchFailed;
		RemoteFileManager.FetchFile(_fileId);
	}

	private void OnRemoteFileFetched(string fileId, byte[] data)
	{
		if (fileId != _fileId) { return; }

		RemoteFileManager.FileFetched -= OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

		// The 16x16 size is only a starting size; LoadImage resizes the texture to the decoded
		// image. The sprite then uses the texture's full area, a centred pivot and 100 pixels per
		// unit.
		Texture2D texture = new Texture2D(16, 16);
		texture.LoadImage(data);
		texture.Apply();

		Rect rect = new Rect(0, 0, texture.width, texture.height);
		_tvImage.sprite = Sprite.Create(texture, rect, Vector2.one * 0.5f, 100f);
		_tvImage.gameObject.SetActive(true);
	}

	private void OnRemoteFileFetchFailed(string fileId, string error)
	{
		if (fileId != _fileId) { return; }

		RemoteFileManager.FileFetched -= OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

		_tvImage.gameObject.SetActive(false);
	}
}
