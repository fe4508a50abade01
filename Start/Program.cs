// The start program: it plays the engine's part for the game and no more. It names the folders the
// engine stand-in reads and writes, creates the boot scene's objects that the game looks up, runs
// the frame loop, and builds scene "City1"'s objects when the game loads it. Engine scenes are not
// rebuilt here: only the objects the code finds by type, name or tag.
//
// Usage: Start [--frames N] [--data DIR] [--resources DIR] [--server URL] [--keys FRAME:KEY,...]
//              [--click FRAME:PATH,...] [--press FRAME:PATH,...] [--release FRAME:PATH,...] [--pause FRAME:SECONDS,...] [--touches FRAME:XxY;XxY,...] [--stdin] [--report]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalraLio.MyGym.Core.Network.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace MyGym.Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = Options.Parse(args);
            Run(options, Console.Out);
            return 0;
        }

        /// <summary>Runs the game until it quits or the frame count is reached.</summary>
        public static void Run(Options options, TextWriter log)
        {
            Debug.MessageLogged += (type, text) => { lock (log) log.WriteLine($"[{type}] {text}"); };
            PlayerLoop.Install();
            Directory.CreateDirectory(options.DataFolder);
            Application.persistentDataPath = Path.Combine(options.DataFolder, "persistent");
            Application.temporaryCachePath = Path.Combine(options.DataFolder, "cache");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
            PlayerPrefs.Folder = Application.persistentDataPath;
            Resources.Root = options.ResourcesFolder;
            if (options.Server != null)
                Resources.Load<NetworkCoreSettings>("Settings/NetworkCoreSettings").hosts = new List<string> { options.Server };

            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "City1") Scenes.BuildCity1();
            };
            Scenes.BuildBoot();

            var keys = new KeyFeed(options);
            for (var frame = 0; frame < options.Frames && !PlayerLoop.QuitRequested; frame++)
            {
                keys.Feed(frame);
                foreach (var (_, seconds) in options.Pauses.Where(p => p.frame == frame)) PlayerLoop.PauseApplication(seconds);
                PlayerLoop.RunFrame(1f / 30f);
                if (options.RealTime) Thread.Sleep(5);
            }
            var quitByGame = PlayerLoop.QuitRequested;
            if (options.Report) Report.Print(log);
            if (!quitByGame) Application.Quit();
            log.WriteLine(quitByGame ? "[Start] the game quit" : "[Start] frame limit reached");

        }
    }

    public sealed class Options
    {
        public int Frames = 3000;
        public string DataFolder = "run-data";
        public string ResourcesFolder = FindResources();
        public readonly List<(int frame, string key)> Keys = new List<(int, string)>();
        public readonly List<(int frame, string path)> Clicks = new List<(int, string)>();
        /// <summary>The pointer held down on an object, and lifted over an object (dragging what it holds when another).</summary>
        public readonly List<(int frame, string path)> Presses = new List<(int, string)>(), Releases = new List<(int, string)>();
        /// <summary>The fingers on the screen (pixels) from a frame on; none: all lifted.</summary>
        public readonly List<(int frame, Vector2[] fingers)> Touches = new List<(int, Vector2[])>();
        /// <summary>The app is sent to the background at a frame for some seconds, then comes back.</summary>
        public readonly List<(int frame, float seconds)> Pauses = new List<(int, float)>();
        public bool Stdin;
        /// <summary>The game-server stand-in's address, in place of the one in the shipped settings.</summary>
        public string Server;
        public bool RealTime = true;
        /// <summary>Prints the player's state when the run ends.</summary>
        public bool Report;

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--frames": o.Frames = int.Parse(args[++i]); break;
                    case "--data": o.DataFolder = args[++i]; break;
                    case "--resources": o.ResourcesFolder = args[++i]; break;
                    case "--stdin": o.Stdin = true; break;
                    case "--report": o.Report = true; break;
                    case "--server": o.Server = args[++i]; break;
                    case "--click":
                        foreach (var part in args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var kv = part.Split(':', 2);
                            o.Clicks.Add((int.Parse(kv[0]), kv[1]));
                        }
                        break;
                    case "--press":
                    case "--release":
                        foreach (var part in args[i + 1].Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var kv = part.Split(':', 2);
                            (args[i] == "--press" ? o.Presses : o.Releases).Add((int.Parse(kv[0]), kv[1]));
                        }
                        i++;
                        break;
                    case "--pause":
                        foreach (var part in args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var kv = part.Split(':');
                            o.Pauses.Add((int.Parse(kv[0]), float.Parse(kv[1], System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        break;
                    case "--touches":
                        foreach (var part in args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var kv = part.Split(':');
                            o.Touches.Add((int.Parse(kv[0]), kv[1].Split(';', StringSplitOptions.RemoveEmptyEntries)
                                .Select(f => f.Split('x')).Select(xy => new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture))).ToArray()));
                        }
                        break;
                    case "--keys":
                        foreach (var part in args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var kv = part.Split(':');
                            o.Keys.Add((int.Parse(kv[0]), kv[1]));
                        }
                        break;
                }
            }
            return o;
        }

        /// <summary>The game's Resources folder, found upward from the working folder.</summary>
        private static string FindResources()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "002_GalraLioMyGym", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return "Resources";
        }
    }

    /// <summary>Presses keys at given frames, or as lines arrive on standard input.</summary>
    internal sealed class KeyFeed
    {
        private readonly Options options;
        private readonly Queue<string> typed = new Queue<string>();
        private Vector2[] fingers = new Vector2[0];

        public KeyFeed(Options options)
        {
            this.options = options;
            if (!options.Stdin) return;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lock (typed) typed.Enqueue(line.Trim());
            }) { IsBackground = true };
            reader.Start();
        }

        /// <summary>The keys pressed at the last frame fed: released at the next, so that a key given again counts again.</summary>
        private readonly List<string> pressed = new List<string>();

        public void Feed(int frame)
        {
            foreach (var key in pressed)
            {
                Release(key);
            }
            pressed.Clear();
            foreach (var (_, key) in options.Keys.Where(k => k.frame == frame)) Press(key);
            foreach (var (_, path) in options.Clicks.Where(c => c.frame == frame)) Click(path);
            foreach (var (_, path) in options.Presses.Where(c => c.frame == frame)) PressOn(path);
            foreach (var (_, path) in options.Releases.Where(c => c.frame == frame)) ReleaseOver(path);
            foreach (var (_, now) in options.Touches.Where(t => t.frame == frame)) PutFingers(now);
            // a key typed again in the same frame waits for the next one
            lock (typed)
                while (typed.Count > 0 && !pressed.Contains(typed.Peek())) Press(typed.Dequeue());
        }

        /// <summary>Clicks the active object whose hierarchy path ends with the given path, as a tap would.</summary>
        private static void Click(string path)
        {
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => PathOf(t).EndsWith("/" + path));
            if (target == null) { Debug.LogWarning("[Start] nothing to click at " + path); return; }
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        private PointerEventData held;

        /// <summary>Holds the mouse button down on the object at the path; the press hits it where it stands (physics' part).</summary>
        private void PressOn(string path)
        {
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => PathOf(t).EndsWith("/" + path));
            if (target == null) { Debug.LogWarning("[Start] nothing to press at " + path); return; }
            Input.PressMouseButton(0);
            held = new PointerEventData(EventSystem.current) { pointerPress = target.gameObject, pointerPressRaycast = HitOn(target), pointerCurrentRaycast = HitOn(target) };
            ExecuteEvents.Execute(target.gameObject, held, ExecuteEvents.pointerDownHandler);
        }

        /// <summary>Moves the held pointer over the object at the path (a drag of the pressed object, when another) and lifts it, dropping it there.</summary>
        private void ReleaseOver(string path)
        {
            var dragged = held != null && !PathOf(held.pointerPress.transform).EndsWith("/" + path); // moved over another object while held: a drag of the pressed one begins
            if (dragged) ExecuteEvents.Execute(held.pointerPress, held, ExecuteEvents.beginDragHandler);
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => PathOf(t).EndsWith("/" + path));
            if (target == null || held == null) { Debug.LogWarning("[Start] nothing pressed or nothing to release at " + path); return; }
            ReleaseRaycaster.Over = target.gameObject; // the UI's raycasters find the object the pointer is lifted over (a drag goal)
            if (target.gameObject != held.pointerPress) { held.pointerCurrentRaycast = HitOn(target); ExecuteEvents.Execute(held.pointerPress, held, ExecuteEvents.dragHandler); }
            Input.ReleaseMouseButton(0);
            ExecuteEvents.Execute(held.pointerPress, held, ExecuteEvents.pointerUpHandler);
            if (target.gameObject != held.pointerPress) ExecuteEvents.ExecuteHierarchy(target.gameObject, held, ExecuteEvents.dropHandler);
            if (dragged) ExecuteEvents.Execute(held.pointerPress, held, ExecuteEvents.endDragHandler);
            ReleaseRaycaster.Over = null;
            held = null;
        }

        private static RaycastResult HitOn(Transform t) =>
            new RaycastResult { gameObject = t.gameObject, module = Camera.main.GetComponent<PhysicsRaycaster>(), worldPosition = t.position };

        /// <summary>Puts the fingers on the screen; a finger already down moves from where it was.</summary>
        private void PutFingers(Vector2[] now)
        {
            var before = fingers;
            Input.SetTouches(now.Select((p, id) => new Touch { fingerId = id, position = p, deltaPosition = id < before.Length ? p - before[id] : Vector2.zero,
                phase = id < before.Length ? TouchPhase.Moved : TouchPhase.Began }).ToArray());
            fingers = now;
        }

        private static string PathOf(Transform t) => t == null ? string.Empty : PathOf(t.parent) + "/" + t.name;

        private void Press(string key)
        {
            pressed.Add(key);
            if (Enum.TryParse<KeyCode>(key, true, out var code)) Input.PressKey(code);
            else Input.PressButton(key);
        }

        private static void Release(string key)
        {
            if (Enum.TryParse<KeyCode>(key, true, out var code)) Input.ReleaseKey(code);
            else Input.ReleaseButton(key);
        }
    }

    /// <summary>
    /// The engine's UI raycasters as far as a drag of the start program goes: while --release lifts the pointer over an
    /// object, that object is under the pointer (the UI's goal of a dragged element, found by the event system's raycast).
    /// </summary>
    public sealed class ReleaseRaycaster : BaseRaycaster
    {
        public static GameObject Over;

        public override Camera eventCamera => null;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (Over != null) resultAppendList.Add(new RaycastResult { gameObject = Over, module = this });
        }
    }
}
