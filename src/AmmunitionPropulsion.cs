/*
 * Base for a projectile's motion and tracer, with the launch motion itself left to subclasses
 * overriding Launch. Init re-enables the model and physics and records the start point. HasHit
 * stops motion at once on the local copy, while remote copies keep moving until Update finds them
 * at the impact distance or within 0.1 units of it. The tracer is a separate object made on first
 * display, fed the position each frame and hidden on disable.
 */
using UnityEngine;

public abstract class AmmunitionPropulsion : Photon.MonoBehaviour
{
    [SerializeField]
    private TracerController _tracerPrefab;

    [SerializeField]
    protected Rigidbody _rigidBody;

    [SerializeField]
    protected GameObject _model;
    
    private TracerController _tracer;

	private bool _displayTracer;
	protected bool _hasHit;
	protected Vector3 _whereIhit;
	protected Vector3 _startPosition;
	/// <summary>
	/// Static, so the tracers-local-only setting is read from config on the first Init of any
	/// projectile and reused afterwards.
	/// </summary>
	private static bool _hasSetTracerFromConfig = false;
	private static bool _localTracersOnly = true;

	public bool IsLocal
	{
		get { return !PhotonNetwork.inRoom || photonView.isMine || photonView.ownerId == 0; }
	}
	
	private void Reset()
	{
		_rigidBody = GetComponent<Rigidbody>();
	}

	protected virtual void Update()
	{
		if (_hasHit)
		{
			CheckForTravelCompletion();
		}

		if (_displayTracer && _tracer != null)
		{
			UpdateTracer();
		}
	}

	private void OnDisable()
	{
		if (_tracer != null)
		{
			_tracer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The tracer is not a child of the projectile, so it is destroyed with it.
	/// </summary>
	private void OnDestroy()
	{
		if (_tracer != null)
		{
			Destroy(_tracer.gameObject);
		}
	}

	public virtual void Init()
	{
		_hasHit = false;
		EnableMotion();
		_startPosition = transform.position;
		if (!_hasSetTracerFromConfig)
		{
			_localTracersOnly = ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.tracersLocalOnly) == 1;
			_hasSetTracerFromConfig = true;
		}
	}

	public virtual void HasHit(Vector3 whereIhit)
	{
		_hasHit = true;
		_whereIhit = whereIhit;
		if (IsLocal)
		{
			StopMotion();
		}
	}

	public virtual void Launch(float force, bool displayTracer)
	{
		_displayTracer = displayTracer;
		if (_displayTracer)
		{
			// Remote copies draw a tracer only when config allows tracers for everyone.
			if (IsLocal || !_localTracersOnly)
			{
				DisplayTracer();
			}
		}
	}
	
	public virtual void SetProfile(WeaponProfile profile) {}

	public virtual void SetRotationSpeed(float rotationSpeed) {}

	private void DisplayTracer()
	{
		if (_tracer == null)
		{
			_tracer = Instantiate(_tracerPrefab);
		}

		// Team colour applies only when everyone's tracers are shown in a room; otherwise the
		// prefab's colour stays.
		if (!_localTracersOnly && PhotonNetwork.inRoom)
		{
			IPlayer player = IdManager.GetPlayer(photonView.owner);
			if (player != null)
			{
				_tracer.TracerColor = player.CurrentTeamColor;
			}
		}
	}

	protected virtual void CheckForTravelCompletion()
	{
		float distanceFromStart = Vector3.Distance(_startPosition, transform.position);
		float distanceToTarget = Vector3.Distance(_startPosition, _whereIhit);

		// Comparing distances from the start means a remote copy that overshoots the impact point
		// still stops.
		bool hasReachedTarget = distanceFromStart >= distanceToTarget;

		if (!IsLocal)
		{
			if (hasReachedTarget || Vector3.Distance(transform.position, _whereIhit) < 0.1f)
			{
				StopMotion();
			}
		}
	}

	protected virtual void EnableMotion()
	{
		_model.SetActive(true);

		if (_rigidBody != null)
		{
			_rigidBody.useGravity = true;
			_rigidBody.isKinematic = false;
		}
	}

	protected virtual void StopMotion()
	{
		_model.SetActive(false);

		if (_rigidBody != null)
		{
			_rigidBody.velocity = Vector3.zero;
			_rigidBody.useGravity = false;
			_rigidBody.isKinematic = true;
		}

		// Clearing the flag ends tracer updates once the projectile stops.
		_displayTracer = false;
	}

	private void UpdateTracer()
	{
		_tracer.AddPosition(transform.position);
	}
}
