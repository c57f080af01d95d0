/*
 * Keeps a snail's transform in step across Photon clients. The owning client writes position and
 * rotation on each serialization tick; other clients store the received values and, once Init has
 * run, ease the snail toward them every frame. The same view also relays lock-on notices:
 * SendLockedOnRPC tells one player they are targeted, and the receiver tracks who did so and
 * clears the indicator if that player leaves.
 */
using Photon;

using UnityEngine;

[RequireComponent(typeof(SnailController))]
public class NetworkedSnailController: PunBehaviour, IPunObservable
{
    #region Member Variables
    [SerializeField]
    private SnailController _snail;

    private PhotonPlayer _lockedOnBy;

    private Vector3 _correctPosition;
    private Quaternion _correctRotation;
    private bool _isInitialized = false;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        _snail = GetComponent<SnailController>();
        // Seeding the targets with the spawn transform keeps a remote snail from drifting toward
        // the origin before its first update arrives.
        _correctPosition = transform.position;
        _correctRotation = transform.rotation;
    }

    public void Init()
    {
        if (PhotonNetwork.inRoom)
        {
            IdManager.AddPlayer(photonView, _snail);
            // In the lobby each snail gets a name tag; the tag removes itself with the snail.
            LobbyPlayerUIManager.TryAddToCanvas(transform, photonView);
        }

        // Update does no smoothing until this is set, so Init must be called before remote copies
        // move.
        _isInitialized = true;
    }

    private void Update()
    {
        if (_isInitialized && !_snail.IsLocal)
        {
            LerpToCorrectValue();
        }
    }

    private void OnDestroy()
    {
        IdManager.RemovePlayer(_snail.PhotonOwnerId);
    }
    #endregion

    #region Photon Serialization
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The write order here must match the read order below: position first, then rotation.
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            _correctPosition = (Vector3)stream.ReceiveNext();
            _correctRotation = (Quaternion)stream.ReceiveNext();
        }
    }

    private void LerpToCorrectValue()
    {
        // A gap of over 10 units, say 12, snaps to the target; at 4 units with deltaTime 0.02 the
        // lerp factor is 0.16, so the snail moves 0.64 units this frame.
        if (Vector3.Distance(transform.position, _correctPosition) > 10f)
        {
            transform.position = _correctPosition;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, _correctPosition, Time.deltaTime * 8);
        }

        transform.rotation = Quaternion.Slerp(transform.rotation, _correctRotation, Time.deltaTime * 5);
    }
    #endregion

    #region Overrides
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (GameModeUIManager.IsInstantiated &&
            otherPlayer == _lockedOnBy)
        {
            GameModeUIManager.Instance.LockIndicator.LockedOnUpdated(false);
            _lockedOnBy = null;
        }
    }
    #endregion

    #region Public Functions
    public void SendLockedOnRPC(PhotonPlayer player, bool isLockedOn)
    {
        if (PhotonNetwork.player == player)
        {
            return;
        }

        photonView.RPC("LockedOnUpdatedRPC", player, PhotonNetwork.player, isLockedOn);
    }
    #endregion

    #region RPCs
    [PunRPC]
    private void LockedOnUpdatedRPC(PhotonPlayer lockedOnBy, bool isLockedOn)
    {
        if (isLockedOn)
        {
            _lockedOnBy = lockedOnBy;
        }
        else
        {
            _lockedOnBy = null;
        }

        if (GameModeUIManager.IsInstantiated)
        {
            GameModeUIManager.Instance.LockIndicator.LockedOnUpdated(isLockedOn);
        }
    }
    #endregion
}
