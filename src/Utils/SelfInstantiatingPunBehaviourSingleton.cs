/*
 * Adds lazy creation to the Photon singleton: reading Instance when none exists makes a game
 * object named after T and adds the component. Awake keeps the first instance in this class's own
 * static field and destroys any later copy's object.
 */
using UnityEngine;

namespace Utils
{
	public class SelfInstantiatingPunBehaviourSingleton<T> : PunBehaviourSingleton<T> where T : SelfInstantiatingPunBehaviourSingleton<T>
	{
		private static T _instance;
		
		public static new T Instance
		{
			get
			{
				if (!IsInstantiated)
				{
					GameObject go = new GameObject(typeof(T).ToString());
					_instance = go.AddComponent<T>();
				}
				
				return _instance;
			}
		}

		public static new bool IsInstantiated
		{
			get { return _instance != null; }
		}

		protected override void Awake()
		{
			if (!IsInstantiated)
			{
				_instance = (T)this;
			}
			else if (_instance != this)
			{
				Destroy(gameObject);
			}
		}

		protected override void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
