using System.Collections;
using Snails;
using UnityEngine;

/// <summary>
/// The snail's gun. The owner fires it with the fire button: each shot is a networked
/// Ammunition instantiated with AmmunitionNetworkData, until the magazine is empty and it reloads.
/// It also drives the owner's HUD (ammo count, reload timer, crosshair bloom, aim marker) and
/// the lock-on warning of weapons that can lock.
/// </summary>
public class BaseWeapon : MonoBehaviour, IAffectsAccuracy
{
	#region Member Variables
	[SerializeField]
	private WeaponAimManager _aimManager;

	/// <summary>
	/// Widest spread of a shot, in degrees, at zero accuracy.
	/// </summary>
	[SerializeField]
	private float _maxSpreadAngle = 8f;

	/// <summary>
	/// How long after a shot the crosshairs keep blooming.
	/// </summary>
	[SerializeField]
	private float _bloomDuration = 0.3f;

	private WeaponProfile _profile;
	private SnailController _snail;
	private int _shotsRemaining;
	private int _shotsFired;
	private bool _isReloading;
	private bool _triggerHeld;
	private float _nextShotTime;
	private float _lastShotTime = -100f;
	private Coroutine _reloadRoutine;

	private NetworkedSnailController _lockTarget;
	private float _lockTimer;
	private bool _isLocked;
	#endregion

	#region Properties
	public WeaponAimManager AimManager { get { return _aimManager; } }

	public WeaponProfile Profile { get { return _profile; } }

	public int ShotsRemaining { get { return _shotsRemaining; } }

	public bool IsReloading { get { return _isReloading; } }

	public bool IsReducing { get { return _triggerHeld || Time.time - _lastShotTime < _bloomDuration; } }

	private bool IsOwner { get { return _snail != null && _snail.IsLocal; } }
	#endregion

	#region Unity Methods
	private void Reset()
	{
		_aimManager = GetComponentInChildren<WeaponAimManager>();
	}

	private void Update()
	{
		if (!IsOwner || _profile == null)
		{
			return;
		}

		if (!_snail.ControlsEnabled)
		{
			_triggerHeld = false;
			return;
		}

		if (ObmeLorInput.GetButtonDown(ObmeLorInput.Options.Fire))
		{
			_triggerHeld = true;
		}
		if (ObmeLorInput.GetButtonUp(ObmeLorInput.Options.Fire))
		{
			_triggerHeld = false;
		}

		if (_triggerHeld && !_isReloading && Time.time >= _nextShotTime)
		{
			Fire();
		}

		if (_profile.CanLock)
		{
			UpdateLockOn();
		}
	}

	private void OnDestroy()
	{
		if (GameModeUIManager.IsInstantiated && GameModeUIManager.Instance.Crosshairs != null)
		{
			GameModeUIManager.Instance.Crosshairs.UnregisterAccuracyAffector(this);
		}
		SetLock(null);
	}
	#endregion

	#region Public Functions
	/// <summary>
	/// The local player's weapon: full profile, full magazine, and the HUD set up for it.
	/// </summary>
	public void LoadProfile(WeaponProfile profile)
	{
		SetProfile(profile);
		_shotsRemaining = profile.MagazineSize;
		_isReloading = false;

		if (GameModeUIManager.IsInstantiated)
		{
			GameModeUIManager ui = GameModeUIManager.Instance;
			if (ui.Crosshairs != null) ui.Crosshairs.SetProfile(profile);
			if (ui.WeaponDisplay != null) ui.WeaponDisplay.MagazineSize = profile.MagazineSize;
		}
		UpdateAmmoDisplay();
	}

	/// <summary>
	/// A remote copy's weapon only needs the profile (turn speeds of the barrel).
	/// </summary>
	public void SetProfile(WeaponProfile profile)
	{
		_profile = profile;
		if (_aimManager != null)
		{
			_aimManager.LoadProfile(profile);
		}
	}

	public void Init(SnailController snail)
	{
		_snail = snail;

		if (_aimManager != null)
		{
			_aimManager.Init(snail.IsLocal ? snail.Cam : null, snail.transform);
		}

		if (snail.IsLocal && GameModeUIManager.IsInstantiated)
		{
			GameModeUIManager ui = GameModeUIManager.Instance;
			if (ui.Crosshairs != null)
			{
				ui.Crosshairs.UnregisterAccuracyAffector(this);
				ui.Crosshairs.RegisterAccuracyAffector(this);
			}
			if (ui.AimIndicator != null)
			{
				ui.AimIndicator.Configure(this, snail.Cam);
			}
			UpdateAmmoDisplay();
		}
	}

	/// <summary>
	/// Ends any reload at once with a full magazine (used on respawn).
	/// </summary>
	public void FinishReload()
	{
		if (_reloadRoutine != null)
		{
			StopCoroutine(_reloadRoutine);
			_reloadRoutine = null;
		}

		_isReloading = false;
		if (_profile != null)
		{
			_shotsRemaining = _profile.MagazineSize;
		}

		if (IsOwner && GameModeUIManager.IsInstantiated && GameModeUIManager.Instance.ReloadTimer != null)
		{
			GameModeUIManager.Instance.ReloadTimer.CancelReload();
		}
		UpdateAmmoDisplay();
	}
	#endregion

