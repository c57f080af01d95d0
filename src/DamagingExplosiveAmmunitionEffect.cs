/*
 * Deals explosion damage to the colliders the base explosive effect gathers. Colliders are grouped
 * by their parent DamageableController, and each controller is damaged once, by whichever of its
 * sections would take the most. The directly hit section wins outright, with only accuracy and
 * armour applied. Other sections get base damage cut by distance band, then cover, then accuracy,
 * then armour. The result goes to TakeDamage at the section collider's point nearest the blast.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamagingExplosiveAmmunitionEffect : ExplosiveAmmunitionEffect
{
	[SerializeField]
	protected float _damage = 1.0f;

	[SerializeField]
	[Range(0, 1)]
	private float _highDamageThreshold = 0.6f;

	[SerializeField]
	[Range(0, 1)]
	private float _midDamageThreshold = 0.3f;

	[SerializeField]
	private float _midDamageModifer = 0.6f;
	
	[SerializeField]
	private float _lowDamageModifier = 0.3f;

	private float _zeroAccuracyMultiplier = 0.75f;

	protected override void ApplyEffectToHits(Collider[] hits, Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		// Grouping by controller means an object with several sections in the blast is damaged
		// once, not once per section.
		Dictionary<DamageableController, List<DamageableSection>> objectsHit = new Dictionary<DamageableController, List<DamageableSection>>();

		foreach (Collider hit in hits)
		{			
			DamageableSection section = hit.gameObject.GetComponent<DamageableSection>();
			if (section == null)
			{
				Debug.LogWarningFormat("Could not find a DamageableSection on the collider for GO: {0}", hit.gameObject.name);
				continue;
			}
			
			DamageableController controller = section.GetComponentInParent<DamageableController>();
			if (controller == null)
			{
				Debug.LogWarningFormat("Could not find a DamageableController for the section hit: {0}", section.name);
				continue;
			}

			if (!objectsHit.ContainsKey(controller))
			{
				objectsHit.Add(controller, new List<DamageableSection>());
			}
			objectsHit[controller].Add(section);
		}

		foreach (KeyValuePair<DamageableController, List<DamageableSection>> kvp in objectsHit)
		{
			var damageSet = HighestDamageSet(kvp.Value, whatIHit, whereIHit);
			// Sections whose best damage floors to 0 or less are logged and skipped.
			if (damageSet.damage <= 0)
			{
				Debug.LogFormat("Not enough damage ({0}) to hurt {1} ({2})", damageSet.damage, damageSet.section.name, damageSet.section.transform.parent.name);
				continue;
			}

			Debug.LogFormat("Applying {0} damage to {1} ({2})", damageSet.damage, damageSet.section.name, damageSet.section.transform.parent.name);
			ApplyDamage(damageSet.section, damageSet.damage, damageSet.collider.ClosestPoint(whereIHit));
		}
	}

	protected struct DamageSet
	{
		public Collider collider;
		public float damage;
		public DamageableSection section;
	}

	private DamageSet HighestDamageSet(List<DamageableSection> sections, Collider whatIHit, Vector3 whereIHit)
	{
		// Starting at -1 lets a section taking 0 damage still be chosen, so the log has a section
		// to name.
		DamageSet highestDamageSection = new DamageSet {damage = -1.0f};

		foreach (DamageableSection section in sections)
		{
			float damage = _damage;
			
			Collider col = section.SectionCollider;
			// A direct hit returns at once, without range or cover reduction, even if another
			// section would score higher.
			if (col == whatIHit)
			{
				AdjustDamageForAccuracy(ref damage);
				section.AdjustDamageForArmor(ref damage);
				return new DamageSet {damage = damage, section = section, collider = col};
			}
			
			float distanceFromOrigin = GetDistanceFromOrigin(whereIHit, col);
			float coverAmount = CheckForCover(col, whereIHit);
			AdjustDamage(distanceFromOrigin, coverAmount, ref damage);
			section.AdjustDamageForArmor(ref damage);

			// Don't care about the fraction of a point--round down
			damage = Mathf.FloorToInt(damage);
			
			if (highestDamageSection.damage < damage)
			{
				highestDamageSection = new DamageSet
				{
					damage = Mathf.Round(damage),
					section = section,
					collider = col
				};
			}
		}

		return highestDamageSection;
	}

	protected virtual void AdjustDamage(float distanceFromOrigin, float coverAmount, ref float damage)
	{
		AdjustDamageForRange(distanceFromOrigin, ref damage);
		AdjustDamageForCover(coverAmount, ref damage);
		AdjustDamageForAccuracy(ref damage);
	}

	protected virtual void AdjustDamageForRange(float distanceFromOrigin, ref float damage)
	{
		if (damage <= 0)
		{
			return;
		}
		
		// Turns distance into closeness, 1 at the centre and 0 at the radius. With radius 10 and
		// thresholds 0.6 and 0.3: 2 units gives 0.8, full damage; 5 gives 0.5, mid modifier; 8
		// gives 0.2, low modifier; 10 or more gives 0.
		float inverseDistanceFromOrigin = 1.0f - (distanceFromOrigin / _explosionRadius);
		
		// Explosion is out of range(distanceFromOrigin > damageRadius)
		if (inverseDistanceFromOrigin <= 0.0f)
		{
			damage = 0.0f;
		}
		// Explosion is in the mid damage zone
		else if (inverseDistanceFromOrigin < _highDamageThreshold && inverseDistanceFromOrigin >= _midDamageThreshold)
		{
			damage = damage * _midDamageModifer;
		}
		// Explosion is in the low damage zone
		else if (inverseDistanceFromOrigin < _midDamageThreshold)
		{
			damage = damage * _lowDamageModifier;
		}
		
		Debug.LogFormat("Range of {0}({2}%) reduced damage to {1}", distanceFromOrigin, damage, inverseDistanceFromOrigin * 100);
	}

	protected virtual void AdjustDamageForCover(float coverAmount, ref float damage)
	{
		if (damage <= 0)
		{
			return;
		}

		// Cover is a fraction: 0.25 leaves 75% of the damage, 1 leaves none.
		damage = damage * (1.0f - coverAmount);
		
		Debug.LogFormat("Cover ({0}%) reduced damage to {1}", coverAmount * 100, damage);
	}

	protected virtual void AdjustDamageForAccuracy(ref float damage)
	{
		if (damage <= 0)
		{
			return;
		}

		damage = damage * Mathf.Lerp(_zeroAccuracyMultiplier, 1.0f, _accuracy);
		
		Debug.LogFormat("Accuracy ({0}%) reduced damage to {1}", _accuracy * 100, damage);
	}

	/// <summary>
	/// Passes the damage on without rounding, credited to the view's owner.
	/// </summary>
	protected virtual void ApplyDamage(DamageableSection damageable, float damage, Vector3 hitPoint)
	{
		damageable.TakeDamage(damage, photonView.owner, hitPoint);
	}

	public override void SetProfile(WeaponProfile profile)
	{
		base.SetProfile(profile);
		
		_damage = profile.Damage;
		// These profile values are compared against closeness in AdjustDamageForRange, so they act
		// as fractions of the explosion radius.
		_highDamageThreshold = profile.HighDamageRadius;
		_midDamageThreshold = profile.MidDamageRadius;
		_zeroAccuracyMultiplier = profile.ZeroAccuracyMultiplier;
	}

	protected override void ApplyEffect(Collider hit, Vector3 howIHit, float distanceFromOrigin, float coverAmount) {}
}
