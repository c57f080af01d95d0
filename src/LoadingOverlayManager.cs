using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

/// <summary>
/// Persists across scene loads so the overlay can stay up while one scene is replaced by the next.
/// </summary>
public class LoadingOverlayManager : PersistentMonoBehaviourSingleton<LoadingOverlayManager>
{
	[SerializeField]
	private GameObject _container;


	public static void ShowForSceneLoad()
	{
		Instance.ShowForSceneLoadMethod();
	}

	/// <summary>
	/// Show and Hide bypass the scene-load hook, so the caller has to hide the overlay itself.
	/// </summary>
	public static void Show()
	{
		Instance._container.SetActive(true);
	}

	public static void Hide()
	{
		Instance._container.SetActive(false);
	}

	protected override void Awake()
	{
		base.Awake();

		_container.SetActive(false); // Just in case a loading overlay is left in the game view
	}

	private void ShowForSceneLoadMethod()
	{
		_container.SetActive(true);

		// Unsubscribes itself in OnSceneLoaded, so each call hides the overlay after exactly one
		// scene load.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;

		// Have some small amount of delay between end of scene load and stop loading overlay, because it will appear in the first few frames regardless
		StartCoroutine(HideAfterSeconds(0.5f));
	}

	private IEnumerator HideAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		_container.SetActive(false);
	}
}
