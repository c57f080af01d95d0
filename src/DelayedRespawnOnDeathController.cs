/*
 * Adds a lock-on collider and a respawn delay in seconds, defaulting to 5, to
 * RespawnOnDeathController.
 */
using Snails;
using UnityEngine;

[RequireComponent( typeof( SnailController ) )]
public class DelayedRespawnOnDeathController : RespawnOnDeathController
{
    [SerializeField] protected Collider _lockOnCollider;

    [SerializeField] protected float _respawnDelay = 5f;
}