	#region Firing
	private void Fire()
	{
		// RateOfFire is shots per second.
		_nextShotTime = Time.time + (_profile.RateOfFire > 0f ? 1f / _profile.RateOfFire : 0f);
		_lastShotTime = Time.time;

		float accuracy = GameModeUIManager.Accuracy;
		Transform muzzle = _aimManager != null ? _aimManager.Muzzle : transform;
		int volley = Mathf.Max(1, _profile.VolleySize);

		for (int i = 0; i < volley; i++)
		{
			_shotsFired++;
			// Every TracerFrequency-th shot shows a tracer; 0 means none.
			bool displayTracer = _profile.TracerFrequency > 0 && _shotsFired % _profile.TracerFrequency == 0;
			Quaternion rotation = Spread(muzzle.rotation, accuracy);
			SpawnAmmunition(muzzle.position, rotation, displayTracer, accuracy);
		}

		if (PlayerInfoManager.Instance != null && PhotonNetwork.inRoom)
		{
			PlayerInfoManager.Instance.RecordShot(PhotonNetwork.player.NickName, volley);
		}

		_shotsRemaining--;
		UpdateAmmoDisplay();

		if (_shotsRemaining <= 0)
		{
			_reloadRoutine = StartCoroutine(Reload());
		}
	}

	private Quaternion Spread(Quaternion aim, float accuracy)
	{
		float angle = (1f - Mathf.Clamp01(accuracy)) * _maxSpreadAngle;
		Vector2 offset = Random.insideUnitCircle * angle;
		return aim * Quaternion.Euler(offset.y, offset.x, 0f);
	}

	private void SpawnAmmunition(Vector3 position, Quaternion rotation, bool displayTracer, float accuracy)
	{
		object[] data = new AmmunitionNetworkData(position, _profile.ProjectileSpeed, _profile.ProjectileRotationSpeed, displayTracer, accuracy).ToData();

		GameObject shot;
		if (PhotonNetwork.inRoom)
		{
			shot = PhotonNetwork.Instantiate(_profile.ProjectilePrefab, position, rotation, 0, data);
		}
		else
		{
			// Offline there is no network instantiation, so the local copy is started by hand.
			GameObject prefab = Resources.Load<GameObject>(_profile.ProjectilePrefab);
			shot = prefab != null ? Instantiate(prefab, position, rotation) : null;
			if (shot != null)
			{
				shot.GetComponent<PhotonView>().instantiationData = data;
				shot.GetComponent<Ammunition>().OnPhotonInstantiate(new PhotonMessageInfo());
			}
		}

		if (shot == null)
		{
			Debug.LogErrorFormat("{0} could not fire its ammunition {1}", name, _profile.ProjectilePrefab);
			return;
		}

		shot.GetComponent<Ammunition>().Profile = _profile;
	}

	private IEnumerator Reload()
	{
		_isReloading = true;
		if (IsOwner && GameModeUIManager.IsInstantiated && GameModeUIManager.Instance.ReloadTimer != null)
		{
			GameModeUIManager.Instance.ReloadTimer.CountdownReload(_profile.ReloadSpeed);
		}

		yield return new WaitForSeconds(_profile.ReloadSpeed);

		_reloadRoutine = null;
		_isReloading = false;
		_shotsRemaining = _profile.MagazineSize;
		UpdateAmmoDisplay();
	}

	private void UpdateAmmoDisplay()
	{
		if (IsOwner && GameModeUIManager.IsInstantiated && GameModeUIManager.Instance.WeaponDisplay != null)
		{
			GameModeUIManager.Instance.WeaponDisplay.ShotsRemaining = _shotsRemaining;
		}
	}
	#endregion

	#region Lock On
	/// <summary>
	/// Holding the barrel on an enemy snail for the profile's LockTime locks on; the victim is told
	/// by the lock-on RPC, and told again when the lock is lost.
	/// </summary>
	private void UpdateLockOn()
	{
		NetworkedSnailController target = null;
		Collider aimed = _aimManager != null ? _aimManager.AimTarget() : null;
		if (aimed != null)
		{
			target = aimed.GetComponentInParent<NetworkedSnailController>();
			if (target != null && (target.photonView.isMine || TeamManager.Instance.IsOnSameTeam(PhotonNetwork.player, target.photonView.owner)))
			{
				target = null;
			}
		}

		if (target != _lockTarget)
		{
			SetLock(null);
			_lockTarget = target;
			_lockTimer = 0f;
		}

		if (_lockTarget != null && !_isLocked)
		{
			_lockTimer += Time.deltaTime;
			if (_lockTimer >= _profile.LockTime)
			{
				_isLocked = true;
				_lockTarget.SendLockedOnRPC(_lockTarget.photonView.owner, true);
			}
		}
	}

	private void SetLock(NetworkedSnailController target)
	{
		if (_isLocked && _lockTarget != null && PhotonNetwork.inRoom)
		{
			_lockTarget.SendLockedOnRPC(_lockTarget.photonView.owner, false);
		}

		_isLocked = false;
		_lockTarget = target;
	}
	#endregion
}
