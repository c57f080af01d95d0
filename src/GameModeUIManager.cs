/*
 * Exposes the in-game HUD widgets assigned in the Inspector through read-only properties on a
 * scene singleton, so other code reaches them through Instance. Two static properties add guards,
 * so callers can read accuracy or change crosshair visibility without first checking that the
 * singleton exists.
 */
using UnityEngine;
using Snails;

public class GameModeUIManager : Utils.MonoBehaviourSingleton<GameModeUIManager>
{
	[SerializeField]
	private UIRadialHealthBarController _localHealthBar;

	[SerializeField]
	private UIInGameTimer _inGameTimer;

	[SerializeField]
	private HitIndicationManager _hitIndicator;

	[SerializeField]
	private UIReloadTimer _reloadTimer;

	[SerializeField]
	private UIWeaponDisplay _weaponDisplay;

	[SerializeField]
	private CrosshairsController _crosshairs;

	[SerializeField]
	private WeaponAimIndicator _aimIndicator;

	[SerializeField]
	private UIMatchEndPopup _matchEndPopup;

	[SerializeField]
	private UILockOnController _lockIndicator;

	[SerializeField]
	private CanvasGroup _crosshairVisuals;

	[SerializeField]
	private Transform _SelfDamageTextStartPos;


	/// <summary>
	/// Falls back to 1.0 when there is no instance or no crosshairs controller, so callers still
	/// get a usable value outside a match.
	/// </summary>
	public static float Accuracy
	{
		get
		{
			if (!IsInstantiated || Instance.Crosshairs == null)
				return 1.0f;

			return Instance.Crosshairs.Accuracy;
		}
	}


	/// <summary>
	/// Visibility lives only in the canvas group's alpha: any non-zero alpha reads as visible, and
	/// setting true or false writes 1 or 0. With no instance or no canvas group, the getter returns
	/// false and the setter does nothing.
	/// </summary>
	public static bool CrosshairsVisibile
	{
		get
		{
			return IsInstantiated && Instance.CrosshairVisuals != null && Instance.CrosshairVisuals.alpha != 0.0f;
		}

		set
		{
			if (IsInstantiated && Instance.CrosshairVisuals != null)
			{
				Instance.CrosshairVisuals.alpha = value ? 1.0f : 0.0f;
			}
		}
	}


	public UIRadialHealthBarController LocalHealthBar
	{
		get { return _localHealthBar; }
	}

	public UIInGameTimer InGameTimer
	{
		get { return _inGameTimer; }
	}

	public HitIndicationManager HitIndicator
	{
		get { return _hitIndicator; }
	}

	public UIReloadTimer ReloadTimer
	{
		get { return _reloadTimer; }
	}

	public UIWeaponDisplay WeaponDisplay
	{
		get { return _weaponDisplay; }
	}

	public CrosshairsController Crosshairs
	{
		get { return _crosshairs; }
	}

	public WeaponAimIndicator AimIndicator
	{
		get { return _aimIndicator; }
	}

	public UIMatchEndPopup MatchEndPopup
	{
		get { return _matchEndPopup; }
	}

	public UILockOnController LockIndicator
	{
		get { return _lockIndicator; }
	}

	public CanvasGroup CrosshairVisuals
	{
		get { return _crosshairVisuals; }
	}

	/// <summary>
	/// Reads the transform's world position on each access, so the value follows the transform if
	/// it moves.
	/// </summary>
	public Vector3 SelfDamageTextStartPos
	{
		get { return _SelfDamageTextStartPos.position; }
	}
}
