/*
 * Allows one live instance per plain class T: the constructor throws if another is registered, and
 * the finalizer clears the reference for the registered object.
 */
using System;
using UnityEngine;

namespace Utils
{
	public class Singleton<T> where T : Singleton<T>
	{

		public static T Instance { get; private set; }
		public static bool IsInstantiated
		{
			get { return Instance != null; }
		}

		public Singleton()
		{
			if (IsInstantiated && Instance != this)
			{
				throw new Exception("You tried to instantiate another copy of this class when one exists. Don't do that.");
			}

			Instance = (T)this;
		}
		
		~Singleton()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
