// The start: builds the scene in code, as a scene file would, then feeds the player's input from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Main.Common;
using Main.Data;
using Main.Game;
using OneLine.Analytics;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Numeric arguments give the world, area and stage. Three zeros are appended so that
        // missing ones default to 0: arguments "1 2" give [1, 2, 0, 0, 0], which is world 1, area
        // 2, stage 0. A non-numeric argument makes int.Parse throw.
        var stage = args.Select(int.Parse).Concat(new[] { 0, 0, 0 }).ToArray();
        Host.Reset();
        var gameRoot = BuildScene(stage[0], stage[1], stage[2]);
        // Runs one second, as the "wait" command does with its argument, so the newly woken scene
        // settles before the first command is read.
        Host.Run(1);
        string line;
        // Reading stops at the end of input or at a line that reads "quit" once surrounding spaces
        // are trimmed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Every word after the command is read as an invariant-culture float. A word that does
            // not parse becomes 0, so "wait x" waits 0 seconds.
            var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0).ToList();
            switch (words.FirstOrDefault())
            {
                case "drag":
                    // Numbers are taken in pairs as points, and an odd last number is dropped:
                    // "drag 0 0 100 0 5" gives (0, 0) and (100, 0). Drag reads the first point, so
                    // it needs at least one pair.
                    Drag(gameRoot, Enumerable.Range(0, numbers.Count / 2).Select(i => new Vector2(numbers[2 * i], numbers[2 * i + 1])).ToArray());
                    break;
                case "tap":
                    // ElementAtOrDefault gives null when no name follows "tap".
                    if (!Host.Tap(words.ElementAtOrDefault(1)))
                    {
                        Console.WriteLine("tap missed");
                    }
                    break;
                case "wait":
                    // With no number given, FirstOrDefault gives 0.
                    Host.Run(numbers.FirstOrDefault());
                    break;
                case "pause":
                case "resume":
                    // Both words share one call, and the flag is true only for "pause".
                    Host.Pause(words[0] == "pause");
                    break;
                case "look":
                    Console.Write(Host.Print());
                    break;
                default:
                    Console.WriteLine("commands: drag x1 y1 x2 y2 ..., tap NAME, wait SECONDS, pause, resume, look, quit");
                    // continue skips the one-second run below, so an empty or unknown line only
                    // prints the help.
                    continue;
            }
            // Each recognised command is followed by one second of running, so its effects play
            // out before the next line is read.
            Host.Run(1);
        }
        // Writes the saved preferences out once input ends or "quit" is read.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Presses at the first point (game-area units, (0, 0) at its centre), moves through the rest 20 units a frame, releases.
    /// </summary>
    public static void Drag(GameRootController gameRoot, params Vector2[] points)
    {
        // Points are offsets from the points root's position, so (0, 0) lands on that root.
        var origin = gameRoot.pointsRootObject.transform.position;
        // The press happens on its own in one frame, before any movement.
        Host.Mouse(Host.ToScreen(origin + (Vector3)points[0]), true);
        Host.Frame();
        for (var i = 1; i < points.Length; i++)
        {
            // Each segment is cut into steps of at most 20 units, and at least one. From (0, 0) to
            // (50, 0), the distance 50 / 20 = 2.5 rounds up to 3 steps.
            var steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(points[i - 1], points[i]) / 20));
            for (var step = 1; step <= steps; step++)
            {
                // step / steps runs from 1/steps up to exactly 1, so the last move lands on
                // points[i]; in the example above, the moves are at x = 16.7, 33.3 and 50.
                var point = points[i - 1] + (points[i] - points[i - 1]) * ((float)step / steps);
                Host.Mouse(Host.ToScreen(origin + (Vector3)point), true);
                Host.Frame();
            }
        }
        // The release is at the last point, so with a single point the drag is a press and a
        // release in place.
        Host.Mouse(Host.ToScreen(origin + (Vector3)points[points.Length - 1]), false);
        Host.Frame();
    }

    /// <summary>
    /// What the scene file holds: the canvas, the prefabs, the game, the dialogs and the services. It wakes once it is all set.
    /// </summary>
    public static GameRootController BuildScene(int world, int area, int stage)
    {
        var scene = new GameObject("Scene");
        // The scene stays inactive while it is built, so no component's Awake runs until every
        // field below has been set. Activating it at the end wakes them.
        scene.SetActive(false);
        var canvas = Child(scene.transform, "Canvas", 0, 0);
        canvas.gameObject.AddComponent<Canvas>();
        // UI layout is scaled against a 1242 by 2208 reference size.
        canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1242, 2208);
        canvas.gameObject.AddComponent<CanvasHelper>();

        var prefabs = Child(scene.transform, "Prefabs", 0, 0);
        // The prefab templates sit under an object that stays inactive even after the scene is
        // activated, so the templates themselves never wake or show.
        prefabs.gameObject.SetActive(false);
        var pointPrefab = View.Add<PointController>(prefabs, "Point", 0, 0, 100, 100).gameObject;
        // One line prefab is made per label, in the order normal, one way, twice, matching the
        // three fields they are assigned to below.
        var linePrefabs = new[] { "", "one way", "twice" }.Select(label =>
        {
            var linePrefab = View.Add<LineController>(prefabs, "Line", 0, 0, 100, 3).gameObject;
            View.Label(linePrefab.transform, "Type", label, 0, 40);
            return linePrefab;
        }).ToArray();
        var currentPointPrefab = View.Add<CurrentPoint>(prefabs, "CurrentPoint", 0, 0, 120, 120).gameObject;
        var pointEffectPrefab = View.Add<PointEffect>(prefabs, "PointEffect", 0, 0, 100, 100).gameObject;

        var gameRoot = Child(canvas, "GameRoot", 0, 0).gameObject.AddComponent<GameRootController>();
        var lines = Child(gameRoot.transform, "Lines", 0, 0);
        var drawLine = View.Add<Image>(gameRoot.transform, "DrawLine", 0, 0, 0, 12);
        // The drawing line takes no raycasts, so it does not catch touches.
        drawLine.raycastTarget = false;
        var points = Child(gameRoot.transform, "Points", 0, 0);
        var buttons = View.Add<Image>(gameRoot.transform, "ButtonsBG", 0, -954, 1242, 300);
        View.Button(buttons.transform, "Hint", -400, 0).onClick.AddListener(gameRoot.ShowHint);
        View.Button(buttons.transform, "Back", 0, 0).onClick.AddListener(gameRoot.OnBackClick);
        View.Button(buttons.transform, "Reset", 400, 0).onClick.AddListener(gameRoot.Reset);
        // Set writes each field by name through reflection, as the inspector would, so each name
        // must match its field exactly.
        Set(gameRoot, "currentStageInfo", new StageInfo());
        Set(gameRoot, "buttonsBGImage", buttons);
        Set(gameRoot, "orderAdjuster", lines.gameObject.AddComponent<OrderAdjuster>());
        Set(gameRoot, "currentPointRoot", Child(gameRoot.transform, "CurrentPointRoot", 0, 0));
        Set(gameRoot, "currentPointPrefab", currentPointPrefab);
        Set(gameRoot, "drawLineImage", drawLine);
        Set(gameRoot, "pointsRootObject", points.gameObject);
        Set(gameRoot, "linesRootObject", lines.gameObject);
        Set(gameRoot, "pointPrefab", pointPrefab);
        Set(gameRoot, "normalLinePrefab", linePrefabs[0]);
        Set(gameRoot, "onewayLinePrefab", linePrefabs[1]);
        Set(gameRoot, "twiceLinePrefab", linePrefabs[2]);
        Set(gameRoot, "flashPrefab", pointEffectPrefab);
        Set(gameRoot, "basicHeader", Child(gameRoot.transform, "Header", 0, 1004).gameObject.AddComponent<GameHeader>());
        Set(gameRoot, "luminousHeader", Child(gameRoot.transform, "LuminousHeader", 0, 1004).gameObject.AddComponent<GameHeader>());
        Set(gameRoot, "CurrentHint", new List<PointInfo>());

        var shield = View.Add<Image>(canvas, "Shield", 0, 0, 1242, 2208);
        // Alpha 0.01 leaves the shield almost invisible while it still covers the whole canvas and
        // takes touches once it is activated.
        shield.color = new Color(0, 0, 0, 0.01f);
        shield.SetActive(false);
        var sceneData = Child(canvas, "SceneData", 0, 0).gameObject.AddComponent<SceneData>();
        Set(sceneData, "worldNumber", world);
        Set(sceneData, "areaNumber", area);
        Set(sceneData, "stageNumber", stage);
        // DialogManager sits on the SceneData object and creates its dialogs under it; since that
        // object is added after the game root, the dialogs draw above it.
        Set(sceneData, "dialogManager", sceneData.gameObject.AddComponent<DialogManager>());
        Set(sceneData, "gameRootController", gameRoot);
        Set(sceneData, "shield", shield.gameObject);
        Set(sceneData, "pointEffectPrefab", pointEffectPrefab);
        Child(canvas, "Particle2DFactory", 0, 0).gameObject.AddComponent<Particle2DFactory>();

        var sound = Child(scene.transform, "SoundManager", 0, 0).gameObject.AddComponent<SoundManager>();
        // Two sound sets, for worlds 0 and 1, each with silent 60-second clips.
        Set(sound, "audioClipSetList", Enumerable.Range(0, 2).Select(i => new SoundManager.AudioClipSet
        {
            WorldNubmer = i,
            MainBgmAudioClip = Clip("MainBgm" + i, 60),
            GameBgmAudioClipList = new List<AudioClip> { Clip("GameBgm" + i, 60) },
        }).ToList());
        foreach (var se in new[] { "selectSE", "connectOneSE", "connectAllSE", "hintSE" })
        {
            // The field names double as the clip names.
            Set(sound, se, Clip(se, 0.5f));
        }
        Child(scene.transform, "AdManager", 0, 0).gameObject.AddComponent<AdManager>();
        Child(scene.transform, "DailyBonusManager", 0, 0).gameObject.AddComponent<DailyBonusManager>();
        Child(scene.transform, "TrackingInitializer", 0, 0).gameObject.AddComponent<TrackingInitializer>();
        Child(scene.transform, "GoogleAnalyticsV4", 0, 0).gameObject.AddComponent<GoogleAnalyticsV4>();
        Child(scene.transform, "AppsFlyerTrackerCallbacks", 0, 0).gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
        // Activation runs Awake on the components added above, now that their fields are filled.
        scene.SetActive(true);
        return gameRoot;
    }

    static Transform Child(Transform parent, string name, float x, float y)
    {
        var child = new GameObject(name).transform;
        // Passing false keeps the local values rather than the world position, so the position set
        // next is relative to the parent.
        child.SetParent(parent, false);
        child.localPosition = new Vector3(x, y, 0);
        return child;
    }

    // A silent clip of that length
    static AudioClip Clip(string name, float seconds)
    {
        // The clip is mono at 44100 Hz, so the sample count is seconds × 44100: 0.5 s gives 22050
        // samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    // What the scene file sets in the inspector
    public static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        // GetField on a derived type does not return private fields declared in a base class, so
        // the search walks up the base types until one declares the field.
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
        {
            type = type.BaseType;
        }
        type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
