using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// One news entry whose image is downloaded by file id.
/// </summary>
public class UINewsPlate : MonoBehaviour
{
	[SerializeField]
	private GameObject _loadingOverlay;

	[SerializeField]
	private TextMeshProUGUI _messageText;

	[SerializeField]
	private Image _image;

	private string _fileId;

	private Sprite _downloadedSprite;

	public void Populate(TitleNewsData titleNewsData)
	{
		_loadingOverlay.SetActive(true);

		_messageText.text = titleNewsData.Message;
		_fileId = titleNewsData.ImageFileId;

		// These are static events shared by all plates, so each handler checks the file id before
		// acting; a plate destroyed first leaves them in OnDestroy.
		RemoteFileManager.FileFetched += OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed += OnRemoteFileFetchFailed;
		RemoteFileManager.FetchFile(_fileId);
	}

	private void OnRemoteFileFetched(string fileId, byte[] data)
	{
		// Results for other files are ignored and the plate stays subscribed until its own file
		// arrives or fails.
		if (fileId != _fileId) { return; }

		RemoteFileManager.FileFetched -= OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

		// The 16×16 size is a placeholder; LoadImage resizes the texture to the decoded image.
		Texture2D texture = new Texture2D(16, 16);
		texture.LoadImage(data);
		texture.Apply();

		Rect rect = new Rect(0, 0, texture.width, texture.height);
		// Pivot at the centre and 100 pixels per unit.
		_image.sprite = Sprite.Create(texture, rect, Vector2.one * 0.5f, 100f);
		_downloadedSprite = _image.sprite;

		_loadingOverlay.SetActive(false);
	}

	private void OnRemoteFileFetchFailed(string fileId, string error)
	{
		if (fileId != _fileId) { return; }

		RemoteFileManager.FileFetched -= OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

		// On failure the text stays and the image remains as it was.
		_loadingOverlay.SetActive(false);
	}

	private void OnDestroy()
	{
		RemoteFileManager.FileFetched -= OnRemoteFileFetched;
		RemoteFileManager.FileFetchFailed -= OnRemoteFileFetchFailed;

		// The texture and sprite made from the download belong to this plate alone.
		if (_downloadedSprite != null)
		{
			Destroy(_downloadedSprite.texture);
			Destroy(_downloadedSprite);
		}
	}
}
