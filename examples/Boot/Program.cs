// The start of the game. The engine loads the boot scene, whose objects wake (Bootstrap.Awake starts the game);
// scenes are not written here, so this program does the engine's part and no more: it creates the objects the boot
// scene holds, with their serialized fields set as the scene sets them, and runs the engine stand-in's frame loop.
// Meanwhile it runs debug-console command lines read from standard input through the game's [CommandHandler]
// methods, one a frame, until "quit" or the end of the input ("wait SECONDS" runs frames only).
//
//   Boot [--data DIR]              DIR: Application.persistentDataPath (PlayerPrefs, caches)
//   Boot --test NAME [--data DIR]  one of the game's integration tests as its scene ran it: the boot
//                                  objects plus the test's MonoBehaviour on a new GameObject, until Pass, Fail, an
//                                  exception or 60 s; exit code 0 on Pass, else 1 (a fresh temp DIR by default).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Opencoding.CommandHandlerSystem;
using UnityEngine;

namespace Boot
{
    public static class Program
    {
        private static readonly TimeSpan TestTimeout = TimeSpan.FromSeconds(60);

        private static GameObject _canvas;

        /// <summary>The boot scene's objects, each with its components, in the order they wake: the UI application
        /// (the view models' services); InstallTracker before Bootstrap, which reads its migrated user; BackgroundWork
        /// beside Bootstrap, which registers it.</summary>
        private static readonly Type[][] BootObjects =
        {
            new[] { typeof(RentaFen.MojoApplication) },
            new[] { typeof(Dice.Client.InstallTracker) },
            new[] { typeof(Cymetec.BackgroundWork), typeof(Dice.Client.Bootstrap) },
            new[] { typeof(Dice.Client.SceneLoader) },
            new[] { typeof(Views) },
            new[] { typeof(RootViewStack) },
            new[] { typeof(ScoreService) },
            new[] { typeof(StaticImages) },
            new[] { typeof(CommoditySpritesheetBuilder) },
            new[] { typeof(Dice.Client.GoogleAuthManager) },
            new[] { typeof(HeartbeatOnWake) },
            new[] { typeof(Dice.Client.PreloaderViewModel) },
            new[] { typeof(TutorialViewModel) },
            new[] { typeof(Dice.Client.NotLoggedInCurtainViewModel) }
        };

        /// <summary>The values the boot scene gives to serialized fields (type.field); the others keep their
        /// defaults. Scenes list no others to load (SceneLoader.scenesToLoad stays empty): none is written.</summary>
        private static readonly Dictionary<string, object> SceneValues = new Dictionary<string, object>
        {
            { "Bootstrap._serverConfig", "LocalDevServer" },
            { "Bootstrap._language", "Auto" },
            // The board's rules: +50 for each further five of a kind, +35 for an upper section above 62.
            { "ScoreService._yahtzeeBonus", 50 },
            { "ScoreService._upperCellBonusThreshold", 62 },
            { "ScoreService._upperCellBonus", 35 },
            // How many pictures the scene gives (blank here): six die faces and six held faces, a cell icon per
            // category, a chest per rank.
            { "StaticImages._defaultDiceSkinSprite", 12 },
            { "StaticImages._gameboardsCellIcons", 13 },
            { "StaticImages._dmsChestsSprite", 5 },
            // The ten dynamic commodity slots of the text's inline-icon sheet (DynamicCommodity_1..10); the sheet
            // is art, not here.
            { "CommoditySpritesheetBuilder._spriteCoordinates", new Vector2[10] }
        };

        /// <summary>The names of the art the scene references (type.field, or type.field + index in an array), where
        /// the game's code or tests go by the name; other art gets its field's name.</summary>
        private static readonly Dictionary<string, string> ArtNames = new Dictionary<string, string>
        {
            { "StaticImages._levelBadgesIconsSprite0", "level-badge-bronze-Circle-large@2x" },
            { "StaticImages._defaultVanityFrameSprite", "vanity-frame-default-xlarge@2x" }
        };

