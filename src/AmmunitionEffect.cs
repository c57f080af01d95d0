/*
 * Base for what a projectile does on impact, with the actual result left to ApplyEffect in
 * subclasses. Only the local copy (offline, owned, or with owner id 0) looks for hits. It does so
 * both by trigger contact and by a capsule sweep each physics step from the last to the current
 * collider centre, so a fast projectile cannot step past a thin collider unseen. A hit goes
 * through Hit, which acts only offline or on the owning client. Offline it plays the impact,
 * applies the effect and destroys after a second. In a room it first broadcasts
 * TriggerImpactEffect to every client.
 */
using System.Collections;
using UnityEngine;

public abstract class AmmunitionEffect : Photon.PunBehaviour
{
	[SerializeField]
	protected Collider _collider;

	[SerializeField]
	protected AmmunitionPropulsion _propulsion;

	[SerializeField]
	protected LayerMask _affectableLayers;

	[SerializeField]
	protected float _maxLifetime = 10.0f;

	[SerializeField]
	private string _impactEffectPoolName;

	protected Vector3 _lastPosition;
	protected bool _hasHit;
	protected Vector3 _impactPoint;
	protected float _accuracy;

	/// <summary>
	/// Computed on first read; any value of 0 or below counts as not yet computed.
	/// </summary>
	private float _radiusCache = -1f;
	protected float _radius
	{
		get
		{
			if (_radiusCache <= 0f)
			{
				if (_collider is SphereCollider)
				{
					_radiusCache = (_collider as SphereCollider).radius;
				}
				else if (_collider is CapsuleCollider)
				{
					_radiusCache = (_collider as CapsuleCollider).radius;
				}
				else
				{
					// Other shapes use half the diagonal of the world-space bounds, e.g. extents
					// (0.1, 0.1, 0.5) give about 0.52.
					_radiusCache = _collider.bounds.extents.magnitude;
				}
			}

			return _radiusCache;
		}
	}
	
	private float _heightCache = -1f;
	protected float _height {
		get
		{
			if (_heightCache <= 0)
			{
				if (_collider is CapsuleCollider)
				{
					_heightCache = (_collider as CapsuleCollider).height;
				}
				else if (_collider is SphereCollider)
				{
					_heightCache = (_collider as SphereCollider).radius;
				}
				else
				{
					_heightCache = _collider.bounds.extents.magnitude;
				}
			}

			return _heightCache;
		}
	}

