/*
 * Drives the game one text command at a time. Start resets the Engine, can seed Random, points the
 * persistent data path at the given directory and reads settings.json from the program folder. It
 * then registers SceneBuilder as the game scene's builder, loads that scene and runs one frame.
 * Execute turns each command into touches, a button click, an Escape press or a pause signal, and
 * usually advances one frame of FrameTime. Click and Look share the Interface walk, which visits
 * only active objects under roots whose transform is a RectTransform. Start must run before the
 * first Execute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using com.RalleVel.RabbitsVsMutants;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: loads the game scene as the engine loads the first scene, then runs
    /// typed commands (wait, tap, click, back, pause, resume, look, quit) against it. It holds no
    /// game rule of its own.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Length of every simulated frame, 1/30 s; wait turns seconds into a frame count with it.
        /// </summary>
        public const float FrameTime = 1f / 30;

        public static void Start(string dataDirectory, int? seed)
        {
            Engine.Reset();
            // Without a seed, Random keeps whatever state it already has.
            if (seed.HasValue)
                UnityEngine.Random.InitState(seed.Value);
            // The directory is created before its absolute path becomes persistentDataPath, so it
            // exists even on a first run.
            Directory.CreateDirectory(dataDirectory);
            Application.persistentDataPath = Path.GetFullPath(dataDirectory);
            // Settings come from the program's own folder, not the data directory; a missing
            // productName or version makes GetProperty throw.
            var settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))).RootElement;
            Application.productName = settings.GetProperty("productName").GetString();
            Application.version = settings.GetProperty("version").GetString();
            // Registered before LoadScene, so loading this scene name runs SceneBuilder.Build with
            // these settings.
            Engine.RegisterScene(ScenesManager.Scene.GameScene.ToString(), () => SceneBuilder.Build(settings));
            SceneManager.LoadScene(ScenesManager.Scene.GameScene.ToString());
            // One frame runs at once, so the built scene has updated before the first command.
            Engine.RunFrame(FrameTime);
        }

        /// <summary>Runs one command line; false when the program is to end.</summary>
        public static bool Execute(string line)
        {
            // A blank or all-space line returns true without echoing or running a frame.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            Console.WriteLine("> " + line.Trim());
            var args = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "wait":
                    // Seconds default to 1 and become whole frames, at least one: wait 2 gives 60
                    // frames, and wait 0.01 rounds 0.3 down to 0 but still runs one. The loop
                    // stops early once the engine has a quit request.
                    int frames = Math.Max(1, (int)Math.Round(Number(args, 0, 1) / FrameTime));
                    for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                        Engine.RunFrame(FrameTime);
                    break;
                case "tap":
                    // An odd argument count makes the first argument a touch count. So tap 3 100
                    // 200 sends three touches at (100, 200), tap 100 200 sends one there, tap 5
                    // sends five at the screen centre, and a bare tap sends one at the centre. The
                    // count is cast, so 2.7 gives 2.
                    int count = args.Length % 2 == 1 ? (int)Number(args, 0, 1) : 1;
                    var at = args.Skip(args.Length % 2).ToArray();
                    var position = new Vector2(Number(at, 0, Screen.width / 2f), Number(at, 1, Screen.height / 2f));
                    // All touches are identical Began touches delivered in the same frame.
                    Engine.SetTouches(Enumerable.Repeat(new Touch { position = position, phase = TouchPhase.Began }, count).ToArray());
                    Engine.RunFrame(FrameTime);
                    break;
                case "click":
                    // Without an argument the name is empty, so only a button with an empty name
                    // could match.
                    Click(args.Length > 0 ? args[0] : "");
                    Engine.RunFrame(FrameTime);
                    break;
                case "back":
                    Engine.PressKey(KeyCode.Escape);
                    Engine.RunFrame(FrameTime);
                    break;
                case "pause":
                    // Pausing runs no frame; resuming runs one after the signal.
                    Engine.SendApplicationPause(true);
                    break;
                case "resume":
                    Engine.SendApplicationPause(false);
                    Engine.RunFrame(FrameTime);
                    break;
                case "look":
                    Look();
                    break;
                // quit ends the program at once, whatever the engine state.
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + words[0] + " (wait, tap, click, back, pause, resume, look, quit)");
                    break;
            }
            // Every other command ends the program once something in the game has requested quit.
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// Arguments parse with the invariant culture, so 0.5 always uses a dot; text that is not a
        /// number throws FormatException out of Execute.
        /// </summary>
        static float Number(string[] args, int index, float fallback) =>
            index < args.Length ? float.Parse(args[index], CultureInfo.InvariantCulture) : fallback;

        /// <summary>
        /// Depth-first, parent before children; an inactive object is skipped with its whole
        /// subtree, since its children are then not active in the hierarchy either.
        /// </summary>
        static IEnumerable<GameObject> Active(GameObject root)
        {
            if (!root.activeInHierarchy)
                yield break;
            yield return root;
            foreach (Transform child in root.transform)
                foreach (var o in Active(child.gameObject))
                    yield return o;
        }

        /// <summary>
        /// Roots with a RectTransform count as interface; the query runs anew on each use, so it
        /// sees objects created since.
        /// </summary>
        static IEnumerable<GameObject> Interface => Engine.Roots.Where(r => r.transform is RectTransform).SelectMany(Active);

        /// <summary>Clicks the active button of that name ("Name#2" for the second of several; by default
        /// the last, topmost interactable one), when it and its canvas groups are interactable.</summary>
        static void Click(string name)
        {
            // Name#2 picks index 1 among the same-named buttons, in Interface order. Without a
            // valid number, the last interactable match is taken. If no match is interactable, the
            // last match is taken, so the check below reports it as off. Name#0 gives index -1,
            // which reports no button.
            var parts = name.Split('#');
            var buttons = Interface.Select(o => o.GetComponent<Button>()).Where(b => b != null && b.name == parts[0]).ToList();
            int index = parts.Length > 1 && int.TryParse(parts[1], out var n) ? n - 1
                : buttons.FindLastIndex(b => Interactable(b)) is int on && on >= 0 ? on : buttons.Count - 1;
            if (index < 0 || index >= buttons.Count)
            {
                Console.WriteLine("no button " + name);
                return;
            }
            var button = buttons[index];
            if (!Interactable(button))
            {
                Console.WriteLine("button " + name + " is off");
                return;
            }
            try
            {
                // A listener's exception is logged rather than thrown, so the session goes on and
                // Execute still runs the frame.
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
            }
        }

        /// <summary>
        /// A button counts only when its own flag is set and no CanvasGroup on it or on any
        /// ancestor has interactable off.
        /// </summary>
        static bool Interactable(Button button)
        {
            if (!button.interactable)
                return false;
            for (var t = button.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
            }
            return true;
        }

        /// <summary>The screen in text: the interface's texts, buttons, sliders and state images, then the
        /// world's objects with their screen positions.</summary>
        static void Look()
        {
            // Print folds runs of identical lines, so three (WaveStepOn) lines in a row come out
            // as one line ending in x3. A line is written only when a different one arrives, which
            // is why Print(null) below flushes the last one.
            string last = null;
            int repeats = 0;
            void Print(string text)
            {
                if (text == last)
                {
                    repeats++;
                    return;
                }
                if (last != null)
                    Console.WriteLine("  " + last + (repeats > 1 ? " x" + repeats : ""));
                last = text;
                repeats = 1;
            }

            foreach (var o in Interface)
            {
                var button = o.GetComponent<Button>();
                var text = o.GetComponent<TMP_Text>();
                var slider = o.GetComponent<Slider>();
                // Each object prints once, by the first match: button, non-empty text, slider,
                // then plain image. Line breaks in text become | so each entry stays on one line.
                if (button != null)
                    Print("[" + o.name + (Interactable(button) ? "" : " (off)") + "]");
                else if (text != null && !string.IsNullOrEmpty(text.text))
                    Print(o.name + ": " + text.text.Replace("\n", " | "));
                else if (slider != null)
                    Print(o.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
                else if (o.GetComponent<Image>() != null)
                    Print("(" + o.name + ")");
            }
            Print(null);

            var camera = Camera.main;
            // An orthographic camera shows 2 × orthographicSize units over the screen height. With
            // size 5 on a 1000-pixel-high screen that is 0.01 units per pixel, so an object 1 unit
            // right of the camera on a 1000-pixel-wide screen prints at x 600. Screen y grows
            // upward from the bottom.
            float unitsPerPixel = 2f * camera.orthographicSize / Screen.height;
            foreach (var o in Engine.Roots.Where(r => !(r.transform is RectTransform)).SelectMany(Active))
            {
                // Only stages, enemies with an Animator on themselves or a child, Friend objects
                // and RabbitcornController objects are listed; stages print their Name instead of
                // a position.
                var stage = o.GetComponent<Stage>();
                if (stage != null)
                    Console.WriteLine("  Stage: " + stage.Name);
                else if ((o.GetComponent<EnemyAnimator>() != null && o.GetComponentsInChildren<Animator>().Length > 0)
                    || o.GetComponent<Friend>() != null || o.GetComponent<RabbitcornController>() != null)
                {
                    var p = o.transform.position - camera.transform.position;
                    Console.WriteLine($"  {o.name} at {Math.Round(Screen.width / 2f + p.x / unitsPerPixel)} {Math.Round(Screen.height / 2f + p.y / unitsPerPixel)}");
                }
            }
        }
    }
}
