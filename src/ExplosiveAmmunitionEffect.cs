using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Impact that bursts: every affectable collider within the explosion radius of the impact point
/// is handed on with its distance from the blast and how much cover shields it.
/// </summary>
public abstract class ExplosiveAmmunitionEffect : AmmunitionEffect
{
	[SerializeField]
	protected float _explosionRadius = 3f;

	/// <summary>
	/// What can shield a collider from the blast.
	/// </summary>
	[SerializeField]
	protected LayerMask _coverLayers = 1;

	public override void SetProfile(WeaponProfile profile)
	{
		base.SetProfile(profile);

		if (profile.ExplosionRadius > 0f)
		{
			_explosionRadius = profile.ExplosionRadius;
		}
	}

	protected override void ApplyEffect(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		List<Collider> hits = new List<Collider>();
		foreach (Collider hit in Physics.OverlapSphere(whereIHit, _explosionRadius, _affectableLayers))
		{
			if (hit != _collider)
			{
				hits.Add(hit);
			}
		}

		ApplyEffectToHits(hits.ToArray(), whatIHit, whereIHit, howIHit);
	}

	protected virtual void ApplyEffectToHits(Collider[] hits, Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		foreach (Collider hit in hits)
		{
			ApplyEffect(hit, howIHit, GetDistanceFromOrigin(whereIHit, hit), CheckForCover(hit, whereIHit));
		}
	}

	protected abstract void ApplyEffect(Collider hit, Vector3 howIHit, float distanceFromOrigin, float coverAmount);

	/// <summary>
	/// Distance from the blast to the nearest point of the collider.
	/// </summary>
	public float GetDistanceFromOrigin(Vector3 origin, Collider col)
	{
		return Vector3.Distance(origin, col.ClosestPoint(origin));
	}

	/// <summary>
	/// The fraction (0 none, 1 full) of sight lines from the blast to the collider's centre and
	/// box corners that something else blocks.
	/// </summary>
	public float CheckForCover(Collider col, Vector3 origin)
	{
		Bounds bounds = col.bounds;
		Vector3 e = bounds.extents * 0.9f;
		Vector3[] points =
		{
			bounds.center,
			bounds.center + new Vector3(e.x, e.y, e.z), bounds.center + new Vector3(-e.x, e.y, e.z),
			bounds.center + new Vector3(e.x, -e.y, e.z), bounds.center + new Vector3(e.x, e.y, -e.z),
			bounds.center + new Vector3(-e.x, -e.y, e.z), bounds.center + new Vector3(-e.x, e.y, -e.z),
			bounds.center + new Vector3(e.x, -e.y, -e.z), bounds.center + new Vector3(-e.x, -e.y, -e.z)
		};

		int blocked = 0;
		foreach (Vector3 point in points)
		{
			Vector3 toPoint = point - origin;
			RaycastHit hit;
			if (Physics.Raycast(origin, toPoint.normalized, out hit, toPoint.magnitude, _coverLayers, QueryTriggerInteraction.Ignore)
				&& hit.collider != col && hit.collider != _collider && hit.collider.transform.root != col.transform.root)
			{
				blocked++;
			}
		}

		return (float)blocked / points.Length;
	}
}
