using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled particle effect that goes back to its SmartPool once it has finished playing.
/// </summary>
public class ParticleSystemDespawnOnPlayComplete : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem _particleSystem;

	public void Play()
	{
		if (_particleSystem == null)
		{
			_particleSystem = GetComponentInChildren<ParticleSystem>();
		}

		StopAllCoroutines();
		_particleSystem.Play();
		StartCoroutine(DespawnWhenComplete());
	}

	private IEnumerator DespawnWhenComplete()
	{
		yield return null;
		yield return new WaitUntil(() => _particleSystem == null || !_particleSystem.isPlaying);

		SmartPool.Despawn(gameObject);
	}
}
