/*
 * Represents one hittable region of a character: hits on it are raised through Damaged to
 * subscribers such as DamageableController. It also holds a reduction in the range 0 to 1. For
 * example, with 0.25, AdjustDamageForArmor turns 40 damage into 30.
 */
using System;
using UnityEngine;

public class DamageableSection : MonoBehaviour
{
    protected event Action<float, PhotonPlayer, Vector3> _damaged;

    public event Action<float, PhotonPlayer, Vector3> Damaged
    {
        add { _damaged += value; }
        
        remove { _damaged -= value; }
    }

    /// <summary>
    /// Range limits only the inspector slider; SetDamageReduction stores whatever value it is
    /// given.
    /// </summary>
    [SerializeField, Range( 0f, 1f )] private float _damageReductionModifier;
    [SerializeField] private Collider _collider;

    public Collider SectionCollider { get { return _collider; } }

    public void SetDamageReduction( float dr )
    {
        _damageReductionModifier = dr;
    }

    public virtual void AdjustDamageForArmor( ref float damage )
    {
        damage = damage * ( 1f - _damageReductionModifier );
    }

    public void TakeDamage( float damage, PhotonPlayer damager, Vector3 hitPoint )
    {
        // Forwards the amount unchanged; any reduction must be applied beforehand through
        // AdjustDamageForArmor.
        if (_damaged != null)
        {
            _damaged( damage, damager, hitPoint );
        }
    }
}
