// The host: registers the scenes built in Scenes/, boots the game at GameEntry and runs frames from an input script.
//
// Script (a file given as argument, else stdin), one command per line, '#' starts a comment:
//   frames N          run N frames (1/60 s each)
//   key K             press key K (a KeyCode name) for one frame: down, then up on the next
//   hold K / release K
//   click             the front-end select for one frame: PlayerInput's select key and mouse button 0
//   head YAW PITCH [ROLL]  turn (and tilt) the head (degrees)
//   look NAME         turn the head to face the named object
//   screen [all]      print the game state and the texts that show (all: also those at alpha 0)
//   pause / resume    send OnApplicationPause
//   features F...     the build's input features (Features.Feature names), e.g. MenuPointerHighlight MenuPointerClickSelect
//   point NAME        the Daydream controller (connected) points at the named object
//   gvr click|app     press the controller's click or app button for one frame
//   frametime S       the wall-clock length of a frame from now on (default 1/60 s)
//   sharks            print the sharks in the scene (tint), the selected shark, the game type and the game mode
//   fish [FLOCK]      print the flocks and their fish (state, position, heading)
//   shark             print the player's shark and rig (type, position, health, boost, score, experience)
//   missions          print the mission markers, the description panel, the mission HUD and the saved best times
//   besttimes SHARK EAT RACE COLLECT  put mission best times (seconds, 6000 = never played) in the save, as earlier play would
//   swipe DX DY       drag the mouse (button 0) by DX, DY pixels over three frames
//   button NAME on|off  hold or release a virtual button (Input.GetButton, e.g. Cancel)
//   scene NAME        start afresh with only the scene NAME, as the editor plays one open scene
//   send OBJECT METHOD [N]  SendMessage(METHOD[, N]) to the named object: only the editor-side entry points that no
//                     script calls (LightProbeMerge.MergeProbeGroups, Multithread.createFakeJobs)
//   call TYPE.METHOD  call a public static method of the game or the example (e.g. DebugManager.TakeScreenshot)
//   sleep MS          wait MS real milliseconds (for worker threads)
//   quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            Start();
            string line;
            while ((line = script.ReadLine()) != null)
            {
                Command(line);
            }
            // The script is over: the player quits as Unity's does, and the game's save thread writes what is left.
            Application.Quit();
        }

        /// <summary>Registers every scene file's builders and boots the game at the boot scene (or the scene named), as Unity starts.</summary>
        public static void Start(string scene = Boot.SceneName)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // The fish's shared random source is seeded from the clock; a fixed seed makes each run repeat.
            typeof(MT.Rand).GetField("s_rng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(1));
            // Each scene file has a static Register method.
            foreach (Type t in typeof(Program).Assembly.GetTypes())
            {
                MethodInfo register = t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (register != null)
                {
                    register.Invoke(null, null);
                }
            }

            Engine.Boot(scene);
        }

        /// <summary>Runs one line of an input script.</summary>
        public static void Command(string line)
        {
            int comment = line.IndexOf('#');
            string[] w = (comment >= 0 ? line.Substring(0, comment) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return;
            }
            switch (w[0])
            {
                case "frames":
                    Engine.Run(int.Parse(w[1]));
                    break;
                case "key":
                    Input.SetKey(Key(w[1]), true);
                    Engine.Step();
                    Input.SetKey(Key(w[1]), false);
                    break;
                case "hold":
                case "release":
                    Input.SetKey(Key(w[1]), w[0] == "hold");
                    break;
                case "click":
                    Input.SetKey(Boot.SelectKey, true);
                    Input.SetMouseButton(0, true);
                    Engine.Step();
                    Input.SetKey(Boot.SelectKey, false);
                    Input.SetMouseButton(0, false);
                    break;
                case "head":
                    Engine.HeadRotation = Quaternion.Euler(float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture),
                        w.Length > 3 ? float.Parse(w[3], System.Globalization.CultureInfo.InvariantCulture) : 0f);
                    break;
                case "look":
                    Look(string.Join(" ", w.Skip(1)));
                    break;
                case "screen":
                    Screen(w.Length > 1 && w[1] == "all");
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(w[0] == "pause");
                    break;
                case "features":
                    Boot.SetFeatures(w.Skip(1).Select(f => (Features.Feature)Enum.Parse(typeof(Features.Feature), f)).ToArray());
                    break;
                case "point":
                    Point(string.Join(" ", w.Skip(1)));
                    break;
                case "gvr":
                    Gvr(w[1], true);
                    Engine.Step();
                    Gvr(w[1], false);
                    break;
                case "sharks":
                    Frontend.PrintSharks();
                    break;
                case "frametime":
                    Engine.FrameTime = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "swipe":
                    Input.SetMousePosition(new Vector3(400f, 300f, 0f));
                    Input.SetMouseButton(0, true);
                    Engine.Step();
                    Input.SetMousePosition(new Vector3(400f + float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), 300f + float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), 0f));
                    Engine.Step();
                    Input.SetMouseButton(0, false);
                    Engine.Step();
                    break;
                case "button":
                    Input.SetButton(w[1], w[2] == "on");
                    break;
                case "shark":
                    MainLevel.PrintShark();
                    break;
                case "missions":
                    MainLevel.PrintMissions();
                    break;
                case "besttimes":
                    SaveData.Instance.SetBestTimes((Shark.SharkType)Enum.Parse(typeof(Shark.SharkType), w[1]), new MissionBestTimes(int.Parse(w[4]), int.Parse(w[2]), int.Parse(w[3])));
                    break;
                case "fish":
                    MainLevel.PrintFish(w.Length > 1 ? w[1] : null);
                    break;
                case "scene":
                    Engine.Reset();
                    Start(w[1]);
                    break;
                case "send":
                    GameObject target = GameObject.Find(w[1]);
                    if (target == null || !EditorEntryPoints.Any(e => e.Value == w[2] && target.GetComponent(e.Key) != null))
                    {
                        Console.WriteLine("[example] send: " + (target == null ? "no object " + w[1] : w[2] + " on " + w[1] + " is no editor-side entry point"));
                        break;
                    }
                    if (w.Length > 3) target.SendMessage(w[2], int.Parse(w[3]));
                    else target.SendMessage(w[2]);
                    break;
                case "call":
                    int dot = w[1].LastIndexOf('.');
                    Type type = typeof(Program).Assembly.GetType(w[1].Substring(0, dot)) ?? typeof(MainGame).Assembly.GetType(w[1].Substring(0, dot));
                    MethodInfo method = type.GetMethod(w[1].Substring(dot + 1), BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                    if (method == null) Console.WriteLine("[example] call: no public static " + w[1]);
                    else method.Invoke(null, null);
                    break;
                case "sleep":
                    System.Threading.Thread.Sleep(int.Parse(w[1]));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("[example] unknown command: " + line);
                    break;
            }
        }

        // The methods that only the editor calls (an inspector button, a test hook), by the component that holds them.
        static readonly Dictionary<Type, string> EditorEntryPoints = new Dictionary<Type, string>
        {
            { typeof(LightProbeMerge), "MergeProbeGroups" },
            { typeof(OBTARIX.Multithread.Multithread), "createFakeJobs" },
        };

        static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        // The head rotation (local to the camera's parent) that points the main camera at the object.
        static void Look(string name)
        {
            GameObject target = GameObject.Find(name);
            Camera camera = Camera.main;
            if (target == null || camera == null)
            {
                Console.WriteLine("[example] look: no " + (target == null ? "object " + name : "main camera"));
                return;
            }
            Transform head = camera.transform;
            Quaternion world = Quaternion.LookRotation(target.transform.position - head.position);
            Engine.HeadRotation = head.parent != null ? Quaternion.Inverse(head.parent.rotation) * world : world;
        }

        // The Daydream controller, connected, turned so that its pointer faces the named object.
        static void Point(string name)
        {
            GameObject target = GameObject.Find(name);
            DayDreamController controller = UnityEngine.Object.FindObjectOfType<DayDreamController>();
            if (target == null || controller == null)
            {
                Console.WriteLine("[example] point: no " + (target == null ? "object " + name : "controller shown"));
                return;
            }
            Transform t = controller.transform;
            Quaternion world = Quaternion.LookRotation(target.transform.position - t.position);
            GvrController.State = GvrConnectionState.Connected;
            GvrController.Orientation = t.parent != null ? Quaternion.Inverse(t.parent.rotation) * world : world;
        }

        static void Gvr(string button, bool down)
        {
            if (button == "app")
            {
                GvrController.SetAppButton(down);
            }
            else
            {
                GvrController.SetClickButton(down);
            }
        }

        static void Screen(bool all)
        {
            MainGame game = GameSingleton<MainGame>.Instance;
            Console.WriteLine(Format("== screen at frame {0}, {1:F2} s", Time.frameCount, Time.time));
            if (game != null)
            {
                Console.WriteLine("state: {0} (previous {1})", game.CurrentState, game.PreviousState);
            }
            Console.WriteLine("scenes: " + string.Join(", ", Build.SceneOrder.Where(s => Build.SceneRoots[s].Any(r => r != null))));
            Console.WriteLine("language: " + LocalisationSystem.CurrentLanguage);
            if (Time.timeScale == 0f || AudioListener.pause)
            {
                Console.WriteLine(Format("paused: time scale {0}, audio {1}", Time.timeScale, AudioListener.pause ? "paused" : "on"));
            }
            if (FadeManager.Instance != null)
            {
                Console.WriteLine(Format("fade: {0} alpha {1:F2}", FadeManager.Instance.GetFadeState(), FadeManager.Instance.GetFadeAlpha()));
            }
            foreach (AudioSource audio in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && (a.clip != null || a.oneShotClip != null)))
            {
                // The clip plays when its time has run (Stop sets it to 0); a one-shot (a sting) is named beside it.
                string clips = audio.clip != null && (audio.time > 0f || audio.oneShotClip == null) ? audio.clip.name : "";
                clips += audio.oneShotClip == null ? "" : (clips.Length > 0 ? " + " : "") + "one-shot " + audio.oneShotClip.name;
                Console.WriteLine(Format("audio: {0} volume {1:F2} ({2})", clips, audio.volume, Path(audio.transform)));
            }
            var lines = new List<string>();
            int hidden = 0;
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
            {
                if (!all && Alpha(text) <= 0f)
                {
                    hidden++;
                    continue;
                }
                lines.Add(Format("text: {0} \"{1}\" alpha {2:F2}", Path(text.transform), text.text, Alpha(text)));
            }
            foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)))
            {
                lines.Add(Format("text: {0} \"{1}\"", Path(text.transform), text.text));
            }
            lines.Sort(StringComparer.Ordinal);
            lines.ForEach(Console.WriteLine);
            if (hidden > 0)
            {
                Console.WriteLine("(" + hidden + " texts at alpha 0 not shown)");
            }
        }

        // What shows of a text: its alpha times the canvas groups' above it, 0 under a disabled canvas or beyond the camera's far plane.
        static float Alpha(Text text)
        {
            float alpha = text.enabled ? text.color.a : 0f;
            Camera camera = Camera.main;
            if (camera != null && Vector3.Distance(camera.transform.position, text.transform.position) > camera.farClipPlane)
            {
                return 0f;
            }
            for (Transform t = text.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                Canvas canvas = t.GetComponent<Canvas>();
                alpha *= (group != null ? group.alpha : 1f) * (canvas != null && !canvas.enabled ? 0f : 1f);
            }
            return Mathf.Max(alpha, 0f);
        }

        static string Format(string format, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}
