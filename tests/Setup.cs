using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BizarreJoJoStands;
using Example;
using Photon.Pun;
using UnboundLib.GameModes;
using UnityEngine;
using Xunit;

// The engine stand-in, like the engine, is one world per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test plays a new game, with the default settings, on the one plugin that the
    /// host started.</summary>
    public abstract class GameTest
    {
        protected static readonly Host Host = Host.Start(FreshFolder(Path.Combine(AppContext.BaseDirectory, "test-config")));
        private static readonly string Defaults = File.ReadAllText(Host.ConfigFile);

        private static string FreshFolder(string path)
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
            return path;
        }

        protected GameTest()
        {
            File.WriteAllText(Host.ConfigFile, Defaults);
            PhotonNetwork.OfflineMode = true;
            PhotonNetwork.InRoom = false;
            PhotonNetwork.IsMasterClient = true;
            Host.NewGame();
        }

        /// <summary>Edits the settings file as a person would, then starts a new game, which reads it.</summary>
        protected static void Setting(string key, string value)
        {
            var text = File.ReadAllText(Host.ConfigFile);
            var edited = Regex.Replace(text, "(?m)^" + Regex.Escape(key) + " = .*$", key + " = " + value);
            Assert.NotEqual(text, edited);
            File.WriteAllText(Host.ConfigFile, edited);
            Host.Hook(GameModeHooks.HookGameStart);
        }

        /// <summary>An enemy that lives through a whole test.</summary>
        protected static Player Enemy(float x, float y = 0f)
        {
            var e = Host.AddPlayer(1, x, y);
            e.data.maxHealth = e.data.health = 1000f;
            return e;
        }

        protected static void Put(Player p, float x, float y = 0f) => p.transform.position = new Vector3(x, y, 0f);
        protected static int Flying(string kind) => UnityEngine.Object.FindObjectsOfType<StandProjectile>().Count(s => s.name == "StandProjectile_" + kind);

        protected static bool Holds(Player p, string title) => p.data.currentCards.Any(c => c.cardName == title);

        /// <summary>A player with a Stand given directly, and its first frames run.</summary>
        protected static Player WithStand(string title, float x = 0f, int team = 0, bool pad = false)
        {
            var p = Host.AddPlayer(team, x, 0f, pad);
            Host.Give(p, Example.Host.Card(title));
            Host.Wait(0.1f);
            return p;
        }
    }
}
