// The main level's sharks: the player rig's parts, one prefab per selectable shark for SharkSpawner, the game modes,
// the "SharkLevels" table, the results points, and the world's bounds, portals and hazards (a toxic area, a mine).
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static partial class MainLevel
    {
        /// <summary>The selectable sharks: type, experience to unlock it, scale, speed, stomach and hunger per second.</summary>
        static readonly object[][] s_sharks =
        {
            new object[] { Shark.SharkType.Bullshark, 0, 1f, 10f, 100f, 1.25f },
            new object[] { Shark.SharkType.Hammerhead, 35, 1.3f, 11f, 150f, 1.5f },
            new object[] { Shark.SharkType.Mako, 100, 1.6f, 12f, 200f, 2f },
            new object[] { Shark.SharkType.Tiger, 200, 2f, 12f, 300f, 2.5f },
            new object[] { Shark.SharkType.GreatWhite, 400, 2.5f, 13f, 400f, 3f },
        };

        /// <summary>The health a harpoon takes.</summary>
        public const float HarpoonDamage = 15f;

        static readonly string[] s_states = { "Idle", "180", "RollLeft", "RollRight", "RollBack", "BoostCharge", "ExitBoost", "Bite", "TakeDamage", "Death" };

        static partial void AddSharks(GameObject gameplay)
        {
            var play = gameplay.GetComponent<Gameplay>();
            var rig = Get<CameraFollow>(play, "m_camController").gameObject;
            AddRig(rig);
            // The project runs the death animation before MainGame, so the EndGame it asks for each frame of its end
            // state is never applied after the results have begun.
            Engine.SetExecutionOrder(typeof(SharkDeathAnimation), -100);

            // SharkSpawner: its own transform is where level-ups spawn the next shark (ahead of the rig's start).
            var spawner = gameplay.GetComponent<SharkSpawner>();
            var prefabs = new object[s_sharks.Length];
            var levels = new object[s_sharks.Length];
            for (int i = 0; i < s_sharks.Length; i++)
            {
                object[] s = s_sharks[i];
                prefabs[i] = New(typeof(SharkSpawner), "SharkPrefab", "m_type", s[0], "m_prefab", SharkPrefab((Shark.SharkType)s[0], (float)s[2], (float)s[3], (float)s[4], (float)s[5]));
                levels[i] = Set(new SharkLevels.SharkLevel(), "m_type", s[0], "m_experience", s[1], "m_demo", i < 2);
            }
            Set(spawner, "m_sharks", prefabs, "m_spawnDelay", 0.5f);

            // Resources/SharkLevels: the experience that unlocks each shark (RuleExperienceLevelUp).
            Engine.RegisterResource("SharkLevels", Engine.Asset(() => Set(Add<SharkLevels>(new GameObject("SharkLevels")), "m_sharks", levels).gameObject));

            AddWorld(gameplay);
            var reset = Get<Transform[]>(play, "m_outOfBoundsResets")[0];
            Set(Add<CameraResetPosition>(reset.gameObject), "m_upperReset", new Vector3(0f, 20f, 0f), "m_lowerReset", new Vector3(0f, -20f, 0f));
            Set(play, "m_gameModes", GameModes.Build(), "m_resultsPoints", new[] { Child(gameplay, "ResultsPointA", 0f, 0f, -20f).transform, Child(gameplay, "ResultsPointB", 0f, 0f, 200f).transform });
        }

        static readonly DataRef<Shark> s_shark = new DataRef<Shark>();
        static readonly DataRef<Score> s_score = new DataRef<Score>();
        static readonly DataRef<Experience> s_experience = new DataRef<Experience>();

        /// <summary>The script command "shark": the published shark and the rig, health, boost, score and experience.</summary>
        public static void PrintShark()
        {
            var follow = Object.FindObjectOfType<CameraFollow>();
            string rig = follow != null ? Format("rig {0} yaw {1:F0}", follow.transform.position, follow.transform.eulerAngles.y) : "no rig";
            if (!s_shark.IsValid)
            {
                System.Console.WriteLine("shark: none; " + rig);
                return;
            }
            Shark shark = s_shark.Data;
            if (!shark.gameObject.activeInHierarchy)
            {
                System.Console.WriteLine(Format("shark: {0} switched off at {1}; {2}", shark.Type, shark.transform.position, rig));
                return;
            }
            var health = shark.GetComponent<PlayerHealth>();
            var state = shark.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
            string anim = System.Array.Find(s_states, n => state.IsName(n));
            System.Console.WriteLine(Format("shark: {0} at {1} yaw {2:F0} {3} anim {11}; {4}; health {5}; boost {6:F2}/{7:F0}{8}; score {9}; xp {10}",
                shark.Type, shark.transform.position, shark.transform.eulerAngles.y, shark.IsAlive ? "alive" : "dead", rig,
                health != null && health.Data != null ? Format("{0:F1}/{1:F0}", health.Data.Value, health.Data.Max) : "-",
                shark.BoostPublic.CurrentBoost, shark.BoostPublic.MaxBoost, shark.Boosting ? " boosting" : "",
                s_score.IsValid ? s_score.Data.Value.ToString() : "-", s_experience.IsValid ? s_experience.Data.Value.ToString() : "-", anim));
        }

        static string Format(string format, params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is Vector3 v)
                {
                    args[i] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", v.x, v.y, v.z);
                }
            }
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        static T Get<T>(object target, string field)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return (T)f.GetValue(target);
                }
            }
            return default(T);
        }

        // Adds the items to a serialised list field (of a private element type).
        static void AddTo(object target, string field, object[] items)
        {
            var list = Get<System.Collections.IList>(target, field);
            foreach (object item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>A straight 0..1 curve scaled to the value v (flat when v is the same at both ends).</summary>
        static AnimationCurve Curve(float from, float to, float length = 1f)
        {
            return new AnimationCurve(new Keyframe(0f, from), new Keyframe(length, to));
        }

        // CameraFollow's tuning and the rig's colliders.
        static void AddRig(GameObject rig)
        {
            Set(rig.GetComponent<CameraFollow>(), "m_lookSpeedFactor", 15f, "m_maxTurnSpeed", 45f,
                "m_turnSpeedModifier", Curve(1f, 0.5f, Mathf.PI), "m_lookDeadzone", Curve(0f, 1f, 0.5f),
                "m_snapDegrees", 180f, "m_snapDuration", 0.3f, "m_snapDelay", 0.4f, "m_snapCooldown", 1f);
            // A forced 180 moves the rig 100 m back toward the middle of the world.
            Set(Add<OutOfBoundsTeleporter>(rig), "m_distanceFromCollision", 100f);
            // The camera's collider: it follows the camera and moves the rig out of scenery, back from the bounds and
            // through the portals.
            var head = Child(rig, "CameraCollider");
            var capsule = Add<CapsuleCollider>(head);
            capsule.isTrigger = true;
            capsule.radius = 0.5f;
            capsule.height = 1.5f;
            Set(Add<CameraColliderController>(head), "m_fadeDuration", 0.15f, "m_samplePointStep", 1f);
        }

        // The edges of the world and its hazards. North (+z): a warning wall, then a forced-180 wall. Below (y -150): the sea floor,
        // the hard bound (tag OutOfBounds) that resets the camera. South (-z): an inner/outer warning pair. East and west:
        // toroidal portals that wrap round to each other. A toxic area, a mine and a harpoon gun near the start.
        static void AddWorld(GameObject gameplay)
        {
            var world = Child(gameplay, "World");
            Quaternion facingSouth = Quaternion.Euler(0f, 90f, 0f);
            Bound<OutOfBoundsCollider>(world, "BoundsWarningNorth", new Vector3(0f, 0f, 250f), facingSouth, "m_type", "Warning");
            Bound<OutOfBoundsCollider>(world, "BoundsForce180North", new Vector3(0f, 0f, 280f), facingSouth, "m_type", "Force180");
            var floor = Child(world, "SeaFloor", 0f, -150f, 0f);
            floor.tag = "OutOfBounds";
            floor.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            Slab(floor, true).size = new Vector3(4f, 600f, 600f);
            var inner = Bound<OutOfBoundsInnerCollider>(world, "BoundsInnerSouth", new Vector3(0f, 0f, -200f), facingSouth);
            Bound<OutOfBoundsOuterCollider>(world, "BoundsOuterSouth", new Vector3(0f, 0f, -230f), facingSouth, "m_type", "Warning", "m_innerPaired", inner);

            var east = Portal(world, "PortalEast", 300f);
            var west = Portal(world, "PortalWest", -300f);
            // Each lands the player 1 m inside the other's wall, on the world's side: the camera collider ignores portals until
            // it has left the exit's trigger.
            Set(east, "m_exit", west, "m_exitPosOffset", new Vector3(-1f, 0f, 0f));
            Set(west, "m_exit", east, "m_exitPosOffset", new Vector3(1f, 0f, 0f));

            var toxic = Child(world, "ToxicArea", 60f, 0f, 30f);
            var cloud = Add<SphereCollider>(toxic);
            cloud.isTrigger = true;
            cloud.radius = 8f;
            Set(Add<ToxicArea>(toxic), "m_totalDamage", 30f, "m_damageDuration", 3f);

            var blast = Engine.Asset(() =>
            {
                var go = new GameObject("MineExplosion");
                Add<ParticleSystem>(go);
                Set(Add<Lifetime>(go), "m_lifetime", 2f);
                return go;
            });
            var data = Asset<EntityData>("m_mines", new MineData { explosionPrefab = blast, damageRadius = 6f, damageToApply = 40f });
            // A harpoon gun by the start (the spawner a shooting fish fires); its harpoon hurts the shark it reaches.
            var harpoon = Engine.Asset(() => Set(Add<Projectile>(new GameObject("Harpoon")), "m_velocity", new Vector3(0f, 0f, 30f), "m_distance", 2f,
                "m_timeToLive", 3f, "m_damage", HarpoonDamage).gameObject);
            Set(Add<ProjectileSpawner>(Child(world, "HarpoonGun", 10f, 0f, 40f)), "m_projectilePrefab", harpoon);
            var mine = Child(world, "Mine", -20f, 0f, 20f);
            Add<SphereCollider>(mine).radius = 1.5f;
            Set(Add<Mine>(mine), "m_data", data);
        }

        // A thin wall across the world (local x is its thickness); a trigger unless solid.
        static BoxCollider Slab(GameObject go, bool trigger)
        {
            var box = Add<BoxCollider>(go);
            box.size = new Vector3(4f, 200f, 600f);
            box.isTrigger = trigger;
            return box;
        }

        // A bounds wall whose right (local x) faces into the world, with the hidden renderer the game switches off.
        static T Bound<T>(GameObject world, string name, Vector3 position, Quaternion rotation, params object[] fields) where T : Collidable
        {
            var go = Child(world, name, position.x, position.y, position.z);
            go.transform.rotation = rotation;
            Slab(go, true);
            Add<MeshFilter>(go);
            return Set(Set(Add<T>(go), "m_render", Add<MeshRenderer>(go)), fields);
        }

        // A portal wall across x: crossing it moves the player to the other one, keeping y and z.
        static ToroidalPortal Portal(GameObject world, string name, float x)
        {
            var go = Child(world, name, x, 0f, 0f);
            go.tag = "ToroidalPortal";
            Slab(go, true);
            return Set(Add<ToroidalPortal>(go), "x", true);
        }

        // One shark: root (tag Shark) with Shark, Rigidbody, body collider, collision detector, death animation and tail
        // animation; under it the model with the Animator, the spine and fin bones, the nose and the mouth.
        static Shark SharkPrefab(Shark.SharkType type, float scale, float speed, float stomach, float hunger)
        {
            return Engine.Asset(() =>
            {
                var root = new GameObject(type.ToString());
                root.tag = "Shark";
                root.transform.localScale = Vector3.one * scale;
                var body = Add<Rigidbody>(root);
                body.useGravity = false;
                var hull = Add<CapsuleCollider>(root);
                hull.radius = 0.4f;
                hull.height = 2.5f;
                hull.direction = 2;
                Add<BoxCollider>(root).size = new Vector3(0.8f, 0.8f, 2.5f);
                var detector = Set(Add<SharkCollisionDetector>(root), "m_shark", type);
                Set(Add<SharkDeathAnimation>(root), "m_floatUpSpeed", 1f, "m_rotationUpperLimit", new Vector3(0f, 20f, 90f), "m_rotationLowerLimit", new Vector3(0f, -20f, 60f));

                var model = Child(root, "Model");
                var animator = Add<Animator>(model);
                // Each state returns to Idle; the 180 clip's event starts the camera's fade and snap; Death stays.
                float[] lengths = { 1f, 1.2f, 0.8f, 0.8f, 0.8f, 0.4f, 0.5f, 0.3f, 0.4f, 2f };
                for (int i = 0; i < s_states.Length; i++)
                {
                    animator.AddState(s_states[i], lengths[i], s_states[i] == "Death" ? null : "Idle");
                }
                animator.AddState("180", 1.2f, "Idle").AddEvent(0.6f, "Turn180FadeStart");
                Set(Add<SharkMechanimController>(model), "m_animator", animator);
                Add<SharkAnimationEvents>(model);
                var skin = Add<SkinnedMeshRenderer>(model);
                skin.material = new Material(Shader.Find("Standard"));

                // Spine bones from head to tail; the first one carries the oversteer pivot.
                var bones = new object[4];
                GameObject parent = model;
                for (int i = 0; i < bones.Length; i++)
                {
                    parent = Child(parent, "Spine" + i, 0f, 0f, i == 0 ? 0f : -0.5f);
                    bones[i] = New(typeof(SharkAnimationController), "Bone", "m_transform", parent.transform, "m_horizontalRigidity", 4 - i, "m_verticalRigidity", 5 - i);
                }
                var fins = new object[]
                {
                    New(typeof(SharkAnimationController), "Bone", "m_transform", Child(model, "FinLeft", -0.4f, -0.1f, 0.3f).transform, "m_horizontalRigidity", 4),
                    New(typeof(SharkAnimationController), "Bone", "m_transform", Child(model, "FinRight", 0.4f, -0.1f, 0.3f).transform, "m_horizontalRigidity", 4, "m_inverseRotation", true),
                };
                var anim = Set(Add<SharkAnimationController>(root), "m_animatorGO", model, "m_180AnimDistance", 50f,
                    "m_selectedSharkBubbleSystem", Add<ParticleSystem>(Child(root, "SelectedBubbles")));
                AddTo(anim, "m_movementBones", bones);
                AddTo(anim, "m_pectoralBones", fins);
                // The procedural tail swing, fin tilt and head glance (AnimationLayer, MainLevel.Fish.cs).
                AddSharkAnimation(model.transform.Find("Spine0").gameObject, parent);

                var nose = Child(model, "Nose", 0f, 0f, 1.3f);
                var mouth = Child(model, "Mouth", 0f, -0.1f, 1.1f);
                var mouthTrigger = Add<SphereCollider>(mouth);
                mouthTrigger.isTrigger = true;
                mouthTrigger.radius = 0.5f;
                var shark = Add<Shark>(root);
                Set(Add<SharkMouth>(mouth), "m_parentShark", shark);

                var gibs = new GameObject("SharkGibs");
                Add<ParticleSystem>(gibs);
                Set(shark, "m_boost", Set(new Shark.Boost(), "m_forwardMomentum", 15f, "m_chargeTime", 0.425f, "m_lungeSpeed", 1f, "m_maxBoost", 3f, "m_regenTime", 0.5f),
                    "m_oversteerPivot", New(typeof(Shark), "OversteerPivot", "m_pivot", model.transform, "m_factor", Curve(0.5f, 0.5f)),
                    "m_speed", speed, "m_slowSpeed", speed / 2f, "m_lookSpeed", 0.05f, "m_halfHeight", 0.4f * scale,
                    "m_mouthTransform", mouth.transform, "m_stomachSize", stomach, "m_hungerRate", hunger, "m_eatRadius", 3f * scale, "m_eatAngle", 60f,
                    "m_noseBone", nose, "m_sharkAnimController", anim, "m_gibParticleGO", gibs, "m_renderer", skin, "m_collisionDetector", detector);
                return shark;
            });
        }
    }
}