	public bool IsLocal
	{
		get { return !PhotonNetwork.inRoom || photonView.isMine || photonView.ownerId == 0; }
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, so the propulsion
	/// reference fills from the same object.
	/// </summary>
	private void Reset()
	{
		_propulsion = GetComponent<AmmunitionPropulsion>();
	}

	protected virtual void Update() {}

	protected virtual void FixedUpdate()
	{
		if (!_hasHit && IsLocal)
		{
			CheckForColliderPassThrough();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (_hasHit || !IsLocal)
		{
			return;
		}

		if (_collider == null)
		{
			Debug.LogErrorFormat(gameObject, "{0} is missing its collider", name);
			return;
		}

		// The hit normal points from the nearest point on the other collider back toward this
		// projectile's bounds centre.
		Vector3 myPoint = _collider.bounds.center;
		Vector3 theirPoint;
		
		// Collider.ClosestPoint does not work on non-convex mesh colliders, so such targets need a
		// BSPTree to find the nearest point; without one the contact is logged and ignored.
		if ((other is MeshCollider) && !(other as MeshCollider).convex)
		{
			BSPTree mesh = other.GetComponent<BSPTree>();
			if (mesh == null)
			{
				Debug.LogErrorFormat(other, "{0} is missing mesh data", other.gameObject.name);
				return;
			}

			theirPoint = mesh.ClosestPoint(myPoint, _height);
		}
		else
		{
			theirPoint = other.ClosestPoint(myPoint);
		}

		Vector3 howIHit = (myPoint - theirPoint).normalized;

		Hit(other, theirPoint, howIHit);
	}

	public virtual void Init(float accuracy)
	{
		_accuracy = accuracy;
		// Clearing _hasHit and resetting _lastPosition lets the object detect hits again and makes
		// the first sweep start where the projectile now is.
		_hasHit = false;
		_lastPosition = transform.position;

		// The local owner handles max lifetime
		if (IsLocal)
		{
			StartCoroutine(DestroyAtMaxLifetime());
		}
	}

	private IEnumerator DestroyAtMaxLifetime()
	{
		yield return new WaitForSeconds(_maxLifetime);
		
		// At max lifetime the projectile counts as a hit on its own collider where it is now, so it still plays an
		// impact and gets destroyed.
		Hit(_collider, transform.position, -transform.forward);
	}

	public virtual void SetProfile(WeaponProfile profile) {}

	protected virtual void CheckForColliderPassThrough()
	{
		// Sweeps a capsule of _radius and _height along the forward axis over the distance moved
		// since the last step; e.g. a move from z=0 to z=5 casts 5 units from the old position.
		Vector3 currentPosition = _collider.bounds.center;
		float distanceToCheck = Vector3.Distance(_lastPosition, currentPosition);
		Vector3 directionToCheck = (currentPosition - _lastPosition).normalized;

		float colliderRadius = _radius;
		Vector3 halfHeight = transform.forward * _height * 0.5f;

		Vector3 p1 = _lastPosition + halfHeight;
		Vector3 p2 = _lastPosition - halfHeight;

		RaycastHit hit;
		if (Physics.CapsuleCast(p1, p2, colliderRadius, directionToCheck, out hit, distanceToCheck, _affectableLayers))
		{
			Hit(hit.collider, hit.point, hit.normal);
		}

		// Updated whether or not something was hit, so each sweep covers only one step's travel.
		_lastPosition = currentPosition;
	}
	
	[PunRPC]
	protected virtual void TriggerImpactEffect(Vector3 whereIHit, Vector3 howIHit) {
		// Runs on every client by RPC: the flag blocks later hits here, propulsion halts at the
		// impact point, and the particles spawn once their pool exists.
		_hasHit = true;
		_propulsion.HasHit(whereIHit);
		_impactPoint = whereIHit;

		StartCoroutine(LateImpactEffect(whereIHit, howIHit));
	}

	private IEnumerator LateImpactEffect(Vector3 whereIHit, Vector3 howIHit)
	{
		yield return new WaitUntil(() => SmartPool.HasPool(_impactEffectPoolName));
		
		// Set the effect
		ParticleSystemDespawnOnPlayComplete effect = SmartPool.Spawn<ParticleSystemDespawnOnPlayComplete>(_impactEffectPoolName, whereIHit, Quaternion.LookRotation(howIHit));
		effect.Play();
		effect.transform.up = howIHit;
	}

	protected virtual IEnumerator DestroyAfterASecond()
	{
		// wait for a sec so the effect finishes
		yield return new WaitForSeconds(1.0f);
		if (this.gameObject != null)
		{
			// In a room the network destroy removes the object on all clients; offline a plain
			// Destroy is used.
			if (PhotonNetwork.inRoom)
			{
				PhotonNetwork.Destroy(gameObject);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	protected virtual void Hit(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		// Repeat hits are dropped, and in a room so is any hit on a client that does not own the
		// view, so only the owner applies the effect.
		if (_hasHit || (PhotonNetwork.inRoom && !photonView.isMine))
		{
			return;
		}

		if (!PhotonNetwork.inRoom)
		{
			TriggerImpactEffect(whereIHit, howIHit);
			ApplyEffect(whatIHit, whereIHit, howIHit);
			StartCoroutine(DestroyAfterASecond());
		}
		else if (IsLocal)
		{
			photonView.RPC("TriggerImpactEffect", PhotonTargets.All, whereIHit, howIHit);
			ApplyEffect(whatIHit, whereIHit, howIHit);
			StartCoroutine(DestroyAfterASecond());
		}
	}

	protected abstract void ApplyEffect(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit);
}
