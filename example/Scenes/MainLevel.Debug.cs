// The main level's debug tools: the cheats (CheatManager, teleport points), the on-screen log, Multithread2 for the
// worker-thread jobs, occlusion culling (the trigger grid, world chunks and terrain slices, and the terrain probe that
// follows the camera) and the debug objects that the code switches off itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static partial class MainLevel
    {
        static partial void AddDebug(GameObject gameplay)
        {
            var debug = Root("Debug");
            Add<CheatManager>(debug);
            Add<Multithread2>(debug);
            // Sent while nothing listens (the level's start position at the front end, zones): no "No recipient" warnings.
            Set(Add<IgnoreMessageLog>(debug), "m_messages", new[] { Message.ID.ResetToStartPosition, Message.ID.EnterLocation });

            // Places for the Cheats > Teleport menu (each point's name is its menu title), inside the portals at x = +-300.
            Child(debug, "Reef", 0f, -10f, 60f).AddComponent<TeleportPoint>();
            Child(debug, "Wreck", -250f, -20f, 300f).AddComponent<TeleportPoint>();
            Child(debug, "Trench", 260f, -60f, -250f).AddComponent<TeleportPoint>().transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            // West of the flocks: the occlusion cells x 0..100 go, x -100..0 stay (the flocks' fish that reach there wait in limbo).
            Child(debug, "Reef Edge", -200f, -10f, 40f).AddComponent<TeleportPoint>();

            // The on-screen log: one entry per log line under Entries, each gone after 10 s.
            var log = Child(debug, "DebugLog");
            Add<Canvas>(log);
            Set(Add<DebugLog>(log), "m_logRoot", Child(log, "Entries"), "m_prefabs", New(typeof(DebugLog), "LogPrefabs",
                "m_message", LogEntry("Message"), "m_warning", LogEntry("Warning"), "m_error", LogEntry("Error"),
                "m_exception", LogEntry("Exception"), "m_assert", LogEntry("Assert")));

            // Switched off in the code itself: each removes itself on its first frame.
            Add<PerformanceLog>(Child(debug, "PerformanceLog"));
            Add<GameDebug>(Child(debug, "GameDebug"));
            Add<BSOD>(Child(debug, "BSOD"));
            Add<DemoKeys>(Child(debug, "DemoKeys"));
            Add<DebugManager>(Child(debug, "DebugManager"));

            AddOcclusion();
        }

        static GameObject LogEntry(string kind)
        {
            return Engine.Asset(() =>
            {
                var go = new GameObject("Log" + kind);
                Add<Text>(go);
                Set(Add<DebugMessage>(go), "m_lifetime", 10f);
                return go;
            });
        }

        /// <summary>The occlusion grid: 8 x 4 x 8 cells of 100 m around the origin.</summary>
        public const float OcclusionCell = 100f;

        /// <summary>Prints the open debug menu page in order, ">" at the highlighted item (script: `call Example.MainLevel.PrintMenu`).</summary>
        public static void PrintMenu()
        {
            var items = UnityEngine.Object.FindObjectOfType<DebugMenu>().transform.Find("Items").Cast<Transform>().Select(t => t.GetComponent<DebugMenuItem>());
            Console.WriteLine("debug menu: " + string.Join(" | ", items.Select(i => (i.GetComponentsInChildren<Image>().Any(g => g.name == "Highlight" && g.enabled) ? "> " : "") + i.Text)));
        }

        /// <summary>Prints where the terrain probe is and which occlusion roots and terrain slices show (script: `call Example.MainLevel.PrintOcclusion`).</summary>
        public static void PrintOcclusion()
        {
            var roots = SceneRoots[SceneName];
            Vector3 p = roots.First(r => r.name == "TerrainProbe").transform.position;
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "occlusion: probe at ({0:F0}, {1:F0}, {2:F0})", p.x, p.y, p.z));
            var shown = roots.SelectMany(r => r.GetComponentsInChildren<OcclusionRoot>(true)).GroupBy(r => r.gameObject.activeSelf);
            foreach (var group in shown.OrderBy(g => !g.Key))
            {
                Console.WriteLine("occlusion: {0} {1}", group.Key ? "on: " : "off:", string.Join(", ", group.Select(r => r.name)));
            }
            Console.WriteLine("terrain slices shown: " + string.Join(", ", roots.SelectMany(r => r.GetComponentsInChildren<TerrainSlice>(true))
                .Where(s => s.GetComponent<MeshRenderer>().enabled).Select(s => s.name)));
        }

        /// <summary>From now on prints, with the frame, every change of the flocks in occlusion limbo and every flock going on or off (script: `call Example.MainLevel.WatchLimbo`).</summary>
        public static void WatchLimbo()
        {
            new GameObject("LimboWatch").AddComponent<LimboWatch>();
        }

        class LimboWatch : MonoBehaviour
        {
            string m_limbo = "";
            Dictionary<FishFlock, bool> m_shown = new Dictionary<FishFlock, bool>();

            void LateUpdate()
            {
                var manager = GameSingleton<OcclusionManager>.Instance;
                var list = (List<FishFlock>)typeof(OcclusionManager).GetField("flocksInLimbo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
                string limbo = string.Join(", ", list.Select(f => f.occlusionRoot.name));
                if (limbo != m_limbo)
                {
                    Console.WriteLine("frame {0}: in limbo: {1}", Time.frameCount, limbo == "" ? "none" : limbo);
                    m_limbo = limbo;
                }
                foreach (FishFlock flock in SceneRoots[SceneName].SelectMany(r => r.GetComponentsInChildren<FishFlock>(true)).Where(f => f.occlusionRoot != null))
                {
                    bool shown = flock.occlusionRoot.gameObject.activeSelf, was;
                    if (m_shown.TryGetValue(flock, out was) && was != shown)
                    {
                        Console.WriteLine("frame {0}: {1} {2}", Time.frameCount, flock.occlusionRoot.name, shown ? "on" : "off");
                    }
                    m_shown[flock] = shown;
                }
            }
        }

        static void AddOcclusion()
        {
            // The layer matrix: the terrain probe and the occlusion cells only touch each other.
            int terrain = LayerMask.NameToLayer("TerrainCollider"), zone = LayerMask.NameToLayer("OcclusionZone");
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(terrain, layer, layer != zone);
                Physics.IgnoreLayerCollision(zone, layer, layer != terrain);
            }

            Set(Add<OcclusionManager>(Root("OcclusionManager")), "m_occlusionExtentX", 8, "m_occlusionExtentY", 4, "m_occlusionExtentZ", 8,
                "m_occlusionSize", Vector3.one * OcclusionCell);
            // No streamed scenes: the manager is switched on 5 frames after the level loads.
            Set(Add<GlobalSceneManager>(Root("GlobalSceneManager")), "LoadSceneData", new object[0]);

            // The terrain probe: a tall box that follows the camera over the ground; the cells it touches show.
            var probe = Root("TerrainProbe");
            probe.layer = terrain;
            Add<Rigidbody>(probe).isKinematic = true;
            var box = Add<BoxCollider>(probe);
            box.isTrigger = true;
            box.size = new Vector3(300f, 400f, 300f);
            Add<CameraTrackNoY>(probe);

            // World chunks (the flocks are roots too, MainLevel.Fish.cs) and the terrain slices.
            var world = Root("World");
            foreach (var chunk in new[] { ("Kelp Forest", new Vector3(20f, -30f, 60f)), ("Shipwreck", new Vector3(-250f, -40f, 300f)),
                ("Deep Trench", new Vector3(300f, -80f, -250f)) })
            {
                Add<OcclusionRoot>(Child(world, chunk.Item1, chunk.Item2.x, chunk.Item2.y, chunk.Item2.z));
            }
            foreach (var slice in new[] { ("Seabed Near", new Vector3(0f, -50f, 0f)), ("Seabed Far", new Vector3(-300f, -50f, 300f)) })
            {
                var go = Child(world, slice.Item1, slice.Item2.x, slice.Item2.y, slice.Item2.z);
                go.layer = zone;
                Add<MeshRenderer>(go);
                var collider = Add<BoxCollider>(go);
                collider.isTrigger = true;
                collider.size = new Vector3(200f, 20f, 200f);
                Add<TerrainSlice>(go);
            }
        }
    }
}
