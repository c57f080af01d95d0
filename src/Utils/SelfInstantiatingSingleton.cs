/*
 * Plain-class singleton whose Instance constructs a new T on first read; the base constructor
 * registers it too.
 */
using UnityEngine;

namespace Utils
{
	public class SelfInstantiatingSingleton<T> : Singleton<T> where T : SelfInstantiatingSingleton<T>, new()
	{

		protected static T _instance;
		
		new public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}

				return _instance;
			}
		}

		~SelfInstantiatingSingleton()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
