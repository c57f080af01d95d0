using System;
using System.Collections;
using Snails;
using UnityEngine;

/// <summary>
/// The snail's hit points. Its owner is the authority: damage routed to the owner by the
/// DamageableController lowers it, every hit is scored through MatchInfoSyncer, and at zero the
/// snail dies on every client (the Died event drives the OnDeathController). It regenerates after
/// a delay without damage and can be healed by pickups.
/// </summary>
public class Health : Photon.MonoBehaviour
{
	#region Member Variables
	private DamageableController _damageable;

	[SerializeField]
	private float _maxHealth = 100f;

	[SerializeField]
	private float _regenRate = 0f;

	[SerializeField]
	private float _regenDelay = 4f;

	private float _current;
	private bool _isDead;
	private float _lastDamageTime = -100f;
	private Coroutine _healOverTime;

	private event Action _died;
	private event Action<float, float> _healthChanged;
	#endregion

	#region Properties
	public float Current { get { return _current; } }

	public float MaxHealth { get { return _maxHealth; } }

	public bool IsDead { get { return _isDead; } }

	public bool IsAtMaxHealth { get { return _current >= _maxHealth; } }

	private bool IsOwner { get { return !PhotonNetwork.inRoom || photonView.isMine; } }

	/// <summary>
	/// Raised on every client when this snail dies.
	/// </summary>
	public event Action Died
	{
		add { _died += value; }
		remove { _died -= value; }
	}

