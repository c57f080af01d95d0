using UnityEngine;
using System.Collections;
using Snails;

/// <summary>
/// Networked pickup whose claims are decided by the master client. Subclasses supply LoadProfile
/// and the Pickup effect.
/// </summary>
public abstract class BasePickup : Photon.PunBehaviour
{
	[SerializeField] protected float _respawnTimer = 1f;
	[SerializeField] string _catalogId;
	[SerializeField] protected GameObject _pickupItem;
	[SerializeField] protected float _initialSpawnTimer;

	/// <summary>
	/// _isClaimed marks the cooldown. _isPickingUp blocks repeat requests while one is pending.
	/// _lastPickupTime is PhotonNetwork.time when the last cooldown began, or -1 before any.
	/// </summary>
	bool _isClaimed;
	bool _isPickingUp;
	bool _isInitialSpawn = true;
	float _lastPickupTime = -1f;

	public abstract void LoadProfile(string catalogId);

	/// <summary>
	/// Handles the effect of the pickup. Should only ever be called on the PlayerController
	/// that picked up the item.
	/// </summary>
	[PunRPC]
	protected abstract void Pickup();

	/// <summary>
	/// Awake runs before Start, so the profile's timers replace the serialized ones before Start
	/// reads _initialSpawnTimer.
	/// </summary>
	protected virtual void Awake()
	{
		LoadProfile(_catalogId);
	}

	protected virtual void Start()
	{
		// Only the master runs the initial spawn timer, and it is not broadcast. Other clients ask
		// the master for the state instead.
		if (PhotonNetwork.player.IsMasterClient)
		{
			StartCoroutine(StartRespawnCoroutine(_initialSpawnTimer));
		}
		else
		{ 
			CheckLoadState();
		}
	}

	/// <summary>
	/// Calls RequestPickup on the master client. Only does this when a player
	/// who is controlling their player collides with this pickup, and this pickup is 
	/// not on cooldown.
	/// </summary>
	/// <param name="other"></param>
	protected virtual void OnTriggerStay(Collider other)
	{
		//we might get trigger events before this pickup is active (on initial spawn),
		//or we may have picked up already. This can avoid trying to pickup this
		//item twice.
		if (_isPickingUp)
		{
			return;
		}

		SnailController controller = other.GetComponent<SnailController>();

		//Only do this when the player colliding itself controls the snail.
		if (controller != null && controller.photonView.isMine)
		{
			RequestPickup();
		}
	}

	/// <summary>
	/// Normally, the pickup is initialized when the master client instantiates it.
	/// However, this is not the case for the players who join the network later,
	/// since the instantiation call is handled by the master client. This method
	/// requests the current state from the master client and sets itself as
	/// either active or inactive, depending on what the master client recommends.
	/// Waits until all players have joined the match before requesting.
	/// </summary>
	protected virtual void CheckLoadState()
	{
		//this pickup may have been destroyed before the callback fires.
		if (this == null)
		{
			return;
		}
		else if (GameManager.Instance.GameMode.AllPlayersAreConnectedToMatch)
		{
			// Sends the local PhotonPlayer so the master can reply to this player alone.
			photonView.RPC("RequestCurrentState", PhotonTargets.MasterClient, PhotonNetwork.player);
			// Unsubscribes so later AllPlayersConnectedToMatch events do not repeat the request.
			// When this was never subscribed, removing it has no effect.
			GameManager.Instance.GameMode.AllPlayersConnectedToMatch -= CheckLoadState;
		}
		else
		{
			// Retries when all players have connected. The this == null check covers a pickup
			// destroyed before then.
			GameManager.Instance.GameMode.AllPlayersConnectedToMatch += CheckLoadState;
		}
	}

	protected virtual void SetAttributes(PickupProfile profile)
	{
		_respawnTimer = profile.RespawnTimer;
		_initialSpawnTimer = profile.InitialSpawnTimer;
	}

	/// <summary>
	/// Blocks pickup from being claimed until the timer has expired.
	/// </summary>
	/// <param name="timer"></param>
	protected IEnumerator StartRespawnCoroutine(float timer)
	{
		// Hides and marks the item before any yield. The timestamp lets RequestCurrentState
		// compute the time left.
		_isClaimed = true;
		SetActiveState(false);
		_lastPickupTime = (float)PhotonNetwork.time;

		// The pending flag clears one frame after hiding. Requests made during the cooldown are
		// rejected by the master, because the item is inactive there.
		yield return null;
		_isPickingUp = false;
		yield return new WaitForSeconds(timer);

		SetActiveState(true);
		_isClaimed = false;
		_isPickingUp = false;
		// From here on, RequestCurrentState uses _respawnTimer rather than _initialSpawnTimer.
		_isInitialSpawn = false;
	}