        public static int Main(string[] args)
        {
            string data = null;
            string test = null;
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 < args.Length && args[i] == "--data")
                {
                    data = args[i + 1];
                }
                else if (i + 1 < args.Length && args[i] == "--test")
                {
                    test = args[i + 1];
                }
                else
                {
                    Console.Error.WriteLine("usage: Boot [--data DIR] [--test NAME]");
                    return 2;
                }
            }

            Assembly game = typeof(Dice.Client.Bootstrap).Assembly;
            bool testing = test != null;
            bool tempData = testing && data == null;
            if (tempData)
            {
                data = Path.Combine(Path.GetTempPath(), "dice-" + test + "-" + Guid.NewGuid().ToString("N"));
            }
            if (data != null)
            {
                EngineLoop.SetPersistentDataPath(data);
            }

            int exitCode;
            if (testing)
            {
                // The tests read Application.dataPath + "/../../TestData/": the folder TestData beside this program.
                string assets = Path.Combine(AppContext.BaseDirectory, "Project", "Assets");
                Directory.CreateDirectory(assets);
                EngineLoop.SetDataPath(assets);
                exitCode = RunTest(game, test);
                if (tempData)
                {
                    try { Directory.Delete(data, true); } catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { }
                }
            }
            else
            {
                LoadBootScene(false);
                exitCode = RunConsole();
            }
            Console.Out.Flush();
            // Background work of the game (requests, timers) must not keep the process alive.
            Environment.Exit(exitCode);
            return exitCode;
        }

        private static void LoadBootScene(bool unitTests)
        {
            // The UI root, and the container the toasts are shown in (ToasterManager finds it by its tag).
            _canvas = new GameObject("Canvas");
            _canvas.AddComponent<RectTransform>();
            _canvas.AddComponent<Canvas>();
            var toasts = new GameObject("Toasts");
            AddUiTransform(toasts, typeof(RectTransform));
            toasts.tag = "Toasts";

            // The prefabs of the game's Resources folder are not written either: the toast ToasterManager shows,
            // and the normalized curves the UI animations read (here all ease in and out from 0 to 1).
            AddPrefab("CustomToast", typeof(AchievementToastViewModel));
            foreach (string curve in new[] { "ArriveCurveNormalized", "BounceCurveNormalized", "PulseCurveNormalized",
                "ScreechCurveNormalized", "ShakeCurveNormalized", "SlideCurveNormalized", "SpringCurveNormalized" })
            {
                ((CurveHost)AddPrefab(curve, typeof(CurveHost))).curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            }

            var objects = new List<GameObject>();
            foreach (Type[] types in BootObjects)
            {
                // Inactive until every field is set: the engine deserializes a scene before anything wakes.
                var go = new GameObject(types[types.Length - 1].Name);
                go.SetActive(false);
                objects.Add(go);
                foreach (Type type in types)
                {
                    AddUiTransform(go, type);
                    SetSerializedFields(go.AddComponent(type), unitTests);
                }
            }
            foreach (GameObject go in objects)
            {
                go.SetActive(true);
            }
        }

        private static Component AddPrefab(string path, Type type)
        {
            // Built inactive: a prefab's behaviours don't wake; its copies are active.
            var prefab = new GameObject(path);
            prefab.SetActive(false);
            prefab.AddComponent<RectTransform>();
            Component component = prefab.AddComponent(type);
            EngineLoop.AddResource(path, prefab);
            prefab.SetActive(true);
            return component;
        }

        /// <summary>A view model is a UI object: in the scene it has a RectTransform under the canvas (segues move
        /// it, and tell its parent).</summary>
        private static void AddUiTransform(GameObject go, Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.FullName == "RentaFen.ViewModel" || t == typeof(RectTransform))
                {
                    go.AddComponent<RectTransform>();
                    go.transform.SetParent(_canvas.transform, false);
                    return;
                }
            }
        }

        /// <summary>As the engine's scene loading does: the scene's values, empty lists and arrays where the scene
        /// holds none, and a blank sprite where it names art (art is not here).</summary>
        private static void SetSerializedFields(Component component, bool unitTests)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = !field.IsInitOnly && (field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), true));
                    if (!serialized)
                    {
                        continue;
                    }
                    object value;
                    if (field.Name == "_unitTests")
                    {
                        field.SetValue(component, unitTests);
                    }
                    else if (SceneValues.TryGetValue(type.Name + "." + field.Name, out value) && field.FieldType != typeof(Sprite[]))
                    {
                        field.SetValue(component, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
                    }
                    else if (field.FieldType == typeof(Sprite) && field.GetValue(component) == null)
                    {
                        field.SetValue(component, BlankSprite(type.Name + "." + field.Name));
                    }
                    else if (field.FieldType == typeof(Sprite[]))
                    {
                        var sprites = value != null ? new Sprite[(int)value] : (Sprite[])field.GetValue(component) ?? new Sprite[0];
                        for (int i = 0; i < sprites.Length; i++)
                        {
                            sprites[i] = sprites[i] ?? BlankSprite(type.Name + "." + field.Name + i);
                        }
                        field.SetValue(component, sprites);
                    }
                    else if ((field.FieldType.IsArray || typeof(IList).IsAssignableFrom(field.FieldType)) && field.GetValue(component) == null)
                    {
                        field.SetValue(component, field.FieldType.IsArray
                            ? Array.CreateInstance(field.FieldType.GetElementType(), 0)
                            : Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }

        private static Sprite BlankSprite(string field)
        {
            string name;
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = ArtNames.TryGetValue(field, out name) ? name : field.Substring(field.IndexOf('.') + 1);
            return sprite;
        }

        /// <summary>The test's scene: the boot objects, then, as the test runner activates it, the test's object.
        /// An exception logged while the test runs fails it, as under the engine's test runner.</summary>
        private static int RunTest(Assembly game, string name)
        {
            Type testType = game.GetType(name) ?? game.GetTypes().FirstOrDefault(t => t.Name == name);
            if (testType == null || !typeof(MonoBehaviour).IsAssignableFrom(testType))
            {
                Console.WriteLine("FAIL " + name + ": no such test MonoBehaviour in the game");
                return 1;
            }
            IntegrationTest.Reset();
            LoadBootScene(true);
            EngineLoop.RunFrame();
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (type == LogType.Exception)
                {
                    IntegrationTest.Fail(condition);
                }
            };
            var test = new GameObject(testType.Name);
            AddUiTransform(test, testType);
            test.AddComponent(testType);
            bool finished = EngineLoop.RunUntil(() => IntegrationTest.Result != IntegrationTest.TestResult.None || EngineLoop.QuitRequested, TestTimeout);
            if (IntegrationTest.Result == IntegrationTest.TestResult.Passed)
            {
                Console.WriteLine("PASS " + name);
                return 0;
            }
            Console.WriteLine("FAIL " + name + ": " + (finished
                ? IntegrationTest.Message ?? "failed without a message (or the game quit)"
                : "timed out after " + TestTimeout.TotalSeconds + " s"));
            return 1;
        }

        private static int RunConsole()
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "stdin" };
            reader.Start();

            DateTime waitUntil = DateTime.MinValue;
            while (!EngineLoop.QuitRequested)
            {
                EngineLoop.RunUntil(() => DateTime.UtcNow >= waitUntil && (lines.Count > 0 || lines.IsCompleted) || EngineLoop.QuitRequested, TimeSpan.FromDays(1));
                string line;
                if (!lines.TryTake(out line))
                {
                    break;
                }
                line = line.Trim();
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (line == "quit")
                {
                    break;
                }
                double seconds;
                if (words.Length == 2 && words[0] == "wait" && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    waitUntil = DateTime.UtcNow.AddSeconds(seconds);
                }
                else if (line.Length > 0)
                {
                    CommandHandlers.RunCommand(line);
                }
                EngineLoop.RunFrame();
            }
            Application.Quit();
            return EngineLoop.ExitCode;
        }
    }
}
