using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefab manager is given prefabs via the inspector and 
/// can dynamically load a prefab based on a string provided
/// as the gameItemId.
/// </summary>
public class PrefabManager : Utils.MonoBehaviourSingleton<PrefabManager> {

	[System.Serializable]
	public struct PrefabDetails{
		public string gameItemId;
		public GameObject go;
	}

	[SerializeField] private List<PrefabDetails>_prefabs;
	
	private Dictionary <string, GameObject> _prefabsById = new Dictionary<string, GameObject>();

	/// <summary>
	/// Each gameItemId must be unique in _prefabs, because a duplicate makes Dictionary.Add throw
	/// during Awake.
	/// </summary>
	protected override void Awake () {
		base.Awake ();

		if (this._prefabs != null) {
			this._prefabs.ForEach (prefab => {
				this._prefabsById.Add (prefab.gameItemId, prefab.go);
			});
		}
	}
	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public GameObject GetPrefab(string gameItemId){
		GameObject prefab;
		this._prefabsById.TryGetValue (gameItemId, out prefab);
		return prefab;
	}
	public T GetGenericPrefab<T>(string gameItemId){
		GameObject prefab;
		this._prefabsById.TryGetValue (gameItemId, out prefab);
		return prefab != null ? prefab.GetComponent<T>() : default(T);
	}
}
