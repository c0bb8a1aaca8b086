// The main level's fish: FishManager, the flocks (each under an OcclusionRoot, with its skinned mesh, outline and fish
// children), the fish logic prefabs (Fish with its behaviour lists per state and its value carriers), a flock on a loop
// path, the plankton zone, the pools and the flock outline/marker manager. StaticInitialiser (boot scene) registers the
// behaviour factories that the behaviour names below are created by.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static partial class MainLevel
    {
        static partial void AddFish(GameObject gameplay)
        {
            Add<FishManager>(Root("FishManager"));
            Add<ActionManager>(Root("ActionManager"));

            // Pooled things: gibs of an eaten fish, the shooter's projectile, plankton, the flock marker.
            GameObject gibs = Engine.Asset(() =>
            {
                var go = new GameObject("FishGibs");
                Add<ParticleSystem>(go);
                Set(Add<Lifetime>(go), "m_lifetime", 1f);
                return go;
            });
            GameObject projectile = Engine.Asset(() =>
                Set(Add<Projectile>(new GameObject("Spine")), "m_velocity", new Vector3(0f, 0f, 20f), "m_distance", 2f, "m_damage", 5f).gameObject);
            GameObject plankton = Engine.Asset(() =>
            {
                var go = new GameObject("PlanktonBit");
                Add<MeshFilter>(go);
                Add<MeshRenderer>(go);
                return go;
            });
            GameObject marker = Engine.Asset(() =>
            {
                var go = new GameObject("FlockInfo");
                Set(Add<FlockInfoDisplay>(go), "m_tierIcon", Add<Image>(Child(go, "TierIcon")), "m_billboard", Add<CameraFacingBillboard>(go));
                return go;
            });
            var pools = Root("Pools");
            Set(Add<PreallocObjectPool>(pools), "m_poolObjects", new object[]
            {
                New(typeof(PreallocObjectPool), "PoolObject", "m_prefab", gibs, "m_size", 8, "m_lockSize", false, "m_reuseLive", false),
                New(typeof(PreallocObjectPool), "PoolObject", "m_prefab", projectile, "m_size", 4, "m_lockSize", true, "m_reuseLive", true),
            });

            // The outline and "size needed" marker of the closest flock in view.
            var icons = Enumerable.Range(3, 5).Select(level => new Sprite { name = "SizeIcon" + level }).ToArray();
            Set(Add<FlockInfoManager>(Root("FlockInfoManager")), "m_prefab", marker, "m_sizeIcons", icons, "m_checkDistance", 120f,
                "m_outlineFarCheck", 120f, "m_fovOffset", 0.5f, "m_outlineFOV", 0.7f, "m_framesToSkip", 5, "m_outlineActiveTime", 0f,
                "m_outlineEdibleColour", Color.green, "m_outlineInedibleColour", Color.red);

            // Plankton spawned around the player while a game runs.
            GameObject player = SceneRoots[SceneName].First(r => r.name == "Player");
            Set(Add<PlanktonZone>(Child(player.transform.Find("Rig").gameObject, "PlanktonZone", 0f, 0f, 10f)), "m_size", 30f,
                "m_planktonPrefab", plankton, "m_planktonCount", 20, "m_numFramesPerSpawn", 15);

            // Turning and escaping, shared by the fish that flee. MoveAwayFromPlayer picks a whole speed in [min, max) from a
            // random seeded by the clock: the one choice, 4, makes runs repeat.
            object[] flee = { FishDoes("FaceAway", "m_turnSpeed", 4, "m_spreadAmount", 5), FishDoes("MoveAwayFromPlayer", "m_speedMin", 4, "m_speedMax", 5, "m_turnSpeed", 4), FishDoes("Cooldown", "m_timeout", 3) };
            object[] none = { };
            // The sardines and mahi-mahi that cross the shark's course swim straight off: MoveAwayFromPlayer seeds its own random from the clock.
            object[] fleeStraight = { flee[0], FishDoes("MoveForwards", "m_speed", 5), flee[2] };

            var flocks = Root("Flocks");
            GameObject sardine = FishPrefab("Sardine", Fish.Type.Small, Edible.EdibleTypes.Sardine, 3, 0, 10, 5, 10, 5, gibs,
                new[] { FishDoes("RandomIdle", "m_turnSpeed", 2, "m_changeDirectionMinTime", 1, "m_changeDirectionMaxTime", 3, "m_maxDirectionChange", 90),
                    FishDoes("MoveForwards", "m_speed", 2), FishDoes("Flee", "m_distance", 8) }, fleeStraight, none);
            FlockAt(flocks, "SardineFlock", new Vector3(0f, 0f, 25f), sardine, 6, 10f, "m_respawnTime", 5f);

            // Crabs sit on the shark's start line and do not flee: the first fish a new game eats. They come back 5 s after the last is eaten.
            GameObject crab = FishPrefab("Crab", Fish.Type.Hard, Edible.EdibleTypes.Crab, 3, 0, 25, 10, 20, 5, gibs,
                new[] { FishDoes("Float", "m_speed", 2, "m_scale", 0.2f) }, none, none);
            FlockAt(flocks, "CrabFlock", new Vector3(0f, 0f, 30f), crab, 3, 2f, "m_respawnTime", 5f);

            GameObject tuna = FishPrefab("Tuna", Fish.Type.Medium, Edible.EdibleTypes.Tuna, 4, 0, 20, 10, 15, 5, gibs,
                new[] { FishDoes("ShoalDirection", "m_turnSpeed", 1.5f, "m_maxDirectionChange", 60), FishDoes("MoveForwards", "m_speed", 3), FishDoes("Flee", "m_distance", 10) }, flee, none);
            FlockAt(flocks, "TunaShoal", new Vector3(-40f, 0f, 45f), tuna, 5, 15f);

            // A flock carried round a closed path; its fish aim ahead along it.
            GameObject mahi = FishPrefab("MahiMahi", Fish.Type.Medium, Edible.EdibleTypes.MahiMahi, 3, 0, 15, 8, 10, 5, gibs,
                new[] { FishDoes("PathFollow", "m_turnSpeed", 2, "m_lookahead", 1), FishDoes("MoveForwards", "m_speed", 5), FishDoes("Flee", "m_distance", 8) }, fleeStraight, none);
            var path = FlockAt(flocks, "MahiMahiPath", new Vector3(40f, 0f, 40f), mahi, 4, 12f);
            Add<LoopPath>(path.gameObject).m_points = new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 40f), new Vector3(-40f, 0f, 40f), new Vector3(-40f, 0f, 0f) };
            Set(Add<MovePath>(path.gameObject), "m_speed", 0.1f);

            GameObject turtle = FishPrefab("SeaTurtle", Fish.Type.Large, Edible.EdibleTypes.SeaTurtle, 5, 0, 40, 20, 30, 10, gibs,
                new[] { FishDoes("RandomDirectionOnLevel", "m_turnSpeed", 1, "m_changeDirectionMinTime", 2, "m_changeDirectionMaxTime", 4), FishDoes("MoveForwards", "m_speed", 1.5f), FishDoes("Flee", "m_distance", 8) },
                new[] { FishDoes("StraightUp", "m_turnSpeed", 2), FishDoes("MoveRandomDirection", "m_turnSpeed", 3, "m_speed", 3), FishDoes("Cooldown", "m_timeout", 2) }, none);
            // Turtles only show for a hammerhead or bigger; puffers spawn one time in two.
            FlockAt(flocks, "TurtleFlock", new Vector3(-25f, -5f, 80f), turtle, 2, 10f, "m_spawnCriteria", "this_shark_and_above", "m_sharkSpecificSpawn", "Hammerhead");

            GameObject puffer = FishPrefab("PufferFish", Fish.Type.Soft, Edible.EdibleTypes.PufferFish, 3, 0, 10, 5, 5, 5, gibs,
                new[] { FishDoes("PulseRandomDirection", "m_turnSpeed", 2, "m_speed", 1), FishDoes("Flee", "m_distance", 6) },
                new[] { FishDoes("UpFaceAway", "m_turnSpeed", 3), FishDoes("PulseUp", "m_speed", 3), FishDoes("Cooldown", "m_timeout", 2) }, none);
            FlockAt(flocks, "PufferFlock", new Vector3(25f, 5f, 90f), puffer, 3, 8f, "m_percentageChanceOfSpawn", 50);

            // Jellyfish sting while the aggression rule is on (the Attacking list), else they drift up and away.
            GameObject jelly = FishPrefab("Jellyfish", Fish.Type.Soft, Edible.EdibleTypes.JellyFishPink, 3, 8, 5, 5, 5, 0, gibs,
                new[] { FishDoes("Float", "m_speed", 1, "m_scale", 0.5f), FishDoes("Flee", "m_distance", 6) },
                new[] { FishDoes("UpFaceAway", "m_turnSpeed", 2), FishDoes("PulseUp", "m_speed", 2), FishDoes("Cooldown", "m_timeout", 3) },
                new[] { FishDoes("Float", "m_speed", 3, "m_scale", 0.5f), FishDoes("Sting", "m_distance", 4, "m_damage", 5, "m_timeout", 1), FishDoes("Cooldown", "m_timeout", 2) });
            FlockAt(flocks, "JellyFlock", new Vector3(0f, 2f, 50f), jelly, 3, 6f, "m_respawnTime", 10f);

            // Barracudas are too big to eat below a tiger shark: they hover on the shark's course (a 6 m/s charge at a 10 m/s shark
            // only reaches bite range from a few metres off its line), turn on the shark and bite, then flee.
            GameObject barracuda = FishPrefab("Barracuda", Fish.Type.Large, Edible.EdibleTypes.Barracuda, 6, 8, 50, 25, 30, 10, gibs,
                new[] { FishDoes("RandomIdle", "m_turnSpeed", 2, "m_maxDirectionChange", 90), FishDoes("Flee", "m_distance", 15) }, flee,
                new[] { FishDoes("FaceTowards", "m_turnSpeed", 6), FishDoes("MoveForwards", "m_speed", 6), FishDoes("Bite", "m_distance", 3, "m_damage", 10) });
            FlockAt(flocks, "BarracudaFlock", new Vector3(0f, 0f, 75f), barracuda, 2, 8f);

            // Anglers shoot a pooled spine from their ProjectileSpawner partway through the bite clip. The spine flies straight
            // at where the shark was and hits within 2 m of it, so the angler lurks (turns, never swims) on the shark's course.
            GameObject angler = FishPrefab("AnglerFish", Fish.Type.Hard, Edible.EdibleTypes.AnglerFish, 7, 8, 60, 30, 30, 10, gibs,
                new[] { FishDoes("RandomIdle", "m_turnSpeed", 1, "m_maxDirectionChange", 90), FishDoes("Flee", "m_distance", 25) },
                new[] { FishDoes("StraightUp", "m_turnSpeed", 2), FishDoes("MoveForwards", "m_speed", 4), FishDoes("Cooldown", "m_timeout", 2) },
                new[] { FishDoes("FaceTowards", "m_turnSpeed", 8), FishDoes("Shoot", "m_distance", 20, "m_damage", 5, "m_projectileTime", 0.5f) });
            var anglers = FlockAt(flocks, "AnglerFlock", new Vector3(0f, 0f, 130f), angler, 1, 6f);
            foreach (Transform fish in anglers.transform)
            {
                Set(Add<ProjectileSpawner>(Child(fish.gameObject, "Lure", 0f, 0f, 1f)), "m_projectilePrefab", projectile);
            }

            // A mine arms when the shark comes near and explodes after its fuse, whatever the aggression rule says.
            GameObject mine = FishPrefab("Mine", Fish.Type.Hard, Edible.EdibleTypes.Mine, 8, 8, 0, 0, 0, 0, null,
                new[] { FishDoes("Float", "m_speed", 1, "m_scale", 0.3f), FishDoes("Flee", "m_distance", 10) }, none,
                new[] { FishDoes("MineArm", "m_distance", 15), FishDoes("MineExplode", "m_fuseTime", 2, "m_distance", 12, "m_damage", 20) }, "m_attackAlways", true);
            FlockAt(flocks, "MineField", new Vector3(0f, 0f, 100f), mine, 1, 5f);
        }

        /// <summary>
        /// The shark's procedural animation, each AnimationLayer on bones of its own (the spine is SharkAnimationController's):
        /// two tail bones behind the last spine bone swing from side to side and pass the swing down the tail (SwimBehaviour,
        /// LookBendBehaviour), the tail fin tilts as the shark climbs or dives (VerticalSwimBehaviour) and the head glances at
        /// a fish ahead (EatAnimationBehaviour).
        /// </summary>
        public static void AddSharkAnimation(GameObject spineHead, GameObject spineTail)
        {
            var tail0 = Child(spineTail, "Tail0", 0f, 0f, -0.4f);
            var tail1 = Child(tail0, "Tail1", 0f, 0f, -0.4f);
            var fin = Child(tail1, "TailFin", 0f, 0f, -0.3f);
            var head = Child(spineHead, "Head", 0f, 0f, 0.6f);
            AnimationLayerOn(tail0, new[] { tail0.transform, tail1.transform }, Vector3.up, 15f, "SwimBehaviour", "LookBendBehaviour");
            AnimationLayerOn(fin, new[] { fin.transform }, Vector3.right, 0f, "VerticalSwimBehaviour");
            AnimationLayerOn(head, new[] { head.transform }, Vector3.up, 0f, "EatAnimationBehaviour");
        }

        static void AnimationLayerOn(GameObject go, Transform[] bones, Vector3 axis, float halfAmplitude, params string[] behaviours)
        {
            Set(Add<AnimationLayer>(go), "m_animationBoneTransforms", bones, "m_rotationAxis", axis, "m_halfAmplitude", halfAmplitude, "m_pendulumSpeed", 10f,
                "m_animationBehaviours", behaviours.Select(b => New(typeof(AnimationLayer), "AnimSpec", "m_type", b)).ToArray());
        }

        /// <summary>Script helper ("call Example.MainLevel.PrintSharkAnimation"): the tail swing, the fin tilt and the head's glance.</summary>
        public static void PrintSharkAnimation()
        {
            Shark shark = UnityEngine.Object.FindObjectOfType<Shark>();
            if (shark == null)
            {
                Console.WriteLine("shark animation: no shark");
                return;
            }
            Func<string, Transform> bone = n => shark.GetComponentsInChildren<Transform>().First(t => t.name == n);
            Func<float, float> signed = a => Mathf.DeltaAngle(0f, a);
            Console.WriteLine(FishFormat("shark animation at frame {0}: y {1:F2} pitch {2:F0}; tail yaw {3:F1} {4:F1}; fin tilt {5:F2}; head glance {6:F1}", Time.frameCount,
                shark.transform.position.y, signed(shark.transform.eulerAngles.x), signed(bone("Tail0").localEulerAngles.y), signed(bone("Tail1").localEulerAngles.y),
                signed(bone("TailFin").localEulerAngles.x), signed(bone("Head").localEulerAngles.y)));
        }

        /// <summary>A behaviour spec: its class name and float values by field name.</summary>
        public static object FishDoes(string type, params object[] nameValues)
        {
            var values = new List<object>();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                values.Add(New(typeof(Fish.FishSpec), "FloatValue", "m_name", nameValues[i], "m_value", System.Convert.ToSingle(nameValues[i + 1])));
            }
            return New(typeof(Fish), "FishSpec", "m_type", type, "m_values", values.ToArray());
        }

        /// <summary>A fish logic prefab: Fish with its levels and behaviour lists, and the values eating it gives.</summary>
        public static GameObject FishPrefab(string name, Fish.Type type, Edible.EdibleTypes edible, int eatLevel, int attackLevel,
            int score, int xp, int food, int boost, GameObject gibs, object[] idle, object[] fleeing, object[] attacking, params object[] more)
        {
            return Engine.Asset(() =>
            {
                var go = new GameObject(name);
                Set(Set(Add<Fish>(go), "m_displayName", name, "m_fishType", type, "m_edible", edible, "m_eatLevel", eatLevel,
                    "m_attackLevel", attackLevel, "m_gibs", gibs, "m_attackAudio", SFXSystem.AudioCue.EatSmall,
                    "m_behaviourIdle", idle, "m_behaviourFleeing", fleeing, "m_behaviourAttacking", attacking), more);
                var values = Child(go, "Values");
                Set(Add<ScoreCarrier>(values), "m_value", score);
                Set(Add<ExperienceCarrier>(values), "m_value", xp);
                Set(Add<FoodCarrier>(values), "m_value", food);
                Set(Add<BoostCarrier>(values), "m_value", boost);
                return go;
            });
        }

        /// <summary>
        /// A flock: OcclusionRoot, the flock's skinned mesh (fish are its bones), the outline, and the FishFlock whose
        /// children are the fish (with a swim/bite animation), spread over a circle of the given radius.
        /// </summary>
        public static FishFlock FlockAt(GameObject parent, string name, Vector3 position, GameObject logic, int count, float radius, params object[] more)
        {
            var root = Child(parent, name, position.x, position.y, position.z);
            Add<OcclusionRoot>(root);
            var mesh = Add<SkinnedMeshRenderer>(Child(root, "FlockMesh"));
            var outline = Child(root, "FlockOutline");
            var outlineMesh = Add<SkinnedMeshRenderer>(outline);
            var flock = Child(root, "Flock");
            var bones = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                float a = i * 2f * Mathf.PI / count;
                var fish = Child(flock, "Fish_" + i, Mathf.Sin(a) * radius * 0.5f, (i % 2) - 0.5f, Mathf.Cos(a) * radius * 0.5f);
                fish.transform.localRotation = Quaternion.Euler(0f, i * 360f / count + 90f, 0f);
                var anim = Add<Animation>(fish);
                foreach (string clip in new[] { "Swim", "Bite", "BiteEnd" })
                {
                    anim.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
                }
                bones[i] = fish.transform;
            }
            mesh.bones = bones;
            mesh.rootBone = flock.transform;
            outlineMesh.bones = bones;
            var flockValues = new object[] { "m_radius", radius, "m_logicPrefab", logic, "m_outlineMesh", outlineMesh,
                "m_outlineController", Add<FlockOutlineController>(outline) };
            return Set(Add<FishFlock>(flock), flockValues.Concat(more).ToArray());
        }

        /// <summary>Prints the flocks (count, centre) and their fish (state, position, heading); name: one flock only.</summary>
        public static void PrintFish(string name)
        {
            if (name == "messages")
            {
                // From now on, print the fish's attacks and what eating gives.
                foreach (Message.ID id in new[] { Message.ID.FishBite, Message.ID.ProjectileHit, Message.ID.Explosion, Message.ID.CollectScore, Message.ID.EdibleEaten })
                {
                    MessageSystem.Receive<Message.Action>(id, PrintMessage);
                }
                return;
            }
            if (name == "pools")
            {
                Console.WriteLine("camera at " + FishVec(Camera.main.transform.position));
                foreach (Transform pool in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name.StartsWith("ObjectPool(")))
                {
                    string item = pool.name.Substring(11, pool.name.Length - 12) + "(Clone)";
                    Console.WriteLine(FishFormat("pool {0}: {1} sleeping, {2} live", pool.name, pool.childCount,
                        UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == item)));
                }
                return;
            }
            var manager = GameSingleton<FishManager>.Instance;
            foreach (FishFlock flock in UnityEngine.Object.FindObjectsOfType<FishFlock>())
            {
                string flockName = flock.transform.parent.name;
                if (name != null && flockName != name)
                {
                    continue;
                }
                Vector3 centre = flock.flockAvgPos ?? flock.Position;
                Console.WriteLine(FishFormat("flock {0} at {1}: {2} fish of {3}, {4}, centre {5}, mesh {6}", flockName, FishVec(flock.transform.position),
                    flock.FishCounter, flock.Fish.Count, manager != null && manager.FishFlock.Contains(flock) ? "running" : "not running", FishVec(centre),
                    flock.GeometryMeshRenderer.enabled ? "on" : "off"));
                FlockOutlineController outline = flock.OutlineController;
                if (outline.gameObject.activeSelf)
                {
                    var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                    Console.WriteLine(FishFormat("  outline {0} width {1:F4} colour {2}", typeof(FlockOutlineController).GetField("m_state", flags).GetValue(outline),
                        typeof(FlockOutlineController).GetField("m_width", flags).GetValue(outline), outline.GetComponent<Renderer>().material.color));
                }
                foreach (FishLogic fish in flock.Fish)
                {
                    Transform t = fish.RootTransform;
                    Vector3 e = t.rotation.eulerAngles;
                    Console.WriteLine(FishFormat("  {0}: {1} at {2} heading {3:F0}/{4:F0} scale {5:F2}{6}", t.name, fish.CurrentState, FishVec(t.position),
                        e.y, Mathf.DeltaAngle(0f, -e.x), t.localScale.x, fish.Eaten ? " eaten" : ""));
                }
            }
        }

        static void PrintMessage(Message.ID id, Message.Payload payload)
        {
            var bite = payload as Message.Payload.FishBite;
            var hit = payload as Message.Payload.ProjectileHit;
            var score = payload as Message.Payload.CollectValue;
            var eaten = payload as Message.Payload.EdibleEaten;
            Console.WriteLine(FishFormat("[fish] {0}{1} at frame {2}", id, bite != null ? FishFormat(" by {0}, damage {1}", bite.Fish.DisplayName, bite.Damage)
                : hit != null ? FishFormat(", damage {0}", hit.Damage) : score != null ? " " + score.Value : eaten != null ? " " + eaten.edible : "", Time.frameCount));
        }

        static string FishVec(Vector3 v)
        {
            return FishFormat("({0:F1}, {1:F1}, {2:F1})", v.x, v.y, v.z);
        }

        static string FishFormat(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
