// Stand-in for Photon Unity Networking (PUN), not the real library. Photon is a game server and is
// not rebuilt: this client is always off line (not connected, in no room), and PunBehaviour is a
// MonoBehaviour with the callbacks the scripts override, which nothing raises while off line.
using UnityEngine;

public static class PhotonNetwork
{
	public static bool inRoom { get { return false; } }
	public static bool isMasterClient { get { return false; } }
}

namespace Photon
{
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnDisconnectedFromPhoton() { }
	}
}
