/*
 * Entry point of the plugin under BepInEx. Awake stores the singleton, binds the configuration and
 * applies Harmony patches. Start then builds the item cards, registers the Stand cards and
 * components with StandRegistry, builds the five stat cards and installs the card validation that
 * decides who may be offered what; it also registers settings sync and hooks point end, game end
 * and game start. The end hooks clear lingering time-stop and speed effects, and the start hook
 * resets the per-copy counters in Arrows and resyncs settings.
 */
using System.Collections;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using ModdingUtils.Utils;
using UnboundLib;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// BepInEx loads this plugin only when all three listed plugins are present, and loads them
    /// first.
    /// </summary>
    [BepInDependency("com.willis.rounds.unbound", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("pykess.rounds.plugins.moddingutils", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("root.rarity.lib", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(ModId, ModName, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModId = "com.ralreno.rounds.bizarrejojostands";
        public const string ModName = "Bizarre JoJo Stands";
        public const string Version = "1.0.0";

        /// <summary>
        /// Set in Awake. Arrows uses it to run coroutines, and HideFromPicks uses it to reach its
        /// logger.
        /// </summary>
        internal static Plugin Instance;
        private static CardInfo standArrow;
        private static CardInfo requiemArrow;
        private static CardInfo rokakaka;
        private static CardInfo corpsePart;
        /// <summary>
        /// Slots 0 to 4 are filled in Start in the order of StandStats.Titles, which matches each
        /// stat card's Index.
        /// </summary>
        private static readonly CardInfo[] statCards = new CardInfo[5];

        private void Awake()
        {
            Instance = this;
            // Binding comes first, so StandConfig holds its settings before Start registers Stands
            // and applies them.
            StandConfig.Bind(Config);
            // A patching error is logged and does not stop the plugin from loading.
            try { new Harmony(ModId).PatchAll(); }
            catch (System.Exception e) { Logger.LogError("Harmony patches failed (King Crimson / Requiem / shield damage immunity won't work): " + e); }
        }

        void Start()
        {
            CustomCard.BuildCard<StandArrowCard>(c => standArrow = c);
            CustomCard.BuildCard<RequiemArrowCard>(c => requiemArrow = c);
            CustomCard.BuildCard<RokakakaCard>(c => rokakaka = c);
            CustomCard.BuildCard<SaintsCorpsePartCard>(c => corpsePart = c);

            StandRegistry.Add<StarPlatinumCard, StarPlatinumStand>("Star Platinum");
            StandRegistry.Add<TheWorldCard, TheWorldStand>("The World");
            StandRegistry.Add<KillerQueenCard, KillerQueenStand>("Killer Queen");
            StandRegistry.Add<GoldExperienceCard, GoldExperienceStand>("Gold Experience");
            StandRegistry.Add<CrazyDiamondCard, CrazyDiamondStand>("Crazy Diamond");
            StandRegistry.Add<KingCrimsonCard, KingCrimsonStand>("King Crimson");
            StandRegistry.Add<SilverChariotCard, SilverChariotStand>("Silver Chariot");
            StandRegistry.Add<HierophantGreenCard, HierophantGreenStand>("Hierophant Green");
            StandRegistry.Add<MagiciansRedCard, MagiciansRedStand>("Magician's Red");
            StandRegistry.Add<StickyFingersCard, StickyFingersStand>("Sticky Fingers");
            StandRegistry.Add<TheHandCard, TheHandStand>("The Hand");
            StandRegistry.Add<TuskAct1Card, TuskAct1Stand>("Tusk Act 1");
            StandRegistry.Add<D4CCard, D4CStand>("D4C");
            StandRegistry.Add<StoneFreeCard, StoneFreeStand>("Stone Free");
            StandRegistry.Add<EchoesAct1Card, EchoesAct1Stand>("Echoes Act 1");
            StandRegistry.Add<SexPistolsCard, SexPistolsStand>("Sex Pistols");
            StandRegistry.Add<PurpleHazeCard, PurpleHazeStand>("Purple Haze");
            StandRegistry.Add<HeavensDoorCard, HeavensDoorStand>("Heaven's Door");
            StandRegistry.Add<WhitesnakeCard, WhitesnakeStand>("Whitesnake");
            StandRegistry.Add<HermitPurpleCard, HermitPurpleStand>("Hermit Purple");
            StandRegistry.Add<AerosmithCard, AerosmithStand>("Aerosmith");
            StandRegistry.Add<MoodyBluesCard, MoodyBluesStand>("Moody Blues");
            StandRegistry.Add<SpiceGirlCard, SpiceGirlStand>("Spice Girl");
            StandRegistry.Add<WeatherReportCard, WeatherReportStand>("Weather Report");
            StandRegistry.Add<SoftAndWetCard, SoftAndWetStand>("Soft & Wet");
            StandRegistry.Add<TheEmperorCard, TheEmperorStand>("The Emperor");
            StandRegistry.Add<GoldExperienceRequiemCard, GoldExperienceRequiemStand>("Gold Experience Requiem", true);
            StandRegistry.Add<EchoesAct2Card, EchoesAct2Stand>("Echoes Act 2", true);
            StandRegistry.Add<EchoesCard, EchoesStand>("Echoes Act 3", true);
            StandRegistry.Add<TuskCard, TuskStand>("Tusk Act 4", true);
            StandRegistry.Add<ChariotRequiemCard, ChariotRequiemStand>("Chariot Requiem", true);
            StandRegistry.Add<BitesTheDustCard, BitesTheDustStand>("Killer Queen: Bites the Dust", true);
            StandRegistry.Add<CMoonCard, CMoonStand>("C-Moon", true);
            StandRegistry.Add<MadeInHeavenCard, MadeInHeavenStand>("Made in Heaven", true);
            StandRegistry.Add<TheWorldOverHeavenCard, TheWorldOverHeavenStand>("The World Over Heaven", true);
            StandRegistry.Add<TuskAct2Card, TuskAct2Stand>("Tusk Act 2", true);
            StandRegistry.Add<TuskAct3Card, TuskAct3Stand>("Tusk Act 3", true);
            StandRegistry.Add<D4CLoveTrainCard, D4CLoveTrainStand>("D4C Love Train", true);
            // Called after the last Add, so every Stand registered above exists when the local
            // settings are applied.
            StandConfig.ApplyLocal();

            CustomCard.BuildCard<StandPowerCard>(c => statCards[0] = c);
            CustomCard.BuildCard<StandSpeedCard>(c => statCards[1] = c);
            CustomCard.BuildCard<StandRangeCard>(c => statCards[2] = c);
            CustomCard.BuildCard<StandDurabilityCard>(c => statCards[3] = c);
            CustomCard.BuildCard<StandPrecisionCard>(c => statCards[4] = c);
            Logger.LogInfo("JoJo cards registered (" + StandRegistry.All.Count + " Stands)");

            // Without gating the game still loads; the catch logs only the exception type.
            try { AddCardGating(); }
            catch (System.Exception e) { Logger.LogWarning("Card gating unavailable (ModdingUtils too old?), arrows and Stand stats show up for everyone: " + e.GetType().Name); }
            try { Unbound.RegisterHandshake(ModId, StandConfig.Sync); }
            catch (System.Exception e) { Logger.LogWarning("No settings sync with other players: " + e.Message); }
            // EndEffects is hooked to both point end and game end, so the cleanup runs after every
            // point as well as when a game stops.
            GameModeManager.AddHook(GameModeHooks.HookPointEnd, EndEffects);
            GameModeManager.AddHook(GameModeHooks.HookGameEnd, EndEffects);
            GameModeManager.AddHook(GameModeHooks.HookGameStart, NewGame);
            StandHud.Ensure();
        }

        // Kept in its own method so the JIT only needs ModdingUtils' card API to be
        // present when this is actually called.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddCardGating()
        {
            // Returns whether a card may be offered to a player, and null is allowed. Stand Arrow
            // needs CanAwaken, Requiem Arrow and Saint's Corpse Part need a Stand that can evolve
            // in their chain, and Rokakaka needs any Stand. A stat card needs a Stand and fewer
            // than MaxGrade copies, so after four Stand Power cards no fifth is offered. Stand
            // cards themselves are never offered; all other cards pass.
            Cards.instance.AddCardValidationFunction((player, card) =>
                card == null ||
                (card.cardName == StandArrowCard.CardTitle ? StandRegistry.CanAwaken(player) :
                card.cardName == RequiemArrowCard.CardTitle ? StandRegistry.Evolvable(player) != null :
                card.cardName == SaintsCorpsePartCard.CardTitle ? StandRegistry.Evolvable(player, StandRegistry.CorpseEvolutions) != null :
                card.cardName == RokakakaCard.CardTitle ? StandRegistry.HasAnyStand(player) :
                StandStats.IsStatCard(card) ?
                    StandRegistry.HasAnyStand(player) && StandStats.Grade(player, card.cardName) < StandStats.MaxGrade :
                !StandRegistry.IsStandCard(card)));
        }

        // Failures to hide a card are logged and otherwise ignored.
        internal static void HideFromPicks(CardInfo card)
        {
            // Because HideCard is a separate non-inlined method, an error from a missing card API
            // surfaces at this call and is caught here, as in AddCardGating.
            try { HideCard(card); }
            catch (System.Exception e) { Instance.Logger.LogWarning("Could not hide " + card.cardName + " from picks: " + e.GetType().Name); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void HideCard(CardInfo card)
        {
            Cards.instance.AddHiddenCard(card);
        }

        IEnumerator EndEffects(IGameModeHandler gm)
        {
            // Ends any time stop and removes every SpeedBoost component at once, so no effect
            // carries into the next point or game.
            TimeStop.End();
            foreach (var b in FindObjectsOfType<SpeedBoost>()) DestroyImmediate(b);
            yield break;
        }

        IEnumerator NewGame(IGameModeHandler gm)
        {
            // Counters must restart each game: a leftover count of 2 would make the first copy in
            // a new game (count 1) look already handled.
            Arrows.ResetSpent();
            StandConfig.Sync();
            yield break;
        }
    }
}
