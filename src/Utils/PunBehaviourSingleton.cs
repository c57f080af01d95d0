/*
 * Keeps one live instance of a Photon behaviour type: a later copy destroys its own game object in
 * Awake, and the static reference clears when the registered instance is destroyed.
 */
using UnityEngine;
using Photon;

namespace Utils
{
	public class PunBehaviourSingleton<T> : PunBehaviour where T : PunBehaviourSingleton<T>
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
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
