/*
 * Drives a networked snail's death and return. On the owner's side (Respawn), controls are
 * disabled, a countdown and death camera run, and then the snail is respawned, healed and the
 * camera returned. On the other path (RemoteRespawn), the snail explodes into flung equipment
 * pieces, plays its death animation and turns off its hit sections. After the respawn delay it
 * plays the respawn animation, gets timed invincibility and fades back in. The pieces to fling are
 * cached once at Start from the owner's Photon loadout.
 */
using Snails;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

[RequireComponent( typeof( Animator ) )]
public class AnimatedRespawnOnDeathController : OnDeathController
{
    public TombstoneProfile TombstoneProfile { set { _tombstoneProfile = value; } }

    [SerializeField] protected SnailController _snail;
    [SerializeField] protected DamageableController _damageable;
    [SerializeField] protected Collider _lockOnCollider;
    [SerializeField] protected Animator _animator;
    [SerializeField] protected Rigidbody _rigidBody;
    [SerializeField] protected StickyMovableController _stickyMovable;
    [SerializeField] protected CameraStateController _camera;
    [SerializeField] protected Transform _orbitCameraPivot;
    [SerializeField] protected TombstoneController _tombstone;
    [SerializeField] protected Transform _canvasTransform;
    [SerializeField] protected ParticleSystem _deathExplosionPrefab;
    [SerializeField] protected EquipmentController _equipment;

    /// <summary>
    /// Seconds of invincibility granted through DamageableController when the RemoteRespawn path
    /// completes.
    /// </summary>
    [SerializeField] protected float _invincibilityDuration = 2f;
    /// <summary>
    /// Seconds before respawn; used both for the on-screen countdown and for the wait in
    /// CompleteAfterRespawnTimer.
    /// </summary>
    [SerializeField] protected float _respawnDelay = 5f;
    [SerializeField] protected float _fadeDuration = 2f;

    [SerializeField] private FlingableList _flingablePrefabs;

    private TombstoneProfile _tombstoneProfile;
    /// <summary>
    /// Maps each piece prefab to the anchor transform whose position and rotation the spawned copy
    /// starts from; filled only by CachePartsToFling.
    /// </summary>
    private Dictionary<Flingable, Transform> _flingables = new Dictionary<Flingable, Transform>();

    protected override void Start()
    {
        base.Start();

        // Loadouts come from the owner's Photon player, so outside a room nothing is cached and
        // FlingParts only hides the renderers.
        if(PhotonNetwork.inRoom == true)
        {
            CachePartsToFling();
        }
    }

    private void OnDestroy()
    {
        // The tombstone is instantiated without a parent, so it would outlive this object unless
        // destroyed here.
        if (_tombstone != null)
        {
            Destroy( _tombstone.gameObject );
        }
    }

    protected override void Respawn()
    {
        base.Respawn();

        _snail.DisableControls();

        UICountdown.Instance.StartCountdown( _respawnDelay, " sec", "until respawn", true );
        GameModeUIManager.CrosshairsVisibile = false;

        _snail.Cam.DeathCam( OnDeathCamOutComplete );
    }

    private void OnDeathCamOutComplete()
    {
        // Runs only once the death camera has finished moving out, so the relocation happens while
        // the camera is away from the snail.
        TeamSpawnManager.Instance.Respawn( gameObject );

        _snail.EnableControls();
        _snail.Weapon.FinishReload();
        _health.ResetHealth();

        // Crosshairs stay hidden until the camera finishes returning, when OnDeathCamInComplete
        // shows them.
        _snail.Cam.CancelDeathCam( OnDeathCamInComplete );

        _snail.ResetWeaponRotation();
    }

    private void OnDeathCamInComplete()
    {
        GameModeUIManager.CrosshairsVisibile = true;
    }

    protected override void RemoteRespawn()
    {
        Explode();

        TriggerDeathOnAnimation();

        _damageable.DisableDamageables();

        // The lock-on collider is optional, so both toggles are guarded.
        if (_lockOnCollider != null)
        {
            _lockOnCollider.enabled = false;
        }

        StartCoroutine( CompleteAfterRespawnTimer() );
    }

    private IEnumerator CompleteAfterRespawnTimer()
    {
        yield return new WaitForSeconds( _respawnDelay );

        CompleteRemoteRespawn();
    }

    private void CompleteRemoteRespawn()
    {
        TriggerRespawnOnAnimation();

        if (_lockOnCollider != null)
        {
            _lockOnCollider.enabled = true;
        }

        _damageable.SetInvincibleForSeconds( _invincibilityDuration );

        StartCoroutine( FadeIn() );
    }

    protected void TriggerDeathOnAnimation()
    {
        // Clearing the opposite trigger first stops a still-pending Respawn from firing right
        // after Death; TriggerRespawnOnAnimation does the mirror step.
        _animator.ResetTrigger( "Respawn" );
        _animator.SetTrigger( "Death" );
    }

    private void TriggerRespawnOnAnimation()
    {
        _animator.ResetTrigger( "Death" );
        _animator.SetTrigger( "Respawn" );
    }

    private void RaiseTombstone()
    {
        if (_tombstone == null)
        {
            SpawnTombstone();
        }

        _tombstone.Rise( transform.position + transform.up * 0.1f );
    }

