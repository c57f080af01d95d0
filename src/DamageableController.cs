/*
 * Gathers a character's DamageableSection hits and routes them through Photon to the owning
 * client, where the Damaged event is raised. Init must run before any section hit is forwarded.
 * Same-team hits are dropped before any routing. Also handles per-weapon armor values for the
 * sections, switching sections on and off, and a timed invincibility shield.
 */
using Snails;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent( typeof( PhotonView ) )]
public class DamageableController : Photon.MonoBehaviour
{
    /// <summary>
    /// Returns a copy, so callers cannot add or remove entries in the serialized list.
    /// </summary>
    public List<DamageableSection> DamageableSections { get { return new List<DamageableSection>( _damageableSections ); } }

    [SerializeField] private List<DamageableSection> _damageableSections;

    [SerializeField] private GameObject _respawnShield;

    private event Action<float, PhotonPlayer, Vector3> _damaged;
    
    public event Action<float, PhotonPlayer, Vector3> Damaged
    {
        add { _damaged += value; }

        remove { _damaged -= value; }
    }

    public void Init()
    {
        if (_damageableSections == null || _damageableSections.Count == 0)
        {
            Debug.LogWarningFormat( "{0} has no damageable sections and thus won't take damage from anything", gameObject.name );
            return;
        }

        foreach (var section in _damageableSections)
        {
            // Every section's hit is routed through TakeDamage below.
            section.Damaged += TakeDamage;
        }
    }

    private void OnDestroy()
    {
        if (_damageableSections != null)
        {
            foreach (var section in _damageableSections)
            {
                if (section != null)
                {
                    section.Damaged -= TakeDamage;
                }
            }
        }
    }

    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor; it pre-fills the
        // list with every child section.
        _damageableSections = new List<DamageableSection>( GetComponentsInChildren<DamageableSection>() ).ToList();
    }

    public void LoadProfile( WeaponProfile profile )
    {
        // Only non-owned copies take the armor values, so reductions apply to how others hit this
        // character.
        if (photonView.isMine == true) return;

        List<float> dmgReductions = profile.DamageableSettings;

        if (_damageableSections == null )
        {
            return;
        }

        // Reductions are matched to sections by index, so the profile's list must have exactly one
        // entry per section, in the same order.
        if (dmgReductions.Count != _damageableSections.Count)
        {
            Debug.LogWarningFormat( "{0} has {1} DamageableSections, but the weapon profile has {2}",
                name, _damageableSections.Count, dmgReductions.Count );
            return;
        }

        for (int i = 0; i < _damageableSections.Count; i++)
        {
            _damageableSections[i].SetDamageReduction( dmgReductions[i] );
        }
    }

    public void TakeDamage( float amount, PhotonPlayer damager, Vector3 hitPoint )
    {
        if (TeamManager.Instance.IsOnSameTeam(damager, photonView.owner) == true) return;

        if (PhotonNetwork.inRoom == true && photonView != null && photonView.owner != null)
        {
            // The owner receives the hit through the RPC. When this client is not the owner it
            // also raises Damaged locally, so listeners here see the hit too.
            photonView.RPC(
                "ApplyDamage",
                photonView.owner,
                amount,
                damager,
                hitPoint );

            if (photonView.owner != PhotonNetwork.player)
            {
                ApplyDamage( amount, damager, hitPoint );
            }
        }
        else
        {
            ApplyDamage( amount, damager, hitPoint );
        }
    }

    [PunRPC]
    private void ApplyDamage( float amount, PhotonPlayer damager, Vector3 hitPoint )
    {
        if (_damaged != null)
        {
            _damaged( amount, damager, hitPoint );
        }
    }

    public void EnableDamageables()
    {
        foreach (var section in _damageableSections)
        {
            section.gameObject.SetActive(true);
        }
    }

    public void DisableDamageables()
    {
        foreach (var section in _damageableSections)
        {
            section.gameObject.SetActive(false);
        }
    }

    public void DisableForLocalPlayer()
    {
        // Reuses OnDestroy to unsubscribe from every section before destroying them; clearing the
        // list leaves the later enable and disable loops with nothing to do.
        OnDestroy();
        
        foreach (var section in _damageableSections)
        {
            Destroy( section.gameObject );
        }

        _damageableSections.Clear();
    }

    public void SetInvincibleForSeconds( float length )
    {
        StartCoroutine( InvincibleForSeconds( length ) );
    }

    private IEnumerator InvincibleForSeconds( float length )
    {
        _respawnShield.SetActive( true );

        // While the shield is up every section is inactive, so no hit can reach TakeDamage for the
        // given number of seconds.
        DisableDamageables();
        yield return new WaitForSeconds(length);
        EnableDamageables();

        _respawnShield.SetActive( false );
    }
}
