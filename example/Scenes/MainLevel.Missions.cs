// The main level's missions: MissionsManager with its data, each shark's start locations (three triggers
// with 2D markers), the eat, race and treasure-hunt prefabs, the description panel and the mission HUD.
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static partial class MainLevel
    {
        /// <summary>
        /// Where each mission's trigger stands (off the start's straight line) and where its mission starts from, facing
        /// the way it runs: the eat mission up the start line through the sardines and crabs, the race and the hunt away
        /// from their triggers.
        /// </summary>
        static readonly Vector3 EatTrigger = new Vector3(-20f, 0f, 0f), EatStart = new Vector3(0f, 0f, 2f),
            RaceTrigger = new Vector3(40f, 0f, 20f), RaceStart = new Vector3(40f, 0f, 30f),
            HuntTrigger = new Vector3(-40f, 0f, 20f), HuntStart = new Vector3(-40f, 0f, 10f);

        static partial void AddMissions(GameObject gameplay)
        {
            var root = Root("Missions");
            // The camera manager is given whatever CameraFollow is already in the scene, or null
            // if there is none.
            Set(Add<MissionCameraManager>(root), "m_cameraFollow", Object.FindObjectOfType<CameraFollow>());

            // The panel that describes a mission before it starts, placed at the marker's panel placement.
            var panel = Child(root, "MissionDescriptionPanel");
            Add<Canvas>(panel);
            // The panel's pieces stack by y: icon 3, header 2, description 1, details 0, time -1,
            // tip -2.
            var description = Set(Add<MissionDescriptionPanel>(panel),
                "m_header", Localised(panel, "Header", 0f, 2f), "m_description", Localised(panel, "Description", 0f, 1f),
                "m_details", Label(panel, "Details", "", false, 0f, 0f), "m_time", Label(panel, "Time", "", false, 0f, -1f),
                "m_tip", Localised(panel, "Tip", 0f, -2f), "m_icon", Add<Image>(Child(panel, "Icon", 0f, 3f)));

            // The manager gets the mission data built by MissionsData, the shared string data and
            // the panel above.
            Set(Add<MissionsManager>(root), "m_data", MissionsData(), "m_stringsData", Frontend.StringData, "m_descriptionPanel", description);

            // The mission HUD under FGOLHUDManager: the counter (eaten / keys) and the countdown.
            var hud = HudManager(gameplay).gameObject;
            var counter = Child(hud, "MissionCounter", 0f, 1.5f);
            var timer = Child(hud, "MissionTimer", 0f, 2f);
            // This second HudManager call returns the same manager through its "HUD" lookup. Set
            // then fills m_counter and m_timer on it.
            Set(HudManager(gameplay), "m_counter", Set(Add<HUDMissionCounter>(counter), "m_counterText", Label(counter, "Count", "", false),
                    "m_label", Localised(counter, "Label", 0f, 0.3f), "m_eatLabelID", "STR_Mission_Counter_Eat",
                    "m_collectLabelID", "STR_Mission_Counter_Keys", "m_fader", HudFader(counter)),
                "m_timer", Set(Add<HUDMissionTimer>(timer), "m_timerText", Label(timer, "Time", "", false), "m_fader", HudFader(timer)));
        }

        /// <summary>The script command "missions": each marker (best time, status, trigger open), the panel, the mission HUD and the saved best times.</summary>
        public static void PrintMissions()
        {
            // Each trigger is read through its private fields: the marker, the marker's status
            // image, header and best-time text, and the tracker's m_isTracking flag.
            foreach (MissionTrigger trigger in Object.FindObjectsOfType<MissionTrigger>())
            {
                var marker = Get<MissionMarker>(trigger, "m_marker");
                var status = Get<Image>(marker, "m_missionStatusImage");
                // "open" means the trigger's collider is enabled. The status prints the sprite's
                // name, or "none" while its image object is hidden.
                System.Console.WriteLine(Format("mission: {0} trigger {1}, marker {2} \"{3}\" best \"{4}\" status {5}, {6}", trigger.name,
                    trigger.GetComponent<Collider>().enabled ? "open" : "closed", marker.gameObject.activeSelf ? "shown" : "hidden",
                    Get<LocaliseText>(marker, "m_missionHeader").GetComponent<Text>().text, Get<Text>(marker, "m_bestTimeText").text,
                    status.gameObject.activeSelf ? status.sprite.name : "none", Get<bool>(Get<MissionTracker>(trigger, "m_tracker"), "m_isTracking") ? "tracking" : "idle"));
            }
            var content = new System.Collections.Generic.List<string>();
            // Race checkpoints are listed by name and treasures by name and position, whichever
            // are present in the scene at the time of the call.
            foreach (Component c in Object.FindObjectsOfType<RaceCheckpoint>())
            {
                content.Add(c.name);
            }
            foreach (Component c in Object.FindObjectsOfType<MissionTreasure>())
            {
                content.Add(Format("{0} {1}", c.name, c.transform.position));
            }
            // The content line prints only when at least one checkpoint or treasure was found.
            if (content.Count > 0)
            {
                System.Console.WriteLine("mission content: " + string.Join(", ", content));
            }
            var hud = GameSingleton<FGOLHUDManager>.Instance;
            var counter = Get<HUDMissionCounter>(hud, "m_counter");
            var timer = Get<HUDMissionTimer>(hud, "m_timer");
            var timerText = Get<Text>(timer, "m_timerText");
            // The counter's label is the first LocaliseText under the counter. The cage message
            // alpha is the fader's current value, and the panel counts as shown whenever a
            // MissionDescriptionPanel exists in the scene.
            System.Console.WriteLine(Format("mission hud: counter \"{0} {1}\" alpha {2:F2}; timer \"{3}\" {4} alpha {5:F2}; cage message alpha {6:F2}; panel {7}",
                counter.GetComponentInChildren<LocaliseText>().GetComponent<Text>().text, Get<Text>(counter, "m_counterText").text, counter.GetComponent<CanvasGroup>().alpha,
                timerText.text, timerText.color, timer.GetComponent<CanvasGroup>().alpha, Get<CanvasGroupFader>(hud, "m_cageMessageFader").CurrentValue(),
                Object.FindObjectOfType<MissionDescriptionPanel>() != null ? "shown" : "hidden"));
            // Every shark type from START up to, but not including, MAX gets a saved-data line.
            for (var shark = Shark.SharkType.START; shark < Shark.SharkType.MAX; shark++)
            {
                MissionBestTimes times = SaveData.Instance.GetBestTimes(shark);
                System.Console.WriteLine(Format("saved: {0} {1} eat {2} race {3} collect {4}", shark, SaveData.Instance.IsSharkUnlocked(shark) ? "unlocked" : "locked",
                    times.eatBestTime, times.raceBestTime, times.collectBestTime));
            }
        }

        static LocaliseText Localised(GameObject parent, string name, float x, float y)
        {
            // Made with true, so the returned LocaliseText is the one the label carries.
            return Label(parent, name, "", true, x, y).GetComponent<LocaliseText>();
        }

        // One entry per playable shark: its start locations and its eat, race and treasure-hunt data.
        static MissionsDataScriptable MissionsData()
        {
            // The array order matters: [0] and [1] go to the race, [2] and [3] to the hunt.
            var particles = Engine.Asset(() => new[] { Particles("CrossParticles"), Particles("DestroyParticles"),
                Particles("CollectParticles"), Particles("TreasureDestroyParticles") });
            // One markers asset is shared by all fifteen mission data entries (five sharks × three
            // missions).
            var markers = MarkersData();
            // The eat mission's prefab is an empty object.
            var eatPrefab = Engine.Asset(() => new GameObject("EatMission"));
            var racePrefab = Engine.Asset(RacePrefab);
            var huntPrefab = Engine.Asset(HuntPrefab);

            var missions = new Missions[5];
            for (int i = 0; i < 5; i++)
            {
                // Shark types are taken in enum order from START: i = 0 is START itself, i = 4 the
                // fifth type.
                var shark = Shark.SharkType.START + i;
                // The target and limit grow per shark: i = 0 gives 3 in 60 s, i = 4 gives 11 in
                // 120 s.
                var eat = Set(new EatMissionData(), "m_markersData", markers, "m_missionPrefab", eatPrefab,
                    "m_amount", 3 + 2 * i, "m_timeLimit", 60 + 15 * i);
                // The race starts with 20 s. Each of the four checkpoints in RacePrefab has
                // m_timeToAdd 5.
                var race = Set(new RaceMissionData(), "m_markersData", markers, "m_missionPrefab", racePrefab,
                    "m_initialTimeAvailable", 20, "m_crossParticlesPrefab", particles[0], "m_destroyParticlesPrefab", particles[1]);
                var hunt = Set(new CollectiblesMissionData(), "m_markersData", markers, "m_missionPrefab", huntPrefab,
                    "m_bobbingAmplitude", new Vector3(0f, 0.5f, 0f), "m_collectParticlesPrefab", particles[2], "m_destroyParticlesPrefab", particles[3]);
                // shark is declared inside the loop body, so each lambda captures its own copy and
                // builds that shark's locations, even if the asset is built after the loop ends.
                missions[i] = Set(new Missions(), "m_name", shark.ToString(), "m_shark", shark,
                    "m_startLocations2DPrefab", Engine.Asset(() => StartLocations(shark)),
                    "m_eatMissionData", eat, "m_raceMissionData", race, "m_collectiblesMissionData", hunt);
            }
            // The five entries become the m_missions field of a MissionsDataScriptable asset.
            return Asset<MissionsDataScriptable>("m_missions", missions);
        }

        static GameObject Particles(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<ParticleSystem>();
            return go;
        }

        static MissionMarkersDataScriptable MarkersData()
        {
            // Five per-shark entries, matching the five missions above.
            var perShark = new MissionSpritePerSharkData[5];
            for (int i = 0; i < 5; i++)
            {
                var shark = Shark.SharkType.START + i;
                var sprites = new MissionSpriteData[3];
                for (int t = 0; t < 3; t++)
                {
                    // The three marker types are consecutive enum values starting at Collect.
                    var type = MissionMarkerDataTypes.Collect + t;
                    // Each sprite is named shark, type and "Icon" joined, which is the name
                    // PrintMissions shows as status.
                    sprites[t] = Set(new MissionSpriteData(), "m_name", type.ToString(), "m_type", type, "m_missionSprite", new Sprite { name = shark + type.ToString() + "Icon" });
                }
                perShark[i] = Set(new MissionSpritePerSharkData(), "m_name", shark.ToString(), "m_shark", shark, "m_missionSprites", sprites);
            }
            // The locked and completed sprites are shared by all sharks.
            var settings = Set(new Marker2DSettings(), "m_lockedSprite", new Sprite { name = "LockedIcon" },
                "m_completedSprite", new Sprite { name = "CompletedIcon" }, "m_sprites", perShark);
            return Asset<MissionMarkersDataScriptable>("m_markers2DSettings", settings);
        }

        // A shark's start locations: the three triggers, each with its tracker and its 2D marker.
        static GameObject StartLocations(Shark.SharkType shark)
        {
            var root = new GameObject(shark + "MissionLocations");
            var arrows = Child(root, "MissionArrows");
            // The eat and race starts face +z, the way their content runs. The hunt's start faces
            // -z, toward its keys and cage.
            Set(Add<MissionTriggersHelper>(root), "m_missionEat", Trigger<MissionTrackerEat>(root, "EatTrigger", EatTrigger, EatStart, Vector3.forward),
                "m_missionRace", Trigger<MissionTrackerRace>(root, "RaceTrigger", RaceTrigger, RaceStart, Vector3.forward),
                "m_missionCollect", Trigger<MissionTrackerHunt>(root, "HuntTrigger", HuntTrigger, HuntStart, Vector3.back),
                "m_missionArrowsContainer", arrows);
            foreach (var p in new[] { EatTrigger, RaceTrigger, HuntTrigger })
            {
                // Each arrow stands 6 above its trigger.
                Child(arrows, "Arrow", p.x, p.y + 6f, p.z);
            }
            return root;
        }

        // The camera frames the shark at its start placement; the panel stands in front of it.
        static MissionTrigger Trigger<T>(GameObject root, string name, Vector3 position, Vector3 start, Vector3 forward) where T : MissionTracker
        {
            var go = Child(root, name, position.x, position.y, position.z);
            // Each trigger sphere has a 5 m radius.
            Add<SphereCollider>(go).radius = 5f;
            var marker = Child(go, "Marker", 0f, 3f);
            Add<Canvas>(marker);
            var status = Add<Image>(Child(marker, "Status", 1f, 1f));
            var shark = Child(go, "SharkPlacement");
            // Setting world position overrides the offset from the trigger. For example, the
            // hunt's placement sits at HuntStart (-40, 0, 10) although its trigger is at (-40, 0,
            // 20).
            shark.transform.position = start;
            // LookRotation turns the placement to face the mission's direction, so children offset
            // along its z lie in that direction.
            shark.transform.rotation = Quaternion.LookRotation(forward);
            // The panel is placed 6 ahead and 1 up of the placement, which puts it in front of the
            // framed shark.
            var panel = Child(shark, "PanelPlacement", 0f, 1f, 6f);
            Set(Add<MissionMarker2D>(marker), "m_panelPlacement", panel.transform, "m_sharkPlacement", shark.transform,
                "m_missionHeader", Localised(marker, "Header", 0f, 1f), "m_bestTimeText", Label(marker, "BestTime", "", false),
                "m_missionTypeImage", Add<Image>(Child(marker, "Type", -1f, 1f)), "m_missionStatusImage", status);
            // The tracker type T is added to the trigger's own object, and the marker is looked up
            // again as a MissionMarker2D.
            return Set(Add<MissionTrigger>(go), "m_tracker", Add<T>(go), "m_marker", marker.GetComponent<MissionMarker2D>());
        }

        // The race: four checkpoints in a line from the race's start, each a box gate inside a sphere.
        static GameObject RacePrefab()
        {
            var root = new GameObject("RaceMission");
            var checkpoints = Child(root, "Checkpoints");
            for (int i = 0; i < 4; i++)
            {
                // Checkpoints sit 30, 55, 80 and 105 beyond RaceStart's z of 30, that is at z 60,
                // 85, 110 and 135.
                var p = RaceStart + new Vector3(0f, 0f, 30f + 25f * i);
                var go = Child(checkpoints, "Checkpoint" + (i + 1), p.x, p.y, p.z);
                var checkpoint = Set(Add<RaceCheckpoint>(go), "m_scaleAnimation", Add<ScaleAnimation>(go), "m_timeToAdd", 5);
                var box = Child(go, "Gate");
                // The gate is a thin 8 × 8 × 1 box.
                Add<BoxCollider>(box).size = new Vector3(8f, 8f, 1f);
                // The gate and the 4 m ring are two triggers reporting to the same RaceCheckpoint,
                // told apart by their Box and Sphere types.
                Set(Add<RaceCheckpointTrigger>(box), "m_controller", checkpoint, "m_collider", box.GetComponent<Collider>(), "type", RaceCheckpointTrigger.Types.Box);
                var sphere = Child(go, "Ring");
                Add<SphereCollider>(sphere).radius = 4f;
                Set(Add<RaceCheckpointTrigger>(sphere), "m_controller", checkpoint, "m_collider", sphere.GetComponent<Collider>(), "type", RaceCheckpointTrigger.Types.Sphere);
            }
            // The spawners container is created empty.
            Set(Add<MissionRaceHelper>(root), "m_checkpointsContainer", checkpoints, "m_spawnersContainer", Child(root, "Spawners"));
            return root;
        }

        // The hunt: three keys in a line from the hunt's start, then the cage (the last treasure).
        static GameObject HuntPrefab()
        {
            var root = new GameObject("HuntMission");
            for (int i = 0; i < 3; i++)
            {
                // Keys sit at z -25, -45 and -65, each 20 further along the hunt's -z facing.
                var p = HuntStart + new Vector3(0f, 0f, -35f - 20f * i);
                var go = Child(root, "Key" + (i + 1), p.x, p.y, p.z);
                Add<SphereCollider>(go).radius = 2f;
                // Each key names itself as m_parent and has position, rotation and scale
                // animations.
                Set(Add<MissionTreasure>(go), "m_parent", go, "m_positionAnimation", Add<PingPongPositionAnimation>(go),
                    "m_rotationAnimation", Add<RotationAnimation>(go), "m_scaleAnimation", Add<ScaleAnimation>(go));
            }
            // The cage sits at z -95, 30 beyond the last key.
            var c = HuntStart + new Vector3(0f, 0f, -105f);
            var cage = Child(root, "Cage", c.x, c.y, c.z);
            Add<SphereCollider>(cage).radius = 4f;
            var bounds = Child(cage, "CageBounds");
            // The bounds sphere (6) is larger than the cage's own 4 m sphere and is passed as
            // m_outofboundsCollider.
            Add<SphereCollider>(bounds).radius = 6f;
            // The cage model's Animation gets an open clip and one loop per caged shark.
            var cageAnim = Clips(Add<Animation>(Child(cage, "CageModel")), "Cage_Open", "Cage_Hammerhead_Loop", "Cage_Mako_Loop", "Cage_Tiger_Loop", "Cage_GreatWhite_Loop");
            // Caged content: the next shark for Bullshark..Tiger, then the Great White's and the time attack's spinning content.
            var prefabs = new GameObject[6];
            // prefabs[0..3] are the caged sharks in this order. Index 4 is the exploration reward
            // and index 5 the time-attack reward.
            string[] next = { "Hammerhead", "Mako", "Tiger", "GreatWhite" };
            for (int i = 0; i < 4; i++)
            {
                prefabs[i] = new GameObject("Caged" + next[i]);
                // Each caged shark gets two clips named after it, such as "Hammerhead_CageLoop"
                // and "Hammerhead_CageOpen".
                Clips(prefabs[i].AddComponent<Animation>(), next[i] + "_CageLoop", next[i] + "_CageOpen");
            }
            prefabs[4] = new GameObject("ExplorationReward");
            prefabs[5] = new GameObject("TimeAttackReward");
            // Only the two reward prefabs get position and rotation animations.
            for (int i = 4; i < 6; i++)
            {
                prefabs[i].AddComponent<PingPongPositionAnimation>();
                prefabs[i].AddComponent<RotationAnimation>();
            }
            // The cage's key is an empty child object named "Key".
            Set(Add<MissionTreasureCage>(cage), "m_parent", cage, "m_positionAnimation", Add<PingPongPositionAnimation>(cage),
                "m_rotationAnimation", Add<RotationAnimation>(cage), "m_prefabs", prefabs, "m_cageAnim", cageAnim,
                "m_cageKey", Child(cage, "Key"), "m_outofboundsCollider", bounds.GetComponent<Collider>());
            // The arrows that point at the cage once every key is found (the hunt finds them by tag).
            Child(root, "CageArrows", c.x, c.y + 6f, c.z + 10f).tag = "CageArrowsContainer";
            return root;
        }

        static Animation Clips(Animation animation, params string[] names)
        {
            foreach (string name in names)
            {
                // Each clip is empty and is registered under its own name, so later code can play
                // it by that name.
                animation.AddClip(new AnimationClip { name = name }, name);
            }
            return animation;
        }
    }
}