    private void SpawnTombstone()
    {
        // Depends on TombstoneProfile having been set beforehand, since the prefab is loaded by
        // the profile's name from Resources.
        TombstoneController prefab= Resources.Load<TombstoneController>( _tombstoneProfile.PrefabName );
        _tombstone = Instantiate<TombstoneController>( prefab );

        _tombstone.transform.position = transform.position;
        // Created inactive at the snail's position; it stays hidden until Rise is called on it.
        _tombstone.gameObject.SetActive( false );

        _tombstone.LoadProfile( _tombstoneProfile );
    }

    protected void Explode()
    {
        Vector3 particlePosition;
        RaycastHit hitInfo;

        // Casts up to 10 units along the snail's down axis so the explosion sits on the surface
        // below, falling back to the snail's own position when nothing is hit.
        if (Physics.Raycast( transform.position, -transform.up, out hitInfo, 10f ) == true)
        {
            particlePosition = hitInfo.point;
        }
        else
        {
            particlePosition = transform.position;
        }

        Instantiate( _deathExplosionPrefab, particlePosition, transform.rotation );

        FlingParts();
    }

    protected void FlingParts()
    {
        _snail.SetRendererState( false );

        foreach (var flingable in _flingables)
        {
            var newFlingble = Instantiate( flingable.Key, flingable.Value.position, flingable.Value.rotation );

            // For the shell, whose anchor is this transform, the offset is zero and normalizes to
            // zero, so RandomDirection substitutes transform.up.
            Vector3 flingDir = RandomDirection( (newFlingble.transform.position - transform.position).normalized );

            if (newFlingble is FlingableWeapon)
            {
                // A weapon piece is flung with the equipped weapon's AimManager when one exists;
                // otherwise it falls back to the plain fling and logs a warning.
                if (_equipment._weapon != null)
                {
                    ((FlingableWeapon) newFlingble).Fling(
                    _equipment._weapon.AimManager, flingDir, 2.5f );
                }
                else
                {
                    Debug.LogWarningFormat( "Tried to fling weapon for {0}, but the equipped weapon was null", name );
                    newFlingble.Fling( flingDir, 2.5f );
                }
                
            }
            else
            {
                newFlingble.Fling( flingDir, 2.5f );
            }

            
        }
    }

    private Vector3 RandomDirection( Vector3 initialDirection )
    {
        if (initialDirection == Vector3.zero)
        {
            initialDirection = transform.up;
        }

        // Tilts the base direction by a random 0–75° about world X, then again about world Z, so
        // pieces scatter within a cone rather than along one line.
        initialDirection = Quaternion.AngleAxis(
            UnityEngine.Random.Range( 0f, 75f ), Vector3.right ) * initialDirection;
        return Quaternion.AngleAxis(
            UnityEngine.Random.Range( 0f, 75f ), Vector3.forward ) * initialDirection;
    }

    private void CachePartsToFling()
    {
        var loadout = photonView.owner.GetLoadout();

        // The "none" shell still flings a default piece under the "shell" key. Each flingable
        // prefab can appear only once, because Dictionary.Add throws on a repeated key.
        if (loadout.ShellSkin == ProfileManager.NoShellProfile)
        {
            _flingables.Add( _flingablePrefabs.Get( "shell" ), transform );
        }
        else
        {
            _flingables.Add( _flingablePrefabs.Get( loadout.ShellSkin.GameItemId ), transform );
        }

        // The weapon is always added; helmet, face and ears are added only when they differ from
        // their "none" profiles.
        _flingables.Add( _flingablePrefabs.Get( loadout.Weapon.GameItemId ), _equipment.WeaponContainer );

        if (loadout.Helmet != ProfileManager.NoHelmetProfile)
        {
            _flingables.Add( _flingablePrefabs.Get( loadout.Helmet.GameItemId ), _equipment.HelmetContainer );
        }

        if (loadout.Face != ProfileManager.NoFaceProfile)
        {
            _flingables.Add( _flingablePrefabs.Get( loadout.Face.GameItemId ), _equipment.FaceContainer );
        }

        if (loadout.Ears != ProfileManager.NoEarsProfile)
        {
            _flingables.Add( _flingablePrefabs.Get( loadout.Ears.GameItemId ), _equipment.EarsContainer );
        }
    }

    private IEnumerator FadeIn()
    {
        // Waits half a second after the respawn animation starts, then turns the renderers back on
        // with fading held by FreezeFade.
        yield return new WaitForSeconds( 0.5f );

        _snail.FreezeFade = true;
        _snail.SetRendererState( true );

        float percent = 0f;
        while (percent <= 1f)
        {
            _snail.Fade(Mathf.SmoothStep(0f, 1f, percent), true);

            yield return null;

            // Advancing by twice the frame time makes the ramp last about 0.5 s; at 60 fps that is
            // roughly 0.033 per frame, or about 31 frames.
            percent += Time.deltaTime * 2f;
        }

        // The loop's last applied value can fall just short of 1 (for example SmoothStep at 0.98
        // is about 0.9988), so full opacity is set explicitly.
        _snail.Fade( 1f, true );

        _snail.FreezeFade = false;
    }
}