	/// <summary>
	/// Calls the ClaimPickup RPC on the master client.
	/// 
	/// The master client coordinates item claims to ensure item claim atomicity between
	/// all players.
	/// </summary>
	protected virtual void RequestPickup()
	{
		_isPickingUp = true;
		photonView.RPC("ClaimPickup", PhotonTargets.MasterClient, PhotonNetwork.player);
	}

	/// <summary>
	/// Disables the pickup's behavior when on cooldown.
	/// </summary>
	/// <param name="isActive"></param>
	protected virtual void SetActiveState(bool isActive)
	{
		_pickupItem.SetActive(isActive);
	}

	/// <summary>
	/// Starts the respawn coroutine over all clients.
	/// </summary>
	[PunRPC]
	protected virtual void StartRespawn()
	{
		StartCoroutine(StartRespawnCoroutine(_respawnTimer));
	}

	/// <summary>
	/// Called by other players when one is joining the room. Responds to the player who
	/// requested the current state on whether or not this pickup is on cooldown, and,
	/// if so, for how long.
	/// </summary>
	/// <param name="requestor"></param>
	[PunRPC]
	protected void RequestCurrentState(PhotonPlayer requestor)
	{
		// -1 means available now. Example: cooldown started at 100.0 s, respawn timer 10 s, now
		// 104.5 s, so 5.5 s remain.
		float timeUntilActive = -1f;
		if (_isClaimed)
		{
			timeUntilActive = 
				_lastPickupTime + (_isInitialSpawn ? _initialSpawnTimer : _respawnTimer) - (float)PhotonNetwork.time;
		}
		photonView.RPC("ReceiveCurrentState", requestor, timeUntilActive);
	}

	/// <summary>
	/// Recieves the current state for this pickup, and starts its cooldown timer
	/// according to the master client's recommendation.
	/// 
	/// If the pickup recieves a positive value (cooldown), timeUntilActive contains the amount
	/// of time remaining in the timer. Otherwise, if the pickup is not on cooldown, it recieves
	/// a -1 return value and sets itself as active.
	/// </summary>
	/// <param name="timeUntilActive"></param>
	[PunRPC]
	protected void ReceiveCurrentState(float timeUntilActive)
	{
		// Zero or below, including a cooldown that ran out while the reply was in transit,
		// activates the item at once.
		if (timeUntilActive <= 0f)
		{
			_isClaimed = false;
			SetActiveState(true);
		}
		else
		{
			// The coroutine restarts the local timestamp at receipt, so this client times only the
			// remaining seconds.
			StartCoroutine(StartRespawnCoroutine(timeUntilActive));
		}
	}

	/// <summary>
	/// Only called on the master client.
	/// 
	/// If the pickup is not yet claimed, it calls two RPCs: one to the client who picked up the
	/// item, so that the effect of the pickup is applied to the right player, and the other to
	/// all clients (including that client), in order to start that client's cooldown.
	/// 
	/// If we were not the first to claim the pickup, a RejectClaim RPC is sent
	/// to the client whose RPC we rejected. This simply resets the _isPickingUp flag to allow the
	/// player to attempt to pickup an item again in the future.
	/// </summary>
	[PunRPC]
	protected void ClaimPickup(PhotonPlayer requestor)
	{
		// The master runs these RPCs one after another, so the first request sets _isClaimed and
		// later ones are rejected. The active check also rejects requests during the initial
		// spawn.
		if (!_isClaimed && _pickupItem.activeInHierarchy)
		{
			_isClaimed = true;
			// The effect is sent only to the requester, so it applies to that player alone.
			photonView.RPC("Pickup", requestor);
			// AllViaServer also reaches the master and the requester, so every client, this one
			// included, starts the same cooldown.
			photonView.RPC("StartRespawn", PhotonTargets.AllViaServer);
		}
		else
		{
			photonView.RPC("RejectClaim", requestor);
		}
	}

	/// <summary>
	/// Reset the _isPickingUp flag in order for the player to retry in the future
	/// after rejecting the pickup request.
	/// </summary>
	[PunRPC]
	protected void RejectClaim()
	{
		_isPickingUp = false;
	}
}
