// The start: does what Unity's player and the game's scene would (headless), then plays the typed
// commands of the README from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SynoMex.Player
{
    public static class Program
    {
        /// <summary>The fixed frame the player steps.</summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>
        /// Created by Start: s_Framework holds every framework component and GameEntry, and
        /// s_Canvas is the UI forms' root, so Click and PrintScreen work only after Start has run.
        /// </summary>
        static GameObject s_Framework;
        static GameObject s_Canvas;

        public static int Main(string[] args)
        {
            // The loop stops one short of the end, so a trailing "--save" with no value is
            // ignored; if the flag is given twice the last one wins, e.g. "--save a --save b"
            // gives "b".
            string saveFolder = "save";
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--save") saveFolder = args[i + 1];
            Play(Console.In, Console.Out, saveFolder);
            return 0;
        }

        /// <summary>Starts the game on the save in saveFolder and runs the commands until quit or the end of input.</summary>
        public static void Play(TextReader input, TextWriter output, string saveFolder)
        {
            Start(saveFolder);
            string line;
            // Blank lines trim to "" and Run skips them; the loop ends at the end of input or when
            // quit makes Run return false.
            while ((line = input.ReadLine()) != null && Run(line.Trim(), output)) { }
            // A null line means input ran out without quit, so the game is still quit here; after
            // a quit command the line is not null, so Host.Quit is not called a second time.
            if (line == null) Host.Quit();
        }

        /// <summary>The scene: camera, UI root, the framework object with its components and the game's entry.</summary>
        public static void Start(string saveFolder)
        {
            Host.Reset();
            // The save folder is created before it is handed to Host, so a fresh folder name works
            // as well.
            Directory.CreateDirectory(saveFolder);
            Host.SaveFolder = saveFolder;
            Host.AssetsRoot = FindAssetsRoot();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            s_Canvas = new GameObject("Canvas");
            s_Canvas.AddComponent<Canvas>();
            s_Framework = new GameObject("GameFramework");
            s_Framework.AddComponent<BaseComponent>();
            s_Framework.AddComponent<EventComponent>();
            s_Framework.AddComponent<ResourceComponent>();
            s_Framework.AddComponent<DataTableComponent>();
            s_Framework.AddComponent<LocalizationComponent>();
            s_Framework.AddComponent<ObjectPoolComponent>();
            s_Framework.AddComponent<EntityComponent>();
            // Forms are instanced under the canvas, which is why Buttons searches s_Canvas as well
            // as the framework object.
            s_Framework.AddComponent<UIComponent>().InstanceRoot = s_Canvas.transform;
            s_Framework.AddComponent<SoundComponent>();
            // ProcedureMain is the only available procedure and also the entrance.
            ProcedureComponent procedure = s_Framework.AddComponent<ProcedureComponent>();
            procedure.AvailableProcedureTypeNames = new[] { typeof(ProcedureMain).FullName };
            procedure.EntranceProcedureTypeName = typeof(ProcedureMain).FullName;
            s_Framework.AddComponent<PersistentDataComponent>();
            // GameEntry is added after every component that its Start looks up.
            s_Framework.AddComponent<GameEntry>();
            // One second is 30 fixed frames, enough for the Start methods and the entrance
            // procedure to run before any command is read.
            Wait(1f);
        }

        static string FindAssetsRoot()
        {
            // The current directory is tried before the executable's folder, and each is walked up
            // to its root; the first folder that holds Assets/Game wins.
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Game"))) return dir.FullName;
            throw new DirectoryNotFoundException("No Assets/Game folder above " + Directory.GetCurrentDirectory());
        }

        public static void Wait(float seconds)
        {
            // Seconds become a rounded frame count: 0.5 gives 15 steps, while 0.01 rounds to 0,
            // and a negative value gives no step at all.
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Host.Step(FrameTime);
        }

        /// <summary>Runs one command; false when it is quit, which saves.</summary>
        public static bool Run(string line, TextWriter output)
        {
            // The line splits into at most the command word and the rest, e.g. "click
            // Panel/Close#2" gives "click" and "Panel/Close#2"; the rest may still hold extra
            // spaces, hence the Trim below.
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    // The invariant culture makes "0.5" parse the same way on every locale; a
                    // value that is not a number throws out of Play.
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(arg, output);
                    break;
                // "key" with any argument other than escape falls through to the unknown-command
                // message.
                case "key" when arg == "escape":
                    Host.PressKey(KeyCode.Escape);
                    Host.Step(FrameTime);
                    break;
                // The argument is truncated to whole seconds before it is sent with
                // BackgroundBonus, e.g. "pause 12.7" sends "12", and one frame is stepped after
                // the pause and again after the bonus.
                case "pause":
                    GameObject sdk = Global.SDKManager;
                    sdk.SendMessage("PauseGame");
                    Host.Step(FrameTime);
                    sdk.SendMessage("ResumeGame");
                    sdk.SendMessage("BackgroundBonus", ((int)float.Parse(arg, CultureInfo.InvariantCulture)).ToString());
                    Host.Step(FrameTime);
                    break;
                case "screen":
                    PrintScreen(output);
                    break;
                case "quit":
                    Host.Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Builds the slash path from the root down, e.g. "Canvas/Form/Panel/Close".
        /// </summary>
        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>
        /// Canvas buttons come before framework buttons, and this order is what "#N" counts in;
        /// inactive buttons are left out.
        /// </summary>
        static Button[] Buttons() =>
            new[] { s_Canvas, s_Framework }.SelectMany(root => root.GetComponentsInChildren<Button>()).ToArray();

        /// <summary>Presses the active Button whose object has this name or whose path ends with it; "NAME#N" takes the N-th such button.</summary>
        static void Click(string name, TextWriter output)
        {
            string[] parts = name.Split('#');
            // "Close#2" picks the second match; "#0" gives index -1, so no button is found; text
            // after '#' that is not a number throws.
            int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
            Button button = Buttons().Where(b => b.name == parts[0] || PathOf(b.transform).EndsWith("/" + parts[0])).ElementAtOrDefault(index);
            if (button == null)
                output.WriteLine("no active button " + name);
            else if (!button.interactable)
                output.WriteLine("button " + name + " is not interactable");
            else
            {
                // Invoking onClick directly skips Unity's interactable check, so it is checked
                // above; one frame is stepped so the click takes effect.
                button.onClick.Invoke();
                Host.Step(FrameTime);
            }
        }

        static void PrintScreen(TextWriter output)
        {
            foreach (UIForm form in GameEntry.UI.GetAllLoadedUIForms().Where(f => f.gameObject.activeInHierarchy))
            {
                output.WriteLine("form " + form.Logic.Name);
                foreach (Text text in form.GetComponentsInChildren<Text>())
                    if (!string.IsNullOrEmpty(text.text)) output.WriteLine("  text " + text.name + ": " + text.text);
                foreach (Button button in form.GetComponentsInChildren<Button>())
                    output.WriteLine("  button " + button.name + (button.interactable ? "" : " (not interactable)"));
            }
            // Entities are counted per group and then per logic type, e.g. "entities Customer:
            // Burger x3, Tray x2".
            foreach (var group in GameEntry.Entity.GetAllLoadedEntities().GroupBy(e => e.EntityGroup.Name))
                output.WriteLine("entities " + group.Key + ": " + string.Join(", ",
                    group.GroupBy(e => e.Logic.GetType().Name).Select(g => g.Key + " x" + g.Count())));
            foreach (WorkStation station in s_Framework.GetComponentsInChildren<WorkStation>())
                output.WriteLine("station " + station.name + ": " + string.Join("; ",
                    station.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + " " + t.text)
                    .Concat(station.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.name + " " + i.sprite.name))
                    .Concat(station.GetComponentsInChildren<Button>().Select(b => "button " + b.name + (b.interactable ? "" : " (not interactable)")))));
            PersistentDataComponent data = GameEntry.PersistentData;
            output.WriteLine("coins " + data.GetCoinCount() + ", diamonds " + data.GetDiamondCount() + ", level " + data.GetPlayerLevel() + ", score " + data.GetScore());
        }
    }
}
