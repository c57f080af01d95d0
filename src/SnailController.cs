using System.Collections.Generic;
using Snails;
using UnityEngine;

/// <summary>
/// The player's snail. On Start it sets its parts going in order: the network sync (and the
/// IdManager entry), the hit boxes, the loadout, the owner's camera and controls. Other code
/// reaches the snail's parts, fade and controls through it.
/// </summary>
public class SnailController : Photon.MonoBehaviour, IPlayer
{
	#region Member Variables
	private NetworkedSnailController _networked;
	private EquipmentController _equipment;
	private DamageableController _damageable;
	private Health _health;
	private MovableController _movable;

	[SerializeField]
	private CameraStateController _cam;

	private List<Renderer> _renderers = new List<Renderer>();
	private float _fadePercentage = 1f;
	private bool _controlsEnabled;
	#endregion

	#region Properties
	public bool IsLocal { get { return !PhotonNetwork.inRoom || photonView.isMine; } }

	public int PhotonOwnerId { get { return photonView.ownerId; } }

	public float FadePercentage { get { return _fadePercentage; } }

	/// <summary>
	/// While set, only forced fades change the snail's opacity.
	/// </summary>
	public bool FreezeFade { get; set; }

	public bool ControlsEnabled { get { return _controlsEnabled; } }

	public CameraStateController Cam { get { return _cam; } }

	public BaseWeapon Weapon { get { return _equipment != null ? _equipment._weapon : null; } }

	public Health health { get { return _health; } }

	public Color CurrentTeamColor
	{
		get
		{
			TeamManager teams = TeamManager.Instance;
			if (photonView.owner != null && teams.Teams != null)
			{
				Team team = teams.GetTeam(photonView.owner.TeamId());
				if (team != null)
				{
					return team.TeamColor;
				}
			}
			return Color.white;
		}
	}
	#endregion

	#region Unity Methods
	/// <summary>
	/// The snail's own parts all sit on its root object.
	/// </summary>
	private void Awake()
	{
		_networked = GetComponent<NetworkedSnailController>();
		_equipment = GetComponent<EquipmentController>();
		_damageable = GetComponent<DamageableController>();
		_health = GetComponent<Health>();
		_movable = GetComponent<MovableController>();
	}

	private void Start()
	{
		if (IsLocal && _cam != null)
		{
			_cam.Activate();
		}

		_networked.Init();

		// The shooter's client finds hits on its copies of the other snails, so the owner's own
		// hit boxes are not needed in a room.
		if (PhotonNetwork.inRoom && IsLocal)
		{
			_damageable.DisableForLocalPlayer();
		}
		else
		{
			_damageable.Init();
		}

		_equipment.Init();

		if (IsLocal)
		{
			EnableControls();
		}
		else
		{
			DisableControls();
		}

		GetRenderers();
	}
	#endregion

	#region Public Functions
	public void EnableControls()
	{
		_controlsEnabled = true;
		if (_movable != null)
		{
			_movable.ControlsEnabled = IsLocal;
		}
	}

	public void DisableControls()
	{
		_controlsEnabled = false;
		if (_movable != null)
		{
			_movable.ControlsEnabled = false;
			_movable.Stop();
		}
	}

	public void ResetWeaponRotation()
	{
		if (Weapon != null && Weapon.AimManager != null)
		{
			Weapon.AimManager.ResetRotation();
		}
	}

	/// <summary>
	/// Caches the renderers of the body and everything equipped on it.
	/// </summary>
	public void GetRenderers()
	{
		_renderers = new List<Renderer>(GetComponentsInChildren<Renderer>(true));
	}

	public void SetRendererState(bool visible)
	{
		foreach (Renderer r in _renderers)
		{
			if (r != null)
			{
				r.enabled = visible;
			}
		}
	}

	/// <summary>
	/// Sets the snail's opacity (0 invisible, 1 solid). A frozen fade changes only when forced.
	/// </summary>
	public void Fade(float percent, bool force)
	{
		if (FreezeFade && !force)
		{
			return;
		}

		_fadePercentage = Mathf.Clamp01(percent);
		foreach (Renderer r in _renderers)
		{
			if (r == null)
			{
				continue;
			}
			Color c = r.material.color;
			c.a = _fadePercentage;
			r.material.color = c;
		}
	}
	#endregion
}
