using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>Holds a player in place during a time stop: position and velocity are
    /// pinned every frame, and a push collected meanwhile is applied on release.</summary>
    public class TimeFrozen : MonoBehaviour
    {
        private Player player;
        private Vector3 pos;
        public Vector2 pendingPush;

        public static TimeFrozen Apply(Player p)
        {
            // Reuses a component that is already there, so a second stop re-pins at the current
            // position and drops any stored push.
            var existing = p.GetComponent<TimeFrozen>();
            if (existing == null) existing = p.gameObject.AddComponent<TimeFrozen>();
            existing.player = p;
            existing.pos = p.transform.position;
            existing.pendingPush = Vector2.zero;
            return existing;
        }

        private void FixedUpdate()
        {
            Hold();
        }

        private void LateUpdate()
        {
            Hold();
        }

        private void Hold()
        {
            if (player == null || player.data.dead)
            {
                Destroy(this);
                return;
            }
            // Only the owning client pins the player.
            if (!player.data.view.IsMine) return;

            player.transform.position = pos;
            // Pinned in both FixedUpdate and LateUpdate, so neither physics nor late movement
            // moves the player within a frame.
            StandPush.VelocityRef(player.data.playerVel) = Vector2.zero;
        }

        public void Release()
        {
            var p = player;
            var push = pendingPush;
            // Removed at once so Hold does not pin the player again before the stored push is
            // applied.
            DestroyImmediate(this);
            // Pushes under 0.1 in magnitude (squared 0.01) are dropped.
            if (p != null && !p.data.dead && push.sqrMagnitude > 0.01f)
            {
                StandPush.Apply(p, push, 0.2f);
            }
        }
    }
}
