// Stand-in for Photon PUN classic: PhotonView, the networked identity of a GameObject (RPCs, owner, serialization).
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Headless;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    [SerializeField] internal int _viewId;
    public int ownerId;
    public byte group;
    public object[] instantiationData;
    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
    /// <summary>The components whose OnPhotonSerializeView runs each send tick; when empty, the
    /// IPunObservable components on this GameObject.</summary>
    public List<Component> ObservedComponents = new List<Component>();

    [NonSerialized] internal bool _networkInstantiated;
    [NonSerialized] bool _awake;

    /// <summary>Unique in the room: creator's actor number * 1000 + n; scene views are 1..999.</summary>
    public int viewID
    {
        get { return _viewId; }
        set
        {
            if (value == _viewId) return;
            if (_awake) Server.Game.Unregister(this);
            _viewId = value;
            if (_awake) Server.Game.Register(this);
        }
    }

    public int CreatorActorNr => _viewId / 1000;
    public bool isSceneView => CreatorActorNr == 0;
    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);
    public bool isOwnerActive => ownerId != 0 && owner != null;

    /// <summary>True for the owner's copy; a scene view (or one whose owner left) is the master client's.</summary>
    public bool isMine => (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (!isOwnerActive && PhotonNetwork.isMasterClient);

    /// <summary>A view that nobody gave an id keeps 0 (Unity's editor gives scene views theirs; the
    /// host's scene table does here) and can run RPCs only locally until it gets one.</summary>
    void Awake()
    {
        _awake = true;
        Server.Game.Register(this);
    }

    void OnDestroy()
    {
        Server.Game.Unregister(this);
    }

    internal IEnumerable<IPunObservable> Observed()
    {
        var listed = (ObservedComponents ?? new List<Component>()).Where(c => c != null).OfType<IPunObservable>().ToList();
        return listed.Count > 0 ? listed : GetComponents<IPunObservable>().Where(c => (c as UnityEngine.Object) != null);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
        Server.Game.SendRpc(this, _viewId, methodName, target, null, parameters);

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null) { Debug.LogError("PhotonView.RPC(\"" + methodName + "\") failed: the target player is null."); return; }
        Server.Game.SendRpc(this, _viewId, methodName, null, targetPlayer, parameters);
    }

    public void TransferOwnership(PhotonPlayer newOwner) => TransferOwnership(newOwner == null ? 0 : newOwner.ID);

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
        if (PhotonNetwork.inRoom) Server.TransferOwnership(Server.Game, _viewId, newOwnerId);
    }

    /// <summary>The view with this id in the local client, or null.</summary>
    public static PhotonView Find(int viewID) => Server.Game.FindView(viewID);

    public static PhotonView Get(Component component) => component == null ? null : component.GetComponent<PhotonView>();

    public static PhotonView Get(GameObject gameObj) => gameObj == null ? null : gameObj.GetComponent<PhotonView>();

    public override string ToString() =>
        string.Format("View ({3}){0} on {1} {2}", _viewId, gameObject != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty, group);
}
