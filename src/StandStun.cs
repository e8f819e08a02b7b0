using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace BizarreJoJoStands
{
    // Ends a stun that is already running: zeroes the stun timer and stops the stun
    // handler. Every call is guarded, so a renamed game member only logs.
    public static class StandStun
    {
        private static readonly AccessTools.FieldRef<CharacterData, float> StunTimeRef =
            AccessTools.FieldRefAccess<CharacterData, float>("stunTime");

        private static readonly MethodInfo StopStun =
            AccessTools.Method(typeof(StunHandler), "StopStun");

        public static void Clear(Player p)
        {
            try
            {
                // Zeroed before StopStun so the handler doesn't carry the stun on from a leftover
                // timer.
                StunTimeRef.Invoke(p.data) = 0f;
                // StopStun is null when the game method can't be found; then only the timer is
                // cleared.
                if (p.data.stunHandler != null && StopStun != null) StopStun.Invoke(p.data.stunHandler, null);
            }
            catch (System.Exception e)
            {
                Debug.Log("[JoJo] could not end the stun: " + e.Message);
            }
        }
    }
}
