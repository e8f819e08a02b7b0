// Stand-in for Photon networking: this client's view of each player and the room state.
// A local game: offline, master client, in no room, unless the host sets otherwise.
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool OfflineMode { get; set; } = true;
        public static bool IsMasterClient { get; set; } = true;
        public static bool InRoom { get; set; }
    }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>True for this client's players.</summary>
        public bool IsMine { get; set; } = true;
    }
}
