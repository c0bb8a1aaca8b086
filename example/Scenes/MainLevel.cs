// The main level "Test Scene": gameplay, the shark spawner and the player rig that carries the camera.
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static partial class MainLevel
    {
        public const string SceneName = "Test Scene";

        public static void Register()
        {
            Scene(SceneName, BuildScene);
        }

        static void BuildScene()
        {
            // The player rig: CameraFollow moves it; the camera root is attached beside CameraPlacement.
            var player = Root("Player");
            var rig = Child(player, "Rig");
            Add<Rigidbody>(rig).useGravity = false;
            Add<CameraPlacement>(Child(rig, "CameraPlacement"));
            var follow = Set(Add<CameraFollow>(rig), "m_targetTransform", Child(rig, "Target", 0f, 0f, 6f).transform,
                "m_lookatTransform", Child(rig, "LookAt", 0f, 0f, 30f).transform);

            var gameplay = Root("Gameplay");
            var start = Child(gameplay, "StartPoint");
            var results = Child(gameplay, "ResultsPoint");
            var reset = Child(gameplay, "OutOfBoundsReset");
            var spawner = Set(Add<SharkSpawner>(gameplay), "m_despawnTarget", Child(gameplay, "DespawnTarget", 0f, -50f, 100f).transform);
            Set(Add<Gameplay>(gameplay), "m_sharkSpawner", spawner, "m_camController", follow, "m_playerObject", player,
                "m_startTransform", start.transform, "m_resultsTransform", results.transform,
                "m_resultsPoints", new[] { results.transform }, "m_outOfBoundsResets", new[] { reset.transform });

            // What each part of the level adds (the files MainLevel.*.cs).
            AddSharks(gameplay);
            AddFish(gameplay);
            AddMissions(gameplay);
            AddHud(gameplay);
            AddDisplays(rig);
            AddDebug(gameplay);
        }

        // UIDisplayManager's timer (the Arcade countdown) and location name, on a canvas that rides with the camera
        // placement (the head's pose): each shows at its offset ahead of the eyes and fades between 5 and 15 m.
        static void AddDisplays(GameObject rig)
        {
            var canvas = Child(rig.transform.Find("CameraPlacement").gameObject, "UIDisplay");
            Add<Canvas>(canvas);
            var timer = Child(canvas, "Timer");
            var location = Child(canvas, "LocationName");
            Set(Add<UIDisplayManager>(canvas),
                "m_timer", New(typeof(UIDisplayManager), "UIObject", "m_UIObject", timer, "m_text", Label(timer, "Text", "", false), "m_offset", new Vector3(0f, 2f, 8f)),
                "m_locationName", New(typeof(UIDisplayManager), "UIObject", "m_UIObject", location, "m_text", Label(location, "Text", "", false), "m_offset", new Vector3(0f, 3f, 10f)));
        }

        static partial void AddSharks(GameObject gameplay);
        static partial void AddFish(GameObject gameplay);
        static partial void AddMissions(GameObject gameplay);
        static partial void AddHud(GameObject gameplay);
        static partial void AddDebug(GameObject gameplay);
    }
}