	/// <summary>
	/// Current and maximum health, raised on the owner whenever either changes.
	/// </summary>
	public event Action<float, float> HealthChanged
	{
		add { _healthChanged += value; }
		remove { _healthChanged -= value; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		_current = _maxHealth;
	}

	private void Start()
	{
		_damageable = GetComponent<DamageableController>();
		if (_damageable != null)
		{
			_damageable.Damaged += OnDamaged;
		}
		RaiseHealthChanged();
	}

	private void OnDestroy()
	{
		if (_damageable != null)
		{
			_damageable.Damaged -= OnDamaged;
		}
	}

	private void Update()
	{
		// Regeneration starts once the snail has gone _regenDelay seconds without damage.
		if (IsOwner && !_isDead && _regenRate > 0f && _current < _maxHealth && Time.time - _lastDamageTime >= _regenDelay)
		{
			SetCurrent(_current + _regenRate * Time.deltaTime);
		}
	}
	#endregion

	#region Public Functions
	public void LoadProfile(WeaponProfile profile)
	{
		if (profile.MaxHealth > 0f)
		{
			_maxHealth = profile.MaxHealth;
		}
		_regenRate = profile.HealthRegenRate;
		_regenDelay = profile.HealthRegenDelay;
		SetCurrent(_maxHealth);
	}

	/// <summary>
	/// Back to full health and alive (on respawn); the other clients learn the snail lives again.
	/// </summary>
	public void ResetHealth()
	{
		StopHealOverTime();
		_isDead = false;
		_lastDamageTime = -100f;
		SetCurrent(_maxHealth);

		if (PhotonNetwork.inRoom && photonView.isMine)
		{
			photonView.RPC("RpcRevived", PhotonTargets.Others);
		}
	}

	public void InstantaneousHeal(float amount)
	{
		if (_isDead)
		{
			return;
		}
		SetCurrent(_current + amount);
	}

	/// <summary>
	/// Heals amount in total at rate points per second; damage does not stop it, death does.
	/// </summary>
	public void HealOverTime(float amount, float rate)
	{
		if (_isDead)
		{
			return;
		}
		StopHealOverTime();
		_healOverTime = StartCoroutine(HealOverTimeRoutine(amount, rate));
	}
	#endregion

	#region Damage
	private void OnDamaged(float amount, PhotonPlayer damager, Vector3 hitPoint)
	{
		if (IsOwner)
		{
			TakeDamage(amount, damager, hitPoint);
		}
		else if (FloatingTextManager.IsInstantiated)
		{
			// The attacker sees the damage dealt where the shot landed.
			FloatingTextManager.Instance.DisplayFloatingText(amount.ToString("F0"), Color.white, hitPoint, FloatingTextManager.FloatSpace.Worldspace);
		}
	}

	private void TakeDamage(float amount, PhotonPlayer damager, Vector3 hitPoint)
	{
		if (_isDead || amount <= 0f)
		{
			return;
		}

		StopHealOverTime();
		_lastDamageTime = Time.time;
		float dealt = Mathf.Min(amount, _current);
		SetCurrent(_current - amount);
		bool isKillingBlow = _current <= 0f;

		ShowHitFeedback(amount, hitPoint);

		DamageInfo info = new DamageInfo()
		{
			Attacker = damager,
			Victim = photonView.owner,
			DamageAmount = dealt,
			IsKillingBlow = isKillingBlow,
			TypeOfDamage = damager == photonView.owner ? Enums.DamageType.BySuicide : Enums.DamageType.ByWeapon,
			Position = transform.position,
			DamagingGameItemLabel = WeaponIdOf(damager)
		};

		if (PhotonNetwork.inRoom && damager != null && MatchInfoSyncer.IsInstantiated)
		{
			MatchInfoSyncer.RecordHit(info);
		}

		if (isKillingBlow)
		{
			Die(info);
		}
	}

	private void ShowHitFeedback(float amount, Vector3 hitPoint)
	{
		if (GameModeUIManager.IsInstantiated)
		{
			GameModeUIManager ui = GameModeUIManager.Instance;
			if (ui.HitIndicator != null)
			{
				ui.HitIndicator.IndicateHit(hitPoint, transform);
			}
			if (FloatingTextManager.IsInstantiated)
			{
				FloatingTextManager.Instance.DisplayFloatingText("-" + amount.ToString("F0"), Color.red, ui.SelfDamageTextStartPos, FloatingTextManager.FloatSpace.Screenspace);
			}
		}

		if (ScreenFlasher.IsInstantiated)
		{
			ScreenFlasher.Instance.FlashScreen(Color.red);
		}
	}

	private static string WeaponIdOf(PhotonPlayer player)
	{
		SnailController snail = player != null ? IdManager.GetPlayer(player) as SnailController : null;
		if (snail != null && snail.Weapon != null && snail.Weapon.Profile != null)
		{
			return snail.Weapon.Profile.GameItemId;
		}
		return string.Empty;
	}

	private void Die(DamageInfo info)
	{
		_isDead = true;
		StopHealOverTime();

		if (GameManager.IsInstantiated)
		{
			GameManager.Instance.RaisePlayerKilled(info);
		}

		if (PhotonNetwork.inRoom)
		{
			photonView.RPC("RpcDied", PhotonTargets.Others);
		}

		RaiseDied();
	}

	[PunRPC]
	private void RpcDied()
	{
		_isDead = true;
		_current = 0f;
		RaiseDied();
	}

	[PunRPC]
	private void RpcRevived()
	{
		_isDead = false;
		_current = _maxHealth;
	}
	#endregion

	#region Helpers
	private IEnumerator HealOverTimeRoutine(float amount, float rate)
	{
		float healed = 0f;
		while (healed < amount && !_isDead)
		{
			float step = Mathf.Min(rate * Time.deltaTime, amount - healed);
			healed += step;
			SetCurrent(_current + step);
			yield return null;
		}
		_healOverTime = null;
	}

	private void StopHealOverTime()
	{
		if (_healOverTime != null)
		{
			StopCoroutine(_healOverTime);
			_healOverTime = null;
		}
	}

	private void SetCurrent(float value)
	{
		_current = Mathf.Clamp(value, 0f, _maxHealth);
		RaiseHealthChanged();
	}

	private void RaiseHealthChanged()
	{
		if (!IsOwner)
		{
			return;
		}

		if (_healthChanged != null)
		{
			_healthChanged(_current, _maxHealth);
		}

		if (GameModeUIManager.IsInstantiated && GameModeUIManager.Instance.LocalHealthBar != null)
		{
			GameModeUIManager.Instance.LocalHealthBar.SetHealth(_current, _maxHealth);
		}
	}

	private void RaiseDied()
	{
		if (_died != null)
		{
			_died();
		}
	}
	#endregion
}
