using UnityEngine;

/// <summary>
/// BasePickup implementation that heals the player.
/// </summary>
public class HealthPickup : BasePickup
{
	[SerializeField]
	float _amount;
	[SerializeField]
	float _healRate;
	[SerializeField]
	bool _instantaneous;

	public override void LoadProfile(string catalogId)
	{
		HealthPickupProfile profile = ProfileManager.Instance.GetHealthPickupProfile(catalogId);
		SetAttributes(profile);
	}

	protected void SetAttributes(HealthPickupProfile profile)
	{
		base.SetAttributes(profile);
		_amount = profile.Amount;
		_healRate = profile.Rate;
		_instantaneous = profile.Instantaneous;
	}

	/// <summary>
	/// When requesting to pickup health, we want to check first that the player is
	/// not at 100% before requesting.
	/// </summary>
	protected override void RequestPickup()
	{
		// A null health logs an error and returns without setting _isPickingUp, so the request is
		// retried on the next trigger step.
		Health health = IdManager.GetPlayer(PhotonNetwork.player).health;
		if (health == null)
		{
			Debug.LogErrorFormat("Photon player {0}'s health component is null!", PhotonNetwork.player.NickName);
			return;
		}
		// At full health nothing is sent and _isPickingUp stays false. OnTriggerStay keeps
		// retrying while the player is inside, so the pickup is claimed as soon as health drops.
		if (!health.IsAtMaxHealth)
		{
			base.RequestPickup();
		}
	}

	/// <summary>
	/// Heals the player with either the over-time recieving or instantaneous method.
	/// </summary>
	[PunRPC]
	protected override void Pickup()
	{
		// Runs only on the requesting client and heals that client's own player.
		Health health = IdManager.GetPlayer(PhotonNetwork.player).health;
		if (health != null)
		{
			if (_instantaneous)
			{
				health.InstantaneousHeal(_amount);
			}
			else
			{
				health.HealOverTime(_amount, _healRate);
			}
		}
	}
}
