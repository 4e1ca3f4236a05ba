// Stand-in for Photon PUN (Photon.Pun): one machine, offline by default; the host sets whether
// it is in a room and whether it is the master client. A view is this machine's unless told.
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool OfflineMode { get; set; } = true;
        public static bool InRoom { get; set; }
        public static bool IsMasterClient { get; set; } = true;
    }

    public class PhotonView : MonoBehaviour
    {
        public bool IsMine { get; set; } = true;
    }
}
