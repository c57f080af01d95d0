/*
 * Shows reload progress as an image fill that climbs from 0 to 1 over the given length, with a
 * can't-fire overlay shown meanwhile. CancelReload stops it early and resets both.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UIReloadTimer : MonoBehaviour
{
	[SerializeField]
	private Image _reload;

	[SerializeField]
	private Image _cantFire;

	private void Start()
	{
		_reload.fillAmount = 0;
		_cantFire.gameObject.SetActive(false);
	}

	public void CountdownReload(float length)
	{
		StartCoroutine(CountdownReloadCoroutine(length));
	}

	public IEnumerator CountdownReloadCoroutine(float length)
	{
		_cantFire.gameObject.SetActive(true);
		// Progress grows by deltaTime / length each frame. A 2-second reload adds 0.5 per second,
		// which takes about 120 frames at 60 fps.
		float step = 1.0f / length;

		for (float time = 0.0f; time <= 1.0f; time += Time.deltaTime * step)
		{
			_reload.fillAmount = time;
			yield return null;
		}

		_reload.fillAmount = 0.0f;
		_cantFire.gameObject.SetActive(false);
	}

	public void CancelReload()
	{
		StopAllCoroutines();
		_reload.fillAmount = 0.0f;
		_cantFire.gameObject.SetActive(false);
	}
}
