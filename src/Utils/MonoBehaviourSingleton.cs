using UnityEngine;

namespace Utils
{
	/// <summary>
	/// MonoBehaviour base that registers the first copy of T as Instance; a later copy destroys
	/// its whole GameObject.
	/// </summary>
	public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
	{
		public static T Instance { get; private set; }
		public static bool IsInstantiated
		{
			get { return Instance != null; }
		}

		protected virtual void Awake()
		{
			if (IsInstantiated && Instance != this)
			{
				Destroy(gameObject);
				return;
			}

			Instance = (T)this;
		}

		protected virtual void OnDestroy()
		{
			// Only the registered instance clears the slot, so destroying a duplicate cannot null
			// it.
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
