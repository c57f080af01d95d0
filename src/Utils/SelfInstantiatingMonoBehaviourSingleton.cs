/*
 * Adds lazy creation to a MonoBehaviour singleton: reading Instance when none exists builds a game
 * object named after the type and adds T. Awake registers the first instance in this class's own
 * field and destroys any other copy's object.
 */
using UnityEngine;

namespace Utils
{
	public class SelfInstantiatingMonoBehaviourSingleton<T> : MonoBehaviourSingleton<T> where T : SelfInstantiatingMonoBehaviourSingleton<T>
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
				_instance = GetComponent<T>();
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
