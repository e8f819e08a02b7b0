/*
 * Hides the gun and redirects firing while the equipped Stand has HolstersGun set. Of returns the
 * per-player component, adding it if needed. LateUpdate rereads the Stand every 0.2 s and hides or
 * restores the gun's sprites. Update, on the owning client, sends a toggle request through
 * StandNet, and SetGunOut applies the flag. The Harmony prefix on WeaponHandler.Attack skips the
 * original attack while holstered and calls Punch when shoot is pressed locally.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    // While a stand with HolstersGun is equipped, the player's gun is hidden
    // and the fire button becomes a punch.
    public class GunHolster : MonoBehaviour
    {
        private const float CheckInterval = 0.2f;
        private Player player;
        private Stand puncher;
        private readonly List<SpriteRenderer> hidden = new List<SpriteRenderer>();
        private bool gunOut;
        private float nextCheck;

        /// <summary>
        /// Holstered needs both a stand that holsters the gun and the gun not drawn. Without such a
        /// stand, the gun always shows.
        /// </summary>
        public bool Holstered => !gunOut && puncher != null;

        public static void Holster(Player p)
        {
            GunHolster h = Of(p);
            h.gunOut = false;
            // Resetting nextCheck to zero makes the next LateUpdate re-evaluate at once instead of
            // waiting up to 0.2 s.
            h.nextCheck = 0f;
        }

        public static GunHolster Of(Player p)
        {
            GunHolster h = p.GetComponent<GunHolster>();
            if (h == null) h = p.gameObject.AddComponent<GunHolster>();
            h.player = p;
            return h;
        }

        public void SetGunOut(bool value)
        {
            gunOut = value;
            nextCheck = 0f;
            if (player != null)
                PopText.Spawn(value ? "GUN OUT" : "STAND FISTS",
                    player.transform.position + Vector3.up * 2.2f,
                    new Color(0.9f, 0.9f, 1f), 5f, 0.8f, Vector3.up * 0.5f);
        }

        public void Punch()
        {
            if (puncher != null) puncher.Jab();
        }

        private void Update()
        {
            if (player == null || puncher == null || !player.data.view.IsMine || player.data.dead) return;
            if (TogglePressed())
                StandNet.SendGunOut(player, !gunOut);
        }

        // Right stick click on a gamepad, the gun key (C by default) on keyboard.
        private bool TogglePressed()
        {
            PlayerActions actions = player.data.playerActions;
            // When a device is attached, only its right stick click counts, and the keyboard key
            // is not read.
            if (actions != null && actions.Device != null)
                return actions.Device.RightStickButton.WasPressed;
            // Falls back to C when the config entry is missing.
            return Input.GetKeyDown(StandConfig.GunKey != null ? StandConfig.GunKey.Value : KeyCode.C);
        }

        private void LateUpdate()
        {
            if (player == null) { Destroy(this); return; }
            if (Time.time < nextCheck) return;
            nextCheck = Time.time + CheckInterval;
            Stand s = player.GetComponent<Stand>();
            puncher = s != null && s.HolstersGun ? s : null;
            // Hide runs on every check while holstered. It collects only renderers that are still
            // enabled, so none are listed twice, and any the gun re-enables are caught on the next
            // check.
            if (Holstered) Hide();
            else Show();
        }

        private void Hide()
        {
            Gun gun = player.data.weaponHandler != null ? player.data.weaponHandler.gun : null;
            if (gun == null) return;
            foreach (SpriteRenderer r in gun.GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (r != null && r.enabled)
                {
                    r.enabled = false;
                    hidden.Add(r);
                }
            }
        }

        private void Show()
        {
            foreach (SpriteRenderer r in hidden)
                if (r != null) r.enabled = true;
            // Only renderers this component disabled are re-enabled. Clearing the list keeps a
            // later Show from touching them again.
            hidden.Clear();
        }

        /// <summary>
        /// This restores the gun's sprites when the component is removed or its player is
        /// destroyed.
        /// </summary>
        private void OnDestroy() => Show();
    }

    // Gun fire becomes a punch while holstered.
    [HarmonyLib.HarmonyPatch(typeof(WeaponHandler), "Attack")]
    internal static class HolsteredAttackPatch
    {
        private static bool Prefix(CharacterData ___data)
        {
            // Returning true lets the original Attack run unchanged.
            if (___data == null || ___data.player == null) return true;
            GunHolster holster = ___data.player.GetComponent<GunHolster>();
            if (holster == null || !holster.Holstered) return true;
            if (___data.view.IsMine && ___data.input != null && ___data.input.shootIsPressed)
                holster.Punch();
            // While holstered, the original Attack is skipped on every instance, even when shoot
            // isn't pressed.
            return false;
        }
    }
}
