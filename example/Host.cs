/*
 * Runs the plugin without the game: one Host per process comes from Start, which sends the log
 * into a StringWriter, sets the settings folder, creates the player list and the plugin's object,
 * then runs one frame. Players are built component by component and added to PlayerManager's list,
 * and each player's ID is also its position in that list. Calls change input state (fire
 * deadlines, pressed controls or keys, aim) and then move time forward through Wait, which runs
 * Frame a whole number of times. Frame applies the fire deadlines before each step and records
 * world texts after it. Show reports the current state and uses up what it reports, so each text,
 * sound, log line and sent message appears only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using BizarreJoJoStands;
using InControl;
using ModdingUtils.Utils;
using Photon.Pun;
using TMPro;
using UnboundLib;
using UnboundLib.GameModes;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Example
{
    /// <summary>
    /// Plays the host's part: starts the plugin as BepInEx does, makes the players as the game
    /// does, offers and adds cards, passes on button presses, steps frames and reports what
    /// happened. The start and the tests both set up their games through it.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// The single instance. Later calls to Start return it unchanged, so a second Start with
        /// another folder keeps the first folder.
        /// </summary>
        private static Host started;
        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Texts read since the last Show, in the order they first appeared. seenTexts maps each
        /// TextMeshPro to its slot here, so a text that changes overwrites its own slot instead of
        /// adding a line.
        /// </summary>
        private readonly List<string> texts = new List<string>();
        private readonly Dictionary<TMP_Text, int> seenTexts = new Dictionary<TMP_Text, int>();
        /// <summary>
        /// The Time.time before which each player's fire button counts as held. A player missing
        /// from this map never fires.
        /// </summary>
        private readonly Dictionary<Player, float> fireUntil = new Dictionary<Player, float>();
        /// <summary>
        /// How many log lines, played sounds and sent messages Show has already reported. The next
        /// Show skips that many.
        /// </summary>
        private int shownLog, shownSounds, shownSent;

        public Plugin Plugin { get; private set; }
        /// <summary>
        /// This is always valid on a Host, because a Host only comes from Start, and Start creates
        /// the PlayerManager first.
        /// </summary>
        public List<Player> Players => PlayerManager.instance.players;
        public string ConfigFile => Plugin.Config.ConfigFilePath;
        /// <summary>Every log line since the start.</summary>
        public string Log => log.ToString();

        /// <summary>
        /// Private, so Start is the only way to get a host.
        /// </summary>
        private Host() { }

        /// <summary>Starts the plugin once per process, with its settings in that folder: Awake
        /// when it is put on its object, Start on the first frame.</summary>
        public static Host Start(string configFolder)
        {
            if (started != null) return started;
            var host = started = new Host();
            // The log is redirected before the plugin is added, so messages from its constructor
            // and Awake reach Log.
            Debug.Output = host.log;
            // This must be set before AddComponent, because the base plugin constructor builds the
            // settings file path from Paths.ConfigPath.
            Paths.ConfigPath = configFolder;
            // Created before the plugin exists, because Players and the bullet sweep read
            // PlayerManager.instance.
            PlayerManager.instance = new PlayerManager();
            var manager = new GameObject("BepInEx_Manager");
            // DontDestroyOnLoad exempts the plugin object from scene loads such as the one in
            // NewGame.
            UnityEngine.Object.DontDestroyOnLoad(manager);
            host.Plugin = manager.AddComponent<Plugin>();
            host.SetUpScene();
            // One frame, so the plugin's Start has run before the caller does anything.
            host.Frame();
            return host;
        }

        /// <summary>A new game: the scene is loaded again, without players, and the game mode
        /// reaches its GameStart hook.</summary>
        public void NewGame()
        {
            EngineLoop.LoadScene();
            // The order matters. Players and fire deadlines are cleared after the reload, the
            // camera is made again for the new scene, and GameStart fires only once that scene is
            // ready.
            Players.Clear();
            // Old deadlines would refer to players from the previous game.
            fireUntil.Clear();
            SetUpScene();
            Hook(GameModeHooks.HookGameStart);
            Frame();
        }

        // The level's camera, whose post-processing layer the time-stop colours go to.
        private void SetUpScene()
        {
            // 1 << 8 is a mask with only layer 8 set.
            new GameObject("Main Camera").AddComponent<PostProcessLayer>().volumeLayer = 1 << 8;
        }

        /// <summary>
        /// Wires a player the way the plugin expects to find it: Player and CharacterData point at
        /// each other, and every handler CharacterData names is a component on the same object. A
        /// gamepad player gets an InputDevice and a keyboard player gets a null Device; Press uses
        /// this to choose between pad controls and keys. The gun sits on a child object that has
        /// its own sprite child, which Show checks to report a holstered gun.
        /// </summary>
        public Player AddPlayer(int team, float x, float y, bool pad = false)
        {
            var go = new GameObject("Player " + Players.Count);
            go.transform.position = new Vector3(x, y, 0f);
            var view = go.AddComponent<PhotonView>();
            var data = go.AddComponent<CharacterData>();
            var player = go.AddComponent<Player>();
            // The ID is the count before adding, so IDs run 0, 1, 2 in the order players are added
            // and match list positions.
            player.playerID = Players.Count;
            player.teamID = team;
            player.data = data;
            data.player = player;
            data.view = view;
            data.healthHandler = go.AddComponent<HealthHandler>();
            data.stunHandler = go.AddComponent<StunHandler>();
            data.stats = go.AddComponent<CharacterStatModifiers>();
            data.playerVel = go.AddComponent<PlayerVelocity>();
            data.block = go.AddComponent<Block>();
            data.input = go.AddComponent<GeneralInput>();
            data.playerActions = new PlayerActions { Device = pad ? new InputDevice() : null };
            go.AddComponent<Gravity>();
            // A radius of 0.5 matches PlayerVelocity's body radius and the bullet sweep's reach of
            // half the scale.
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            var gun = new GameObject("Gun");
            gun.transform.SetParent(go.transform, false);
            gun.AddComponent<GunAmmo>();
            var gunSprite = new GameObject("Gun Sprite");
            gunSprite.transform.SetParent(gun.transform, false);
            gunSprite.AddComponent<SpriteRenderer>();
            // WeaponHandler sits on the player object, where it reads CharacterData in Start. The
            // Gun it fires is on the child object.
            data.weaponHandler = go.AddComponent<WeaponHandler>();
            data.weaponHandler.gun = gun.AddComponent<Gun>();
            // Added last, so the Players.Count used above was this player's own ID.
            Players.Add(player);
            return player;
        }

        /// <summary>A solid piece of level, centred at X Y.</summary>
        public void Wall(float x, float y, float width, float height) =>
            new GameObject("Wall") { transform = { position = new Vector3(x, y, 0f) } }.AddComponent<BoxCollider2D>().size = new Vector2(width, height);

        /// <summary>A loose level box that shots and fists shove.</summary>
        public void Box(float x, float y) =>
            new GameObject("Box") { transform = { position = new Vector3(x, y, 0f) } }.AddComponent<NetworkPhysicsObject>().gameObject.AddComponent<BoxCollider2D>();

        /// <summary>
        /// IDs equal list positions, so indexing finds the player. Any number outside 0 to Count-1
        /// throws ArgumentException, which Program prints as an error.
        /// </summary>
        public Player Get(int id) =>
            id >= 0 && id < Players.Count ? Players[id] : throw new ArgumentException("no player " + id);

        /// <summary>
        /// Matching ignores case and spaces around the title, so " d4c love train " finds "D4C Love
        /// Train". The first match in build order wins, and no match throws.
        /// </summary>
        public static CardInfo Card(string title) =>
            CardChoice.cards.FirstOrDefault(c => string.Equals(c.cardName, title.Trim(), StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException("no card called \"" + title.Trim() + "\"");

        /// <summary>The cards the game would offer the player now.</summary>
        public List<CardInfo> Offers(Player p) => CardChoice.cards.Where(c => WhyNot(p, c) == null).ToList();

        /// <summary>
        /// Returns the first reason the card cannot go to the player, or null if it can. Offers and
        /// Pick both use it, so they apply the same rules. The one-copy check runs first, so a held
        /// single-copy card reports that reason even if Cards would also refuse it.
        /// </summary>
        private static string WhyNot(Player p, CardInfo c)
        {
            if (!c.allowMultiple && p.data.currentCards.Contains(c)) return "already held, and only one copy is allowed";
            if (!Cards.instance.PlayerIsAllowedCard(p, c)) return "not offered to player " + p.playerID + " now";
            return null;
        }

        /// <summary>The player picks an offered card; refused with the reason otherwise.</summary>
        public void Pick(Player p, string title)
        {
            // An unknown title throws here, before any rule is checked.
            var card = Card(title);
            var why = WhyNot(p, card);
            if (why != null) throw new InvalidOperationException(card.cardName + ": " + why);
            Give(p, card);
        }

        /// <summary>Adds any built card as a pick would.</summary>
        public void Give(Player p, CardInfo card) => Cards.instance.AddCardToPlayer(p, card, false, "", 0f, 0f, true);

        /// <summary>Presses a button and runs the frames it is held for (one frame at least).</summary>
        public void Press(Player p, string button, float seconds = 0f)
        {
            var device = p.data.playerActions.Device;
            switch (button.ToLowerInvariant())
            {
                // Block goes to the player's own Block control, for keyboard and pad alike.
                case "block": p.data.playerActions.Block.Press(seconds); break;
                // Fire is held by a deadline, not a control: Frame sets shootIsPressed while
                // Time.time is before it. The hold lasts at least one frame, plus 1e-4 so float
                // rounding cannot end it a frame early. If a frame were 0.02 s, Press with 0
                // seconds sets now + 0.0201, and the one frame Wait runs sees fire held.
                case "fire": fireUntil[p] = Time.time + Mathf.Max(seconds, EngineLoop.FrameSeconds) + 1e-4f; break;
                default:
                    // Any other name is first looked up as a public InputDevice field, ignoring
                    // case, so "dpadup" finds DPadUp. These controls need a gamepad player.
                    var field = typeof(InputDevice).GetField(button, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    // If no field matches, the name is read as a KeyCode, ignoring case; a single
                    // digit becomes AlphaN, so "3" presses Alpha3, and None is refused. Keys need
                    // a keyboard player.
                    if (field != null)
                    {
                        if (device == null) throw new ArgumentException("player " + p.playerID + " has a keyboard, not a gamepad");
                        ((InputControl)field.GetValue(device)).Press(seconds);
                    }
                    else if (Enum.TryParse(button.Length == 1 && char.IsDigit(button[0]) ? "Alpha" + button : button, true, out KeyCode key) && key != KeyCode.None)
                    {
                        if (device != null) throw new ArgumentException("player " + p.playerID + " has a gamepad: use DPadDown, DPadLeft, DPadRight, DPadUp or RightStickButton");
                        Input.PressKey(key);
                    }
                    else throw new ArgumentException("no button called " + button);
                    break;
            }
            // Time moves forward by the hold, and always by at least one frame, so some frame sees
            // every press.
            Wait(Mathf.Max(seconds, EngineLoop.FrameSeconds));
        }

        /// <summary>
        /// WeaponHandler shoots along GeneralInput's copy, and CharacterData's copy is set to
        /// match. The vector need not be normalised: the gun normalises it, and a vector shorter
        /// than 0.1 fires to the right.
        /// </summary>
        public void Aim(Player p, float x, float y)
        {
            p.data.aimDirection = new Vector3(x, y, 0f);
            p.data.input.aimDirection = new Vector3(x, y, 0f);
        }

        public void Wait(float seconds)
        {
            // Seconds are rounded to whole frames, with one frame at least. If a frame were 0.02
            // s, Wait(0.1) runs 5 frames, Wait(0.012) rounds 0.6 up to 1, and Wait(0) still runs
            // 1.
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / EngineLoop.FrameSeconds));
            for (int i = 0; i < frames; i++) Frame();
        }

        public void Hook(string name) => GameModeManager.TriggerHook(name);
        public void Handshake() => Unbound.RunHandshakes();

        private void Frame()
        {
            // Fire is applied before the step, so WeaponHandler's Update sees it in this frame.
            // The check uses Time.time from before the step.
            foreach (var p in Players) p.data.input.shootIsPressed = fireUntil.TryGetValue(p, out float until) && Time.time < until;
            EngineLoop.Step();
            // Each text in the world is kept as it last read, also once it has gone.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMeshPro>())
            {
                // Empty texts are skipped, so a text that has been cleared keeps its last
                // non-empty reading.
                if (string.IsNullOrEmpty(t.text)) continue;
                // A text seen before overwrites its own slot, so only its latest reading appears;
                // a new text is appended.
                if (seenTexts.TryGetValue(t, out int at)) texts[at] = Plain(t.text);
                else { seenTexts[t] = texts.Count; texts.Add(Plain(t.text)); }
            }
        }

        /// <summary>
        /// Removes every &lt;...&gt; span, so "&lt;b&gt;ORA&lt;/b&gt;" becomes "ORA".
        /// </summary>
        private static string Plain(string rich) => Regex.Replace(rich, "<[^>]*>", "");

        /// <summary>Each player, the bullets in the air, the texts that appeared, the HUD, and the
        /// sounds, log lines and sent messages since the last show.</summary>
        public string Show()
        {
            var o = new StringBuilder();
            // Show needs Stand to have a private instance field named root that holds its body
            // Transform.
            var root = typeof(Stand).GetField("root", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var p in Players)
            {
                var d = p.data;
                // Casting to Vector2 drops z. Health shows at most one decimal, so a 1.25 health
                // card on 100 gives 125/125.
                o.AppendLine($"player {p.playerID}  team {p.teamID}  at {(Vector2)p.transform.position}  health {d.health:0.#}/{d.maxHealth:0.#}"
                    + (d.dead ? "  dead" : "") + (d.isStunned ? "  stunned" : "") + (d.stats.slow > 0f ? $"  slowed {d.stats.slow:0.##}" : "")
                    + $"  speed x{d.stats.movementSpeed:0.##}  block cooldown x{d.block.cdMultiplier:0.##}  gun damage x{d.weaponHandler.gun.damage:0.##}");
                o.AppendLine("  cards: " + (d.currentCards.Count == 0 ? "none" : string.Join(", ", d.currentCards.Select(c => c.cardName))));
                // One line per Stand on the player. The body's position appears only while its
                // object is active. Each ability shows its remaining cooldown to one decimal, or
                // "ready" at 0 or below.
                foreach (var s in p.GetComponents<Stand>())
                {
                    var body = (Transform)root.GetValue(s);
                    var abilities = Enumerable.Range(0, s.AbilityCount)
                        .Select(i => s.AbilityName(i) + (s.CooldownLeft(i) > 0f ? $" {s.CooldownLeft(i):0.0}s" : " ready"));
                    o.AppendLine($"  stand {s.CardTitle}" + (body != null && body.gameObject.activeSelf ? $" at {(Vector2)body.position}" : "")
                        + ": " + string.Join(", ", abilities));
                }
                // Any other component from the plugin's assembly counts as an effect and is listed
                // by type name. Stands are left out because they are listed above.
                var effects = p.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(Plugin).Assembly && !(c is Stand));
                if (effects.Any()) o.AppendLine("  effects: " + string.Join(", ", effects.Select(e => e.GetType().Name)));
                var gunSprites = d.weaponHandler.gun.GetComponentsInChildren<SpriteRenderer>(true);
                // Holstered only if there is at least one sprite (inactive ones count) and all of
                // them are disabled. A gun with no sprites is never reported as holstered.
                if (gunSprites.Length > 0 && gunSprites.All(r => !r.enabled)) o.AppendLine("  gun: holstered");
            }
            var bullets = UnityEngine.Object.FindObjectsOfType<ProjectileHit>();
            var projectiles = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == "StandProjectile").ToList();
            // A bullet is marked held while its MoveTransform is disabled.
            if (bullets.Length > 0)
                o.AppendLine("bullets: " + string.Join(", ", bullets.Select(b => $"player {b.ownPlayer.playerID}'s at {(Vector2)b.transform.position}"
                    + (b.GetComponent<MoveTransform>().enabled ? "" : " held"))));
            var boxes = UnityEngine.Object.FindObjectsOfType<NetworkPhysicsObject>();
            if (boxes.Length > 0) o.AppendLine("boxes: " + string.Join(", ", boxes.Select(b => $"at {(Vector2)b.transform.position}")));
            // Stand projectiles are found by type name and shown with "StandProjectile_" removed
            // from the object name.
            if (projectiles.Count > 0)
                o.AppendLine("stand projectiles: " + string.Join(", ", projectiles.Select(b => b.name.Replace("StandProjectile_", "") + $" at {(Vector2)b.transform.position}")));
            int menacing = UnityEngine.Object.FindObjectsOfType<MenacingFx>().Length;
            if (menacing > 0) o.AppendLine("menacing letterings: " + menacing);
            if (TimeStop.IsActive) o.AppendLine("time is stopped");
            // Only one PostProcessVolume is looked up and reported.
            var grading = UnityEngine.Object.FindObjectOfType<PostProcessVolume>();
            if (grading != null) o.AppendLine($"screen colours shifted (weight {grading.weight:0.##})");
            if (texts.Count > 0) o.AppendLine("texts: " + string.Join(" | ", texts));
            // Both are cleared together. Clearing only texts would leave seenTexts pointing at
            // slots past the end of the emptied list.
            texts.Clear();
            seenTexts.Clear();
            // HUD texts are read now rather than collected each frame, so a HUD text that is gone
            // before Show is not reported.
            var hud = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => Plain(t.text)).Where(t => t.Length > 0).ToList();
            if (hud.Count > 0) o.AppendLine("hud: " + string.Join(" | ", hud));
            // Sounds since the last Show are grouped by clip name with "jojo_" removed. For
            // example, three plays of one clip at volumes 0.5, 1 and 0.8 give "name x3 (volume
            // 1)".
            var sounds = AudioSource.Played.Skip(shownSounds).GroupBy(s => s.clip.name.Replace("jojo_", ""))
                .Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : "") + $" (volume {g.Max(s => s.volume):0.##})").ToList();
            // Skipping by count requires Played to only ever grow. This count marks how much has
            // been reported.
            shownSounds = AudioSource.Played.Count;
            if (sounds.Count > 0) o.AppendLine("sounds: " + string.Join(", ", sounds));
            // The whole log is split every time and blank lines are dropped. shownLog counts
            // non-blank lines, so the same filter must be used on both sides for the skip to line
            // up.
            var lines = Log.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            foreach (var line in lines.Skip(shownLog)) o.AppendLine("log: " + line);
            shownLog = lines.Count;
            // Same scheme as sounds: the list must only grow, and the count marks what has been
            // shown.
            foreach (var m in NetworkingManager.Sent.Skip(shownSent)) o.AppendLine("sent: " + m);
            shownSent = NetworkingManager.Sent.Count;
            return o.ToString();
        }
    }
}
