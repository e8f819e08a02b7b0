/*
 * Binds the mod's settings to a BepInEx config file and holds the gameplay values in force in
 * public static fields. Bind must run first, since it stores the file to which BindStand adds one
 * on/off entry per Stand title. Bind ends by filling the live values through ApplyLocal. On the
 * host, Sync reloads and clamps the values and sends them through an Unbound RPC; RPCA_Sync then
 * overwrites the same fields for the other players.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using ModdingUtils;
using Photon.Pun;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Keys, cooldowns, damage, presentation options and which Stands can turn up.
    ///
    /// Online, cooldowns, damage, multiple Stands and which Stands are off are the
    /// host's: RPCA_Sync sends them out, because two people with different settings
    /// would otherwise be playing under different rules. The keys stay your own, and
    /// the sounds and HUD stay local too.
    /// </summary>
    public static class StandConfig
    {
        /// <summary>
        /// Every entry made by BindStand, keyed by the title as given; ApplyLocal rebuilds disabled
        /// from these.
        /// </summary>
        private static readonly Dictionary<string, ConfigEntry<bool>> standEnabled = new Dictionary<string, ConfigEntry<bool>>();

        public static ConfigEntry<KeyCode>[] Keys;
        public static ConfigEntry<KeyCode> GunKey;
        public static ConfigEntry<float> Volume;
        public static ConfigEntry<bool> Hud;
        public static ConfigEntry<bool> Hints;
        public static ConfigEntry<bool> TimeStopColors;
        public static ConfigEntry<bool> CooldownText;
        public static ConfigEntry<bool> Menacing;
        private static ConfigEntry<float> cooldownMult;
        private static ConfigEntry<float> damageMult;
        private static ConfigEntry<bool> multipleStands;
        private static ConfigFile file;
        /// <summary>
        /// Live values; they start at 1 and false, and after Bind they come from the clamped config
        /// or from the host.
        /// </summary>
        public static bool MultipleStands;
        public static float CooldownMult = 1f;
        public static float DamageMult = 1f;
        /// <summary>
        /// Titles turned off; Enabled treats any title not in here as on, including titles that
        /// were never bound.
        /// </summary>
        private static readonly HashSet<string> disabled = new HashSet<string>();

        public static void Bind(ConfigFile cfg)
        {
            file = cfg;
            Keys = new[]
            {
                cfg.Bind("Controls", "Ability1", KeyCode.Q, "Keyboard key for a Stand's first ability (controller: D-pad Down)."),
                cfg.Bind("Controls", "Ability2", KeyCode.E, "Keyboard key for a Stand's second ability (controller: D-pad Left)."),
                cfg.Bind("Controls", "Ability3", KeyCode.R, "Keyboard key for a Stand's third ability (controller: D-pad Right)."),
                cfg.Bind("Controls", "Ability4", KeyCode.T, "Keyboard key for a Stand's fourth ability, for Stands that have one, e.g. The World's time stop (controller: D-pad Up)."),
            };
            // With a Stand out your gun is put away (the fire button is a Stand punch) so it
            // has to be possible to take it out again. Controller: right stick click.
            GunKey = cfg.Bind("Controls", "GunToggle", KeyCode.C, "With a Stand your gun is put away and the fire button throws a Stand punch. This key takes the gun out, and puts it away again (controller: right stick click).");
            Volume = cfg.Bind("Presentation", "Volume", 0.6f, "Volume of the mod's sound effects (0 = off, 1 = full).");
            Hud = cfg.Bind("Presentation", "AbilityHud", true, "Show your Stand's abilities and cooldowns in the bottom-right corner.");
            Hints = cfg.Bind("Presentation", "AwakeningHints", true, "When you get a Stand, show what each of its buttons does.");
            CooldownText = cfg.Bind("Presentation", "CooldownsAboveStand", false, "Also show cooldowns as text above your Stand (always on when the HUD is off).");
            Menacing = cfg.Bind("Presentation", "Menacing", true, "Menacing ゴゴゴ drifts off Stand users now and then.");
            TimeStopColors = cfg.Bind("Presentation", "TimeStopColors", true, "Shift the screen's colours while time is stopped.");
            cooldownMult = cfg.Bind("Gameplay", "CooldownMultiplier", 1f, "Multiplies every Stand ability cooldown (0.5 = twice as often). The host's value is used online.");
            damageMult = cfg.Bind("Gameplay", "DamageMultiplier", 1f, "Multiplies all Stand damage. The host's value is used online.");
            multipleStands = cfg.Bind("Gameplay", "AllowMultipleStands", false, "Let the Stand Arrow keep giving new Stands to players who already have one. All of a player's Stands answer the same buttons. The host's value is used online.");
            // Without this call the live fields would keep their start values until the next
            // ApplyLocal or Sync.
            ApplyLocal();
        }

        public static void BindStand(string title, bool evolved)
        {
            // Needs Bind to have run so that file is set. Binding the same title again replaces
            // its dictionary entry.
            standEnabled[title] = file.Bind("Stands", SafeKey(title), true,
                evolved ? title + ": can be reached by evolving a Stand (Requiem Arrow or Saint's Corpse Part)."
                        : title + ": can be awakened by the Stand Arrow.");
            if (!standEnabled[title].Value)
            {
                // Added at once so that Enabled is right before the next ApplyLocal rebuilds the
                // set.
                disabled.Add(title);
            }
        }

        private static string SafeKey(string title)
        {
            string key = title;
            // These characters are removed before the title is used as a config key, so
            // "[Requiem]" becomes "Requiem"; the dictionary keeps the unaltered title.
            foreach (string bad in new[] { "=", "\n", "\t", "\\", "\"", "'", "[", "]" })
            {
                key = key.Replace(bad, "");
            }
            return key;
        }

        public static bool Enabled(string title)
        {
            return !disabled.Contains(title);
        }

        /// <summary>Reloads the config file and applies its shared settings locally.</summary>
        public static void ApplyLocal()
        {
            if (file != null)
            {
                // Re-reads the file so that changes made on disk since loading take effect.
                file.Reload();
            }
            // Clamped to 0.1..10, so a cooldown multiplier never reaches zero: a setting of 0
            // becomes 0.1. Damage may be 0 but is capped at 10.
            CooldownMult = Mathf.Clamp(cooldownMult.Value, 0.1f, 10f);
            DamageMult = Mathf.Clamp(damageMult.Value, 0f, 10f);
            MultipleStands = multipleStands.Value;
            disabled.Clear();
            foreach (KeyValuePair<string, ConfigEntry<bool>> pair in standEnabled)
            {
                if (!pair.Value.Value)
                {
                    disabled.Add(pair.Key);
                }
            }
        }

        /// <summary>Send the host's settings to everyone else. Host only.</summary>
        public static void Sync()
        {
            // Offline or outside a room there is no one to share with, so the settings are only
            // applied locally.
            if (PhotonNetwork.OfflineMode || !PhotonNetwork.InRoom)
            {
                ApplyLocal();
                return;
            }
            if (!PhotonNetwork.IsMasterClient)
            {
                // Other players keep whatever the host last sent.
                return;
            }
            ApplyLocal();
            // Disabled titles are sent as one string joined by '|', so {A, B} becomes "A|B".
            NetworkingManager.RPC_Others(typeof(StandConfig), "RPCA_Sync",
                CooldownMult, DamageMult, MultipleStands, string.Join("|", disabled));
        }

        [UnboundRPC]
        public static void RPCA_Sync(float cooldown, float damage, bool multiple, string off)
        {
            CooldownMult = cooldown;
            // Taken as sent, without clamping here; the host clamped them in ApplyLocal before
            // sending.
            DamageMult = damage;
            MultipleStands = multiple;
            disabled.Clear();
            // An empty string splits into one empty name, which the length check drops, leaving no
            // Stand disabled.
            foreach (string name in off.Split('|'))
            {
                if (name.Length > 0)
                {
                    disabled.Add(name);
                }
            }
            Debug.Log("[JoJo] using the host's settings (cooldowns x" + cooldown + ", damage x" + damage
                      + ", multiple Stands " + multiple + ")");
        }

        /// <summary>
        /// Indexes Keys by slot, 0 to 3. Before Bind, any slot past 2 gives T, matching the bound
        /// defaults.
        /// </summary>
        public static KeyCode Key(int slot)
        {
            if (Keys == null)
            {   // Config not bound yet: the default keys.
                switch (slot)
                {
                    case 0: return KeyCode.Q;
                    case 1: return KeyCode.E;
                    case 2: return KeyCode.R;
                    default: return KeyCode.T;
                }
            }
            return Keys[slot].Value;
        }

        public static string KeyLabel(int slot)
        {
            KeyCode key = Key(slot);
            string name = key.ToString();
            // Shortens Unity key names: Alpha1 shows as "1" and Keypad5 as "Num5". Any other name
            // is shown unchanged, apart from the three mouse buttons below.
            if (name.StartsWith("Alpha"))
            {
                return name.Substring(5);
            }
            if (name.StartsWith("Keypad"))
            {
                return "Num" + name.Substring(6);
            }
            if (key == KeyCode.Mouse2) return "MMB";
            if (key == KeyCode.Mouse3) return "M4";
            if (key == KeyCode.Mouse4) return "M5";
            return name;
        }
    }
}
