// Plays the game through the player, each game in a load context of its own so that it starts with
// fresh statics, as a new process would; the save is a folder of its own unless one is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SynoMex.Tests
{
    public sealed class Game : IDisposable
    {
        static readonly string[] Own = { "Player", "SynoMex", "Stubs", "LitJson" };
        static readonly string Bin = Path.GetDirectoryName(typeof(Game).Assembly.Location);

        sealed class Context : AssemblyLoadContext
        {
            public Context() : base("game", true) { }
            protected override Assembly Load(AssemblyName name) =>
                Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(Bin, name.Name + ".dll")) : null;
        }

        readonly Context m_Context = new Context();
        readonly MethodInfo m_Run;
        readonly StringWriter m_Log = new StringWriter();
        readonly TextWriter m_Out = Console.Out, m_Error = Console.Error;

        public string SaveFolder { get; }

        /// <summary>Everything the game printed: the screens, the Android side's lines, logged errors.</summary>
        public StringBuilder Output => m_Log.GetStringBuilder();

        /// <summary>Starts a game on the save folder (a new empty one when null), first writing the given PlayerPrefs values.</summary>
        public Game(string saveFolder = null, IDictionary<string, object> save = null, Action<Game> beforeStart = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "synomex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            if (save != null) WriteSave(save);
            Console.SetOut(m_Log);
            Console.SetError(m_Log);
            Type program = m_Context.LoadFromAssemblyPath(Path.Combine(Bin, "Player.dll")).GetType("SynoMex.Player.Program");
            m_Run = program.GetMethod("Run");
            beforeStart?.Invoke(this);
            program.GetMethod("Start").Invoke(null, new object[] { SaveFolder });
        }

        /// <summary>Runs the typed commands, one a line, and returns what they printed.</summary>
        public string Play(string commands)
        {
            int from = Output.Length;
            foreach (string line in commands.Split('\n'))
                m_Run.Invoke(null, new object[] { line.Trim(), m_Log });
            return Output.ToString(from, Output.Length - from);
        }

        /// <summary>The last `screen` line that starts with the prefix, e.g. "coins".</summary>
        public string Screen(string prefix) =>
            Play("screen").Split('\n').Last(l => l.TrimStart().StartsWith(prefix)).Trim();

        /// <summary>A number the screen's last line shows after the word, e.g. Stat("coins").</summary>
        public long Stat(string word)
        {
            string[] words = Screen("coins").Replace(",", "").Split(' ');
            return long.Parse(words[Array.IndexOf(words, word) + 1]);
        }

        /// <summary>Sets a static field of the game's own copy of a type (a test's own call, e.g. the billing switch).</summary>
        public void SetStatic(string type, string name, object value) =>
            Own.Select(n => m_Context.LoadFromAssemblyName(new AssemblyName(n)).GetType(type)).First(t => t != null).GetField(name).SetValue(null, value);

        /// <summary>Starts the game in the tests' own load context, for rules read through the game's types, on a save holding these PlayerPrefs lines.</summary>
        public static void StartHere(params string[] prefs)
        {
            string folder = Path.Combine(Path.GetTempPath(), "synomex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), prefs);
            Player.Program.Start(folder);
        }

        /// <summary>The save as the game keeps it, after a save point.</summary>
        public Dictionary<string, string> Save()
        {
            Play("quit");
            return File.ReadAllLines(Path.Combine(SaveFolder, "PlayerPrefs.txt"))
                .Select(l => l.Split('\t')).Where(p => p.Length == 3).ToDictionary(p => p[1], p => p[2]);
        }

        void WriteSave(IDictionary<string, object> values) =>
            File.WriteAllLines(Path.Combine(SaveFolder, "PlayerPrefs.txt"), values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t" + Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)));

        public void Dispose()
        {
            Console.SetOut(m_Out);
            Console.SetError(m_Error);
            m_Context.Unload();
        }
    }
}
