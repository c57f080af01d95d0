/*
 * Lists news items. Awake shows a spinner, subscribes to the static Fetched event and starts a
 * fetch. Each result clears the container, adds one populated plate per item and hides the
 * spinner.
 */
using UnityEngine;

public class UINewsDisplay : MonoBehaviour
{
	[SerializeField]
	private ToggledUI _toggledUI;

	[SerializeField]
	private UINewsPlate _newsPlatePrefab;

	[SerializeField]
	private GameObject _loadingSpinner;

	[SerializeField]
	private Transform _container;

	void Awake()
	{
		_loadingSpinner.SetActive(true);

		TitleNewsManager.Fetched += FetchedNews;
		TitleNewsManager.Fetch();
	}

	private void OnDestroy()
	{
		TitleNewsManager.Fetched -= FetchedNews;
	}

	private void FetchedNews(System.Collections.Generic.List<TitleNewsData> newsItems)
	{
		// Clearing first means a repeated fetch replaces the plates instead of appending to them.
		_container.DestroyChildren();

		foreach(TitleNewsData newsItem in newsItems)
		{
			UINewsPlate newsPlate = GameObject.Instantiate(_newsPlatePrefab, _container);
			newsPlate.Populate(newsItem);
		}

		_loadingSpinner.SetActive(false);
	}
}
