using PlayFab;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Writes PlayFab errors to the log in one format.
	/// </summary>
	public static class PlayFabLogger
	{
		public static void LogPlayFabError(PlayFabError error)
		{
			Debug.LogErrorFormat("[PlayFab] {0}: {1}", error.Error, error.ErrorMessage);
		}
	}
}
