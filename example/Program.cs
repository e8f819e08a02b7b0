/*
 * Gives the host a line-based console. Main starts one Host with its settings in a config folder
 * under the working directory, then reads lines until input ends, cutting everything after "#" and
 * skipping blank lines. Run splits each line on whitespace, dispatches on the first word ignoring
 * case, and returns the text to print. Errors from bad input are printed and the loop continues;
 * any other exception ends the program.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnboundLib.GameModes;

namespace Example
{
    /// <summary>Reads commands from standard input, one a line, and runs them against the host.</summary>
    public static class Program
    {
        private const string Help = "commands: player TEAM X Y [pad] | offers P | pick P TITLE | give P TITLE | press P BUTTON [SECONDS] | aim P X Y | at P X Y | wait SECONDS | hook GameStart|PointEnd|GameEnd | wall X Y WIDTH HEIGHT | box X Y | handshake | show";

        public static void Main()
        {
            var host = Host.Start(Path.Combine(Directory.GetCurrentDirectory(), "config"));
            Console.WriteLine("settings: " + host.ConfigFile);
            // The prompt and help appear only on an interactive console, so a piped script gives
            // output without prompts.
            bool prompt = !Console.IsInputRedirected;
            if (prompt) Console.WriteLine(Help);
            while (true)
            {
                if (prompt) Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) break;
                // "#" starts a comment anywhere on a line, so a card title given here cannot
                // contain it.
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash);
                line = line.Trim();
                if (line.Length == 0) continue;
                try { Console.Write(Run(host, line)); }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
                {
                    // An index past the end of the words means an argument is missing; for
                    // example, "aim 0 1" has no Y.
                    Console.WriteLine("error: " + e.Message + (e is IndexOutOfRangeException ? " (missing argument)" : ""));
                }
            }
        }

        private static string Run(Host host, string line)
        {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops the empty
            // pieces between runs of spaces. words[0] always exists because Main skips blank
            // lines.
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Rejoins the words from a given index with single spaces, so a multi-word title
            // survives: "pick 0 D4C  Love Train" gives "D4C Love Train".
            string Rest(int from) => string.Join(" ", words.Skip(from));
            // Invariant culture, so "0.5" parses the same way in any machine locale.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            int I(int i) => int.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0].ToLowerInvariant())
            {
                case "player":
                    // Only the exact lowercase word "pad" in fifth place makes a gamepad player;
                    // anything else makes a keyboard player.
                    var added = host.AddPlayer(I(1), F(2), F(3), words.Length > 4 && words[4] == "pad");
                    return $"player {added.playerID} added ({(added.data.playerActions.Device == null ? "keyboard" : "gamepad")})\n";
                case "offers":
                    return "offers: " + string.Join(", ", host.Offers(host.Get(I(1))).Select(c => c.cardName)) + "\n";
                case "pick":
                    host.Pick(host.Get(I(1)), Rest(2));
                    // The title is looked up again only to print the card's own spelling.
                    return $"player {I(1)} picked {Host.Card(Rest(2)).cardName}\n";
                case "give":
                    host.Give(host.Get(I(1)), Host.Card(Rest(2)));
                    return $"player {I(1)} got {Host.Card(Rest(2)).cardName}\n";
                case "press":
                    host.Press(host.Get(I(1)), words[2], words.Length > 3 ? F(3) : 0f);
                    // Commands that only change state print nothing; show reports their effect.
                    return "";
                case "aim":
                    host.Aim(host.Get(I(1)), F(2), F(3));
                    return "";
                case "at":
                    host.Get(I(1)).transform.position = new UnityEngine.Vector3(F(2), F(3), 0f);
                    return "";
                case "wait":
                    host.Wait(F(1));
                    return "";
                case "hook":
                    // The word is matched, ignoring case, against the three hook constants, and
                    // the constant itself is passed on, so "pointend" works.
                    var hook = new[] { GameModeHooks.HookGameStart, GameModeHooks.HookPointEnd, GameModeHooks.HookGameEnd }
                        .FirstOrDefault(h => string.Equals(h, words[1], StringComparison.OrdinalIgnoreCase))
                        ?? throw new ArgumentException("no hook called " + words[1] + " (GameStart, PointEnd or GameEnd)");
                    host.Hook(hook);
                    return "";
                case "wall":
                    host.Wall(F(1), F(2), F(3), F(4));
                    return "";
                case "box":
                    host.Box(F(1), F(2));
                    return "";
                case "handshake":
                    host.Handshake();
                    return "";
                case "show":
                    return host.Show();
                default:
                    throw new ArgumentException("unknown command " + words[0] + "; " + Help);
            }
        }
    }
}
