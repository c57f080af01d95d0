using UnityEngine;

namespace Utils
{
	/// <summary>
	/// SelfInstantiatingMonoBehaviourSingleton whose instance, found or created, is kept across
	/// scene loads.
	/// </summary>
	public class PersistentSelfInstantiatingMonoBehaviourSingleton<T> : SelfInstantiatingMonoBehaviourSingleton<T> where T : PersistentSelfInstantiatingMonoBehaviourSingleton<T>
	{
		protected override void Awake()
		{
			base.Awake();

			if (IsInstantiated && Instance == this)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
