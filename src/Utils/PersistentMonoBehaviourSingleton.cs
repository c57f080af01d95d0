using UnityEngine;

namespace Utils
{
	/// <summary>
	/// MonoBehaviourSingleton whose registered instance is kept across scene loads; a duplicate
	/// brought in by a scene is destroyed as usual.
	/// </summary>
	public class PersistentMonoBehaviourSingleton<T> : MonoBehaviourSingleton<T> where T : PersistentMonoBehaviourSingleton<T>
	{
		protected override void Awake()
		{
			base.Awake();

			if (Instance == this)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
