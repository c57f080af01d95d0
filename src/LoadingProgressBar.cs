using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A loading bar for a scene load: while shown it fills towards 90% over the expected load time,
/// and it is full once the next scene has loaded. It starts empty each time it is shown.
/// </summary>
public class LoadingProgressBar : MonoBehaviour
{
	private const float WAITING_FILL = 0.9f;

	[SerializeField]
	protected Image _progressBar;

	[SerializeField]
	private float _expectedLoadSeconds = 3f;

	private bool _sceneLoaded;

	protected virtual void OnEnable()
	{
		_sceneLoaded = false;
		_progressBar.fillAmount = 0f;
		SceneManager.sceneLoaded += HandleSceneLoaded;
	}

	protected virtual void OnDisable()
	{
		SceneManager.sceneLoaded -= HandleSceneLoaded;
	}

	protected virtual void Update()
	{
		if (_sceneLoaded)
		{
			_progressBar.fillAmount = 1f;
		}
		else
		{
			_progressBar.fillAmount = Mathf.MoveTowards(_progressBar.fillAmount, WAITING_FILL, WAITING_FILL * Time.deltaTime / Mathf.Max(0.01f, _expectedLoadSeconds));
		}
	}

	private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		_sceneLoaded = true;
	}
}
