// Stand-in for UnboundLib: custom cards, RPCs between clients, handshakes and game mode hooks.
// Here there is one client: RPC runs the method at once, RPC_Others keeps the message as sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnboundLib.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnboundRPC : Attribute { }
}

namespace UnboundLib
{
    public static class NetworkingManager
    {
        public sealed class Message
        {
            public Type Target;
            public string Method;
            public object[] Args;
            public override string ToString() => Target.Name + "." + Method + "(" + string.Join(", ", Array.ConvertAll(Args, a => a is string ? "\"" + a + "\"" : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")";
        }

        /// <summary>Messages sent to the other clients, oldest first.</summary>
        public static readonly List<Message> Sent = new List<Message>();

        /// <summary>Every client runs the [UnboundRPC] method; this one at once.</summary>
        public static void RPC(Type targetType, string methodName, params object[] data) => Find(targetType, methodName).Invoke(null, data);

        /// <summary>Only the other clients run it.</summary>
        public static void RPC_Others(Type targetType, string methodName, params object[] data)
        {
            Find(targetType, methodName);
            Sent.Add(new Message { Target = targetType, Method = methodName, Args = data });
        }

        private static MethodInfo Find(Type type, string name)
        {
            var m = type.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || m.GetCustomAttribute<Networking.UnboundRPC>() == null)
                throw new MissingMethodException(type.Name, name + " (no [UnboundRPC])");
            return m;
        }
    }

    public static class Unbound
    {
        private static readonly List<(string id, Action callback)> handshakes = new List<(string, Action)>();

        public static void RegisterHandshake(string modId, Action callback) => handshakes.Add((modId, callback));

        /// <summary>The host starts a handshake: every registered callback runs.</summary>
        public static void RunHandshakes()
        {
            foreach (var h in handshakes.ToArray()) h.callback();
        }
    }
}

namespace UnboundLib.GameModes
{
    public interface IGameModeHandler { }

    public static class GameModeHooks
    {
        public const string HookGameStart = "GameStart", HookPointEnd = "PointEnd", HookGameEnd = "GameEnd";
    }

    public static class GameModeManager
    {
        private static readonly List<(string key, Func<IGameModeHandler, IEnumerator> action)> hooks = new List<(string, Func<IGameModeHandler, IEnumerator>)>();
        private static MonoBehaviour runner;

        public static void AddHook(string key, Func<IGameModeHandler, IEnumerator> action) => hooks.Add((key, action));

        /// <summary>The host reaches that point of the game: each hook's coroutine starts.</summary>
        public static void TriggerHook(string key)
        {
            if (runner == null)
            {
                var go = new GameObject("GameModeManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<HookRunner>();
            }
            // Each matching hook starts at once as its own coroutine and gets null for the
            // handler, while UnboundLib passes hooks the current game mode's handler and waits for
            // each one to finish before starting the next.
            foreach (var h in hooks.ToArray())
                if (h.key == key) runner.StartCoroutine(h.action(null));
        }

        private sealed class HookRunner : MonoBehaviour { }
    }
}

namespace UnboundLib.Cards
{
    public abstract class CustomCard : MonoBehaviour
    {
        public virtual void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
        public abstract void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats);
        public virtual void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats) { }
        protected abstract string GetTitle();
        protected abstract string GetDescription();
        protected abstract GameObject GetCardArt();
        protected abstract CardInfo.Rarity GetRarity();
        protected abstract CardInfoStat[] GetStats();
        protected abstract CardThemeColor.CardThemeColorType GetTheme();
        public virtual string GetModName() => "";

        /// <summary>Makes the card object, fills its CardInfo from the card, keeps it in the
        /// game's card list, then hands the CardInfo to the callback.</summary>
        public static void BuildCard<T>(Action<CardInfo> callback) where T : CustomCard
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            DontDestroyOnLoad(go);
            var info = go.AddComponent<CardInfo>();
            var gun = go.AddComponent<Gun>();
            var apply = go.AddComponent<ApplyCardStats>();
            var stats = go.AddComponent<CharacterStatModifiers>();
            var block = go.AddComponent<Block>();
            CustomCard card = go.AddComponent<T>();
            card.SetupCard(info, gun, apply, stats, block);
            // Only the title, rarity, stats and art reach the CardInfo; GetDescription, GetTheme
            // and GetModName are never read here, while UnboundLib's BuildCard also fills in the
            // card's description and theme.
            info.cardName = card.GetTitle();
            info.rarity = card.GetRarity();
            info.cardStats = card.GetStats();
            info.cardArt = card.GetCardArt();
            CardChoice.cards.Add(info);
            callback?.Invoke(info);
        }
    }
}
