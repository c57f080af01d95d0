using System.Collections;
using UnityEngine;

/// <summary>
/// The tombstone left where a snail died: it rises out of the ground at the death point.
/// </summary>
public class TombstoneController : MonoBehaviour
{
	[SerializeField]
	private float _riseDuration = 1f;

	[SerializeField]
	private float _riseDepth = 1f;

	private TombstoneProfile _profile;

	public TombstoneProfile Profile { get { return _profile; } }

	public void LoadProfile(TombstoneProfile profile)
	{
		_profile = profile;
		name = profile.GameItemId;
	}

	public void Rise(Vector3 position)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(RiseRoutine(position));
	}

	private IEnumerator RiseRoutine(Vector3 position)
	{
		Vector3 start = position - transform.up * _riseDepth;
		for (float t = 0f; t < _riseDuration; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, position, Mathf.SmoothStep(0f, 1f, t / _riseDuration));
			yield return null;
		}
		transform.position = position;
	}
}
