// Stand-in for Photon PUN classic: Photon.MonoBehaviour (photonView) and Photon.PunBehaviour (the callbacks as virtual no-ops).
using System;
using ExitGames.Client.Photon;

namespace Photon
{
    /// <summary>A MonoBehaviour with a cached photonView (the PhotonView on the same GameObject).</summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        [NonSerialized] PhotonView _photonView;

        public PhotonView photonView
        {
            get
            {
                if (_photonView == null) _photonView = PhotonView.Get(this);
                return _photonView;
            }
        }
    }

    /// <summary>PUN calls these by name on every active MonoBehaviour; override the ones you need.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        /// <summary>
        /// This stub declares only some of PUN's callbacks; the public PunBehaviour also has
        /// virtual no-ops such as OnOwnershipRequest, OnUpdatedFriendList and OnWebRpcResponse,
        /// which a subclass here cannot override.
        /// </summary>
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
    }
}
