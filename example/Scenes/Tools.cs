// The "Tools" scene, played on its own (script command `scene Tools`) as a developer plays a test scene in the
// editor: the worker-thread test grid and job queue, the prototype VR controls (src/HSVR) with the tags they look
// for, and the objects the mesh and lighting tools work on.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class Tools
    {
        /// <summary>
        /// The name that Register passes to Scene together with BuildScene.
        /// </summary>
        public const string SceneName = "Tools";

        /// <summary>The mesh read from Resources/JsonMesh.json when the scene was built.</summary>
        public static JsonMeshHandler JsonMesh;

        public static void Register()
        {
            Scene(SceneName, BuildScene);
        }

        static void BuildScene()
        {
            // Worker-thread jobs: MT.JobManager (through Multithread2) builds and animates the test grid; the
            // job queue runs its own threads.
            var jobs = Root("Jobs");
            Add<Multithread2>(jobs);
            Add<OBTARIX.Multithread.Multithread>(Root("Multithread"));
            var grid = Root("Grid");
            Add<MeshFilter>(grid);
            Add<MeshRenderer>(grid);
            // The grid's manager is looked up on the Jobs object, so Multithread2 must be added
            // there before this line.
            Set(Add<MT_TEST_CreateGrid>(grid), "mtManager", jobs.GetComponent<Multithread2>());

            // The prototype controls: the rig flies along the camera's view, the shark follows its target.
            var player = Root("Player");
            player.tag = "Player";
            // Both keys have tangent 1, so the curve returns its input, e.g. 0.5 gives 0.5; the
            // flat curve has the value 1 at both keys, so it gives 1 between 0 and 1.
            var linear = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            var flat = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
            Set(Add<HSVR.CameraController>(player), "rollSpeedCurve", linear, "pitchUpAttenuationCurve", flat, "pitchDownAttenuationCurve", flat);
            Add<HSVR.SpeedController>(player);
            var camera = Child(player, "Main Camera");
            // Camera.main, used by Print, finds the camera through this tag.
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            // Print finds this child by its name under the main camera, so renaming it breaks
            // Print.
            Child(camera, "Shark Target Transform", 0f, -1f, 3f).tag = "SharkTargetTransform";
            Child(camera, "LookAt", 0f, -1f, 10f).tag = "LookAtTransform";
            var shark = Root("Shark");
            shark.tag = "Shark";
            shark.transform.position = new Vector3(0f, -1f, 2f);
            Add<HSVR.SharkController>(shark);
            // firstBone is set to this first bone before the loop adds the rest.
            var bone = Child(shark, "Tail", 0f, 0f, -0.5f);
            Set(Add<HSVR.SharkTail>(shark), "firstBone", bone.transform);
            for (int i = 1; i <= 3; i++)
            {
                // Reassigning bone nests each new bone under the one before: Tail1 under Tail,
                // Tail2 under Tail1, Tail3 under Tail2.
                bone = Child(bone, "Tail" + i, 0f, 0f, -0.5f);
            }
            Set(Add<HSVR.CausticManager>(Root("Caustics")), "CausticMap", new Texture2D(), "CausticMap2", new Texture2D(),
                "CausticTiling", new Vector2(4f, 4f), "CausticTiling2", new Vector2(2f, 2f), "CausticSpeed", new Vector4(0.1f, 0.05f, -0.05f, 0.1f));

            // Mesh tools: the JSON mesh (Newtonsoft.Json), a school whose skinned bounds follow its fish (bones),
            // a rock keeping its lightmap indices, two probe groups to merge.
            JsonMesh = ReadJsonMesh("JsonMesh");
            var flag = Root("Flag");
            // Print later reads the Flag's position to build the matrix for UpdateVertices.
            Add<MeshFilter>(flag).mesh.vertices = JsonMesh.Vertices;
            Add<MeshRenderer>(flag);

            var school = Root("School");
            var bones = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // The second argument is i * 2 - 2, which gives -2, 0 and 2 for i = 0, 1 and 2.
                var fish = Child(school, "Fish" + i, i * 2f - 2f, 0f, i);
                var bob = Add<Bob>(fish);
                // The fish get BobScale 1, 2 and 3 in turn.
                bob.BobScale = 1f + i;
                bones[i] = fish.transform;
            }
            Add<SkinnedMeshRenderer>(school).bones = bones;
            Add<MB2_UpdateSkinnedMeshBoundsFromBones>(school);

            var rock = Root("Rock");
            Add<MeshRenderer>(rock);
            // Print reports the rock's lightmapIndex and realtimeLightmapIndex, so its output can
            // be compared with 3 and 1.
            Set(Add<LightmapIndexSaver>(rock), "lightmapIndex", 3, "realtimeLightmapIndex", 1);

            var probesA = Root("Probes A");
            probesA.transform.position = new Vector3(5f, 0f, 0f);
            probesA.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            // Probe positions are in the group's local space. Rotating 90 degrees about y and
            // adding (5, 0, 0) puts them at (5, 0, -1) and (5, 1, 0) in the world.
            Add<LightProbeGroup>(probesA).probePositions = new[] { new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f) };
            var probesB = Root("Probes B");
            probesB.transform.position = new Vector3(0f, 0f, 10f);
            // With no rotation, the single probe sits at (0, 0, 11) in the world.
            Add<LightProbeGroup>(probesB).probePositions = new[] { new Vector3(0f, 0f, 1f) };
            Set(Add<LightProbeMerge>(Root("LightProbeMerge")), "NameOfNewGroup", "Merged Probes",
                "ProbeGroupsToMerge", new[] { probesA.GetComponent<LightProbeGroup>(), probesB.GetComponent<LightProbeGroup>() });
        }

        /// <summary>Reads a mesh exported as JSON: flat vertex/uv/normal arrays, then per-frame vertex arrays.</summary>
        public static JsonMeshHandler ReadJsonMesh(string resource)
        {
            // Resources.Load returns null for a missing resource, and reading .text then throws.
            JObject json = JObject.Parse(Resources.Load<TextAsset>(resource).text);
            // The arrays are flat, with three floats per vertex and normal and two per uv.
            float[] v = json["vertices"].ToObject<float[]>(), uv = json["uvs"].ToObject<float[]>(), n = json["normals"].ToObject<float[]>();
            var handler = new JsonMeshHandler();
            // Integer division drops a trailing partial vertex: 10 floats give 3 vertices. The uv
            // and normal arrays must be at least as long for that count, or indexing throws.
            for (int i = 0; i < v.Length / 3; i++)
            {
                // Vertex 2, for example, reads v[6], v[7] and v[8], uv[4] and uv[5], and n[6],
                // n[7] and n[8].
                handler.DigestVertexData(i, new Vector3(v[i * 3], v[i * 3 + 1], v[i * 3 + 2]), new Vector2(uv[i * 2], uv[i * 2 + 1]),
                    new Vector3(n[i * 3], n[i * 3 + 1], n[i * 3 + 2]));
            }
            int frame = 0;
            foreach (JToken data in json["frames"])
            {
                // The post-increment numbers the first frame 0.
                handler.DigestFrameVertices(data, frame++);
            }
            Debug.Log(string.Format("JsonMesh {0}: {1} vertices read, {2} unique, {3} frames", json["name"], v.Length / 3, handler.VertexCount, handler.FrameCount));
            return handler;
        }

        /// <summary>Prints what the tools did (script: `call Example.Tools.Print`).</summary>
        public static void Print()
        {
            // The invariant culture keeps '.' as the decimal sign in any locale, so (1.5, 0, -2)
            // prints as "(1.50, 0.00, -2.00)".
            Func<Vector3, string> f = p => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", p.x, p.y, p.z);
            Console.WriteLine("== tools at frame " + Time.frameCount);
            // GameObject.Find returns only active objects and gives null when none matches, so
            // Print needs the built scene with these objects active.
            Mesh grid = GameObject.Find("Grid").GetComponent<MeshFilter>().mesh;
            // Only the first three heights are printed, or fewer if the grid has fewer vertices.
            Console.WriteLine("grid: {0} vertices, heights {1}", grid.vertices.Length, string.Join(" ", grid.vertices.Take(3).Select(p => p.y.ToString("F2"))));
            Transform player = GameObject.Find("Player").transform, shark = GameObject.Find("Shark").transform;
            Transform camera = Camera.main.transform, target = camera.Find("Shark Target Transform");
            Console.WriteLine("player: at {0} speed {1:F1}, camera looks {2}", f(player.position), player.GetComponent<HSVR.CameraController>().NormalSpeed, f(camera.forward));
            Console.WriteLine("shark: at {0}, {1:F2} from its target, tail swing {2:F1} deg", f(shark.position),
                Vector3.Distance(shark.position, target.position), Quaternion.Angle(Quaternion.identity, shark.Find("Tail").localRotation));
            // The buffer is sized to the handler's VertexCount, not to the number of vertices that
            // were read.
            Vector3[] frame = new Vector3[JsonMesh.VertexCount];
            // The matrix has no rotation and unit scale, so it only translates by the Flag's
            // position.
            JsonMesh.UpdateVertices(ref frame, 0, 1, Matrix4x4.TRS(GameObject.Find("Flag").transform.position, Quaternion.identity, Vector3.one));
            Console.WriteLine("flag: {0} vertices, frame 1 {1}", frame.Length, string.Join(" ", frame.Select(f)));
            Bounds bounds = GameObject.Find("School").GetComponent<SkinnedMeshRenderer>().localBounds;
            Console.WriteLine("school: bounds centre {0} size {1}", f(bounds.center), f(bounds.size));
            Renderer rock = GameObject.Find("Rock").GetComponent<Renderer>();
            Console.WriteLine("rock: lightmap {0}, realtime lightmap {1}", rock.lightmapIndex, rock.realtimeLightmapIndex);
            // FindObjectsOfType returns groups only on active objects, in an order this code does
            // not set.
            foreach (LightProbeGroup group in UnityEngine.Object.FindObjectsOfType<LightProbeGroup>())
            {
                Console.WriteLine("probes: {0} {1}", group.name, string.Join(" ", group.probePositions.Select(f)));
            }
        }
    }
}
