using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ClashOfClickers;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The Unity player's part: sets the save folder, builds the boot scene (Resources/Scenes/Boot.scene.json)
    /// as a scene load does, runs the player loop and carries out the commands a player (or a script) gives.
    /// </summary>
    public static class Boot
    {
        /// <summary>True once Loading.OnAllLoaded has fired in this run.</summary>
        public static bool AllLoaded { get; private set; }

        /// <summary>Builds the boot scene with its save folder (null: the default one); its objects wake now and start
        /// on the first frame.</summary>
        public static GameObject[] Start(string saveFolder)
        {
            if (saveFolder != null) Application.persistentDataPath = Path.GetFullPath(saveFolder);
            Loading.OnAllLoaded -= OnAllLoaded;
            Loading.OnAllLoaded += OnAllLoaded;
            AllLoaded = false;
            // The analytics records, the app lookup and the receipts go to the records-service stand-in on this machine, never to the default remote URLs.
            s_records = s_records ?? new RecordsService.RecordsListener();
            AlleTro.Analytics.NetworkManager.EndPoint = s_records.Url;
            PluginsTemplate.Managers.SocialManager.AppInfoUrl = s_records.Url;
            AlleTro.IAPValidator.Validator.ServerUrl = s_records.Url.TrimEnd('/');
            var roots = SceneBuilder.LoadSceneFile("Boot");
            if (roots == null) throw new FileNotFoundException("No Scenes/Boot.scene.json under " + Resources.RootPath);
            return roots;
        }

        static RecordsService.RecordsListener s_records;

        static void OnAllLoaded(Loading sender, EventArgs e) => AllLoaded = true;

        /// <summary>Boots with that save folder and carries out the commands, one a line, until quit or their end (then
        /// the player quits as well).</summary>
        public static void Run(string saveFolder, TextReader commands, TextWriter output)
        {
            Start(saveFolder);
            bool loaded = false;
            string line;
            while ((line = commands.ReadLine()) != null)
            {
                bool goesOn = Execute(line, output);
                if (AllLoaded && !loaded) output.WriteLine("(Loading.OnAllLoaded: the game is loaded)");
                loaded = AllLoaded;
                if (!goesOn) return;
            }
            Quit();
        }

        /// <summary>Runs one command line; false once the run has ended (quit).</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return !PlayerLoopRunner.HasQuit;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) PlayerLoopRunner.RunSeconds(seconds);
                    else output.WriteLine("wait: a number of seconds is needed");
                    break;
                case "tap":
                    if (!EventSystem.Click(Find(arg))) output.WriteLine("tap: nothing to tap at " + arg);
                    else PlayerLoopRunner.RunFrame();
                    break;
                case "hold":
                    // The finger stays down on the object for that long (a tap-and-hold, e.g. picking up a hero card); the
                    // next tap lifts it first, so "hold 1.5 CARD" then "tap SLOT" drops the card on the slot.
                    var hold = arg.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (hold.Length == 2 && float.TryParse(hold[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var held) && EventSystem.Press(Find(hold[1]))) PlayerLoopRunner.RunSeconds(held);
                    else output.WriteLine("hold: SECONDS and a path to hold are needed, or nothing to hold at " + arg);
                    break;
                case "touch":
                    var xy = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                        && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                    {
                        Input.Tap(new Vector2(x, y));
                        PlayerLoopRunner.RunFrames(2);
                    }
                    else output.WriteLine("touch: X and Y are needed");
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    PlayerLoopRunner.RunFrames(2);
                    break;
                case "show":
                    output.Write(Show());
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    output.WriteLine("unknown command: " + parts[0] + " (wait SECONDS, tap PATH, hold SECONDS PATH, touch X Y, back, show, quit)");
                    break;
            }
            return !PlayerLoopRunner.HasQuit;
        }

        /// <summary>The player leaves: the app goes to the background, then quits (PlayerPrefs are written).</summary>
        public static void Quit()
        {
            if (PlayerLoopRunner.HasQuit) return;
            PlayerLoopRunner.Pause(true);
            PlayerLoopRunner.Quit();
        }

        /// <summary>
        /// The active object at a path as show prints it: "Name[2]" is the second active child of that name where its
        /// parent has several (the first needs no index).
        /// </summary>
        public static GameObject Find(string path)
        {
            if (!path.Contains("[")) return GameObject.Find(path);
            var parts = path.Split('/');
            var go = GameObject.Find(parts[0]);
            for (int i = 1; i < parts.Length && go != null; i++)
            {
                var name = parts[i];
                int nth = 1, open = name.LastIndexOf('[');
                if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out var index))
                {
                    nth = index;
                    name = name.Substring(0, open);
                }
                GameObject found = null;
                foreach (Transform child in go.transform)
                    if (child.gameObject.activeSelf && child.name == name && --nth == 0) { found = child.gameObject; break; }
                go = found;
            }
            return go;
        }

        /// <summary>
        /// The active screens (and other active canvases, such as the loading bar), each with its active objects that
        /// show a text or take a tap, by the path a tap command names; then the audio volumes.
        /// </summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var screen in UnityEngine.Object.FindObjectsOfType<ScreenController>())
                if (screen.View != null && screen.gameObject.activeInHierarchy) ShowTree(sb, screen.gameObject, screen.name);
            foreach (var canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
            {
                if ((object)canvas.transform.parent != null || canvas.GetComponentInParent<ScreenController>() != null) continue;
                if (canvas.gameObject.activeInHierarchy) ShowTree(sb, canvas.gameObject, canvas.name);
            }
            var audio = UnityEngine.Object.FindObjectOfType<TaldeNor.Audio.AudioManager>();
            if (audio != null) sb.AppendFormat(CultureInfo.InvariantCulture, "== Audio music={0} sound={1}", audio.VolumeMusic, audio.VolumeSoundFX).AppendLine();
            return sb.ToString();
        }

        static void ShowTree(StringBuilder sb, GameObject root, string path)
        {
            sb.Append("== ").Append(path).AppendLine();
            ShowChildren(sb, root, path);
        }

        // Each active child, the second and later of one name with its index.
        static void ShowChildren(StringBuilder sb, GameObject parent, string path)
        {
            var seen = new Dictionary<string, int>();
            foreach (Transform child in parent.transform)
            {
                if (!child.gameObject.activeSelf) continue;
                seen.TryGetValue(child.name, out var n);
                seen[child.name] = ++n;
                ShowObject(sb, child.gameObject, path + "/" + child.name + (n > 1 ? "[" + n + "]" : ""));
            }
        }

        static void ShowObject(StringBuilder sb, GameObject go, string path)
        {
            var state = State(go);
            if (state.Length > 0) sb.Append("  ").Append(path).Append(state).AppendLine();
            ShowChildren(sb, go, path);
        }

        static string State(GameObject go)
        {
            var s = new StringBuilder();
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) s.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            var slider = go.GetComponent<Slider>();
            if (slider != null) s.Append(" slider=").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) s.Append(toggle.isOn ? " [on]" : " [off]");
            var control = go.GetComponent<ControlInput>();
            var selectable = go.GetComponent<Selectable>();
            if ((control != null && control.enabled) || (selectable != null && selectable.enabled))
                s.Append(selectable != null && !selectable.interactable ? " [tap, off]" : " [tap]");
            return s.ToString();
        }
    }
}
