// Stand-in for Photon Unity Networking (PUN), not the real library. Photon is a game server and is
// not rebuilt: this client is always off line (not connected, in no room, no ping), and PunBehaviour
// is a MonoBehaviour with the callbacks the scripts override, which nothing raises while off line.
using UnityEngine;

public static class PhotonNetwork
{
	public static bool inRoom { get { return false; } }
	public static bool isMasterClient { get { return false; } }
	public static bool connectedAndReady { get { return false; } }
	public static int GetPing() { return 0; }
}

public class PhotonPlayer
{
	public int ID;
}

public enum DisconnectCause
{
	DisconnectByServerUserLimit,
	ExceptionOnConnect,
	DisconnectByServerTimeout,
	DisconnectByServerLogic,
	Exception,
	InvalidAuthentication,
	MaxCcuReached,
	InvalidRegion,
	SecurityExceptionOnConnect,
	DisconnectByClientTimeout,
	InternalReceiveException,
	AuthenticationTicketExpired,
}

namespace Photon
{
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
	}
}
