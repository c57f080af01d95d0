/*
 * Deals single-target impact damage: the profile's damage is scaled by accuracy, then by the
 * section's armour, rounded, and dealt to the DamageableSection on the hit collider, credited to
 * the view's owner.
 */
using UnityEngine;

public class DamagingAmmunitionEffect : AmmunitionEffect
{
	[SerializeField]
	protected float _damage = 1.0f;

	private float _zeroAccuracyMultiplier = 0.75f;

	protected override void ApplyEffect(Collider whatIHit, Vector3 whereIHit, Vector3 howIHit)
	{
		DamageableSection damageable = whatIHit.gameObject.GetComponent<DamageableSection>();
		if (damageable == null)
		{
			return;
		}
		
		float damage = _damage;
		AdjustDamageForAccuracy(ref damage);
		damageable.AdjustDamageForArmor(ref damage);

		ApplyDamage(damageable, damage, whereIHit);
	}
	
	protected virtual void ApplyDamage(DamageableSection damageable, float damage, Vector3 hitPoint)
	{
		if (damageable != null)
		{
			damage = Mathf.Round(damage);
			damageable.TakeDamage(damage, photonView.owner, hitPoint);
		}
	}
	
	public override void SetProfile(WeaponProfile profile)
	{
		base.SetProfile(profile);
		
		_damage = profile.Damage;
		_zeroAccuracyMultiplier = profile.ZeroAccuracyMultiplier;
	}

	protected virtual void AdjustDamageForAccuracy(ref float damage)
	{
		if (damage <= 0)
		{
			return;
		}

		// Accuracy 0 gives the multiplier and 1 full damage; e.g. 20 damage, accuracy 0.5,
		// multiplier 0.75 gives 17.5.
		damage = damage * Mathf.Lerp(_zeroAccuracyMultiplier, 1.0f, _accuracy);
	}
}
