using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// NID Manager
/// 
/// Handles identifying network objects. So objects using 
/// the network will have a NID for each object. 
/// 
/// So you can still move around snails without Photon for early dev.
/// 
/// Snail movement WILL still use Photon Objects, just do routing through IdManager. 
/// 
/// </summary>

// Stores Ids
public static class IdManager
{
	// Dictionary for all gameobjects by their SceneId
	private static Dictionary<int, Identification> _sceneIdentificationsBySceneId = new Dictionary<int, Identification>();
	// Dictionary for all players, by OwnerId
	private static Dictionary<int, PlayerIdentification> _playerIdentificationsByPhotonOwnerID = new Dictionary<int, PlayerIdentification>();

	/// <summary>
	/// Each read consumes one id, giving 0, 1, 2 and so on. When the count reaches int.MaxValue it
	/// restarts at 0, so int.MaxValue is never issued. After that restart, an id still in the table
	/// makes the Add in AddSceneObject throw.
	/// </summary>
	private static int _nextSceneId
	{
		get 
		{ 
			int return_id = _sceneIdCount;

			_sceneIdCount++;

			if (_sceneIdCount == int.MaxValue)
			{
				Debug.LogWarning ("Resetting count to 0");
				_sceneIdCount = 0;
			}

			return return_id; 
		}
	}
	private static int _sceneIdCount = 0;

	// Id stuff
	public static Dictionary<int, PlayerIdentification> PlayerIdentifications { get { return new Dictionary<int, PlayerIdentification>(_playerIdentificationsByPhotonOwnerID); } }

	public static Dictionary<int, Identification> SceneIdentifications { get { return new Dictionary<int, Identification>(_sceneIdentificationsBySceneId); } }

	// Creates a player identification for a PhotonView and Player
	public static PlayerIdentification AddPlayer(PhotonView view, IPlayer player)
	{
        if (view == null)
        {
            throw new System.Exception("Trying to add a player for a non-existent view.");
        }

        // Players are keyed by their owner's ID, and a scene view has no owner.
        if ( view.owner == null )
        {
            throw new System.Exception("Trying to add a player for a scene object. No!");
        }

		// For a duplicate, the existing entry is returned and the new view and player are ignored.
		if (_playerIdentificationsByPhotonOwnerID.ContainsKey(view.owner.ID))
		{
			Debug.LogErrorFormat("Trying to add PlayerId that already exists: {0}", view.owner.ID);
			return _playerIdentificationsByPhotonOwnerID[view.owner.ID];
		}

		PlayerIdentification id = new PlayerIdentification(view, player);
		_playerIdentificationsByPhotonOwnerID.Add(view.owner.ID, id);
		return id;
	}

	public static PlayerIdentification GetPlayerIdentification(int photonOwnerId)
	{
		if (!_playerIdentificationsByPhotonOwnerID.ContainsKey(photonOwnerId))
			return null;

		return _playerIdentificationsByPhotonOwnerID[photonOwnerId];
	}

    public static int GetPhotonOwnerId(int photonViewId)
    {
        PhotonView obj = PhotonView.Find(photonViewId);
        
        if ( obj != null )
        {
            return obj.ownerId;
        }

        // When no live view has this number, falls back to a stored player whose Id equals it.
        // Returns -1 when neither matches.
        foreach (KeyValuePair<int, PlayerIdentification> pair in _playerIdentificationsByPhotonOwnerID )
		{
            if ( pair.Value.Id == photonViewId )
            {
                return pair.Key;
            }
        }

        return -1;
    }

	// Creates a scene identification, returns it to keep track of the object in the future. 
	// You might want to hold onto the identification for future communication.
	public static Identification AddSceneObject(string name, GameObject gameObject)
	{
		// Generate the next scene id
		int newSceneId = _nextSceneId;

		// Create our network reference
		Identification id = new Identification(newSceneId, name, gameObject);
		_sceneIdentificationsBySceneId.Add(newSceneId, id);

        return id;
	}

	// Gets the network identification by scene id
	public static Identification GetSceneIdentification(int uniqueId)
	{
		if(_sceneIdentificationsBySceneId.ContainsKey(uniqueId))
			return _sceneIdentificationsBySceneId[uniqueId];
		
		return null;
	}

	// Gets the player identification by GameObject
	public static PlayerIdentification GetPlayerIdentification(GameObject gameObject)
	{
		foreach(PlayerIdentification nid in _playerIdentificationsByPhotonOwnerID.Values)
			if(nid.OwnerGameObject == gameObject)
				return nid;
		
		return null;
	}

	// Gets the identification by GameObject
	// Checks the PlayerIdentifications first, SceneIdentifications second.
	public static Identification GetIdentification(GameObject gameObject)
	{
		// Check the PlayerIdentifications first
		foreach(PlayerIdentification nid in _playerIdentificationsByPhotonOwnerID.Values)
			if(nid.OwnerGameObject == gameObject)
				return nid;

		// Return SceneIdentification second
		foreach(Identification nid in _sceneIdentificationsBySceneId.Values)
			if(nid.OwnerGameObject == gameObject)
				return nid;
		
		return null;
	}

	public static void ClearLists()
	{
		_sceneIdentificationsBySceneId.Clear ();
		_playerIdentificationsByPhotonOwnerID.Clear ();
		// Resetting the counter makes scene ids start again at 0.
		_sceneIdCount = 0;
	}

	public static void RemovePlayer(int ownerId)
	{
		if (_playerIdentificationsByPhotonOwnerID.ContainsKey (ownerId)) 
		{
			_playerIdentificationsByPhotonOwnerID.Remove (ownerId);
		}
	}

	public static IPlayer GetPlayer(PhotonPlayer photonPlayer)
	{
		PlayerIdentification playerIdentification;
		_playerIdentificationsByPhotonOwnerID.TryGetValue(photonPlayer.ID, out playerIdentification);
		if (playerIdentification != null)
		{
			return playerIdentification.Player;
		}

		return null;
	}

	public static IPlayer GetPlayer(PhotonView photonView)
	{
		return GetPlayer(photonView.owner);
	}
}
