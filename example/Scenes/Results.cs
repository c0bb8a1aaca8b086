// The "Results" scene: the results screen that counts up score, highscore, time and fish eaten after an arcade game.
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Builds the "Results" scene: a canvas with a title and four count-up lines (score, highscore,
    /// time and fish eaten) that go to a ResultsManager with its timings, plus an upsell group
    /// placed far to the side. Register passes BuildScene to Scene under SceneName. BuildScene
    /// makes each line through Item, which adds a caption, a value label and a tick sound. It then
    /// wraps each line for the manager through ResultsObject. UpsellButton makes the upsell's two
    /// buttons, and the BoxCollider it returns is what Upsell receives as each button.
    /// </summary>
    public static class Results
    {
        public const string SceneName = "Results";

        public static void Register()
        {
            Scene(SceneName, BuildScene);
        }

        static void BuildScene()
        {
            var root = Root("Results");
            var screen = Child(root, "ResultsRoot");
            Add<Canvas>(screen);
            Label(screen, "Title", "STR_Results_Title", true, 0f, 3f);
            var group = Child(screen, "Group");
            Add<RectTransform>(group);
            // The lines step down one unit each (0, -1, -2, -3) so they stack; only score counts
            // up from zero and can trigger the highscore stamp.
            var score = Item(group, "Score", "STR_Results_Score", 0f, "m_countUp", true, "m_triggerHighscore", true, "m_startFromZero", true);
            var highscore = Item(group, "Highscore", "STR_Results_Highscore", -1f);
            // The stamp sits 3 units to the right of the highscore value and goes to
            // HighScoreTrigger as a GameObject.
            Set(Add<HighScoreTrigger>(highscore.gameObject), "m_highscoreStamp", Label(highscore.gameObject, "Stamp", "STR_Results_NewHighscore", true, 3f, 0f).gameObject);
            var time = Item(group, "Time", "STR_Results_Time", -2f, "m_formatTime", true, "m_activeInExplore", true);
            var fish = Item(group, "FishEaten", "STR_Results_FishEaten", -3f, "m_activeInExplore", true);
            // Time and fish are flagged active in explore both in their ResultsItem and in their
            // ResultsObject entry; score and highscore are not.
            Set(Add<ResultsManager>(root), "m_resultsRoot", screen, "m_groupParent", group,
                "m_scoreField", score, "m_highscoreField", highscore, "m_timeField", time, "m_fishEatenField", fish,
                "m_totalResultsDuration", 6f, "m_countingUpDuration", 3f, "m_resultsObjects", new object[]
                {
                    ResultsObject(score.gameObject, false), ResultsObject(highscore.gameObject, false),
                    ResultsObject(time.gameObject, true), ResultsObject(fish.gameObject, true),
                });

            // The demo's upsell, out of sight of the rest (beyond the far plane): Buy goes to the store, No thanks (or Backspace) declines.
            var upsell = Child(root, "Upsell", 5000f, 0f, 0f);
            // Moving the title 8 units forward puts it at the same depth as the buttons, which sit
            // at x -2 and 2.
            Label(upsell, "Title", "STR_Upsell_Title", true, 0f, 2f).transform.localPosition += new Vector3(0f, 0f, 8f);
            Set(Add<NetworkIAP>(upsell), "m_fullGameProductID", "full_game");
            Set(Add<Upsell>(upsell), "m_buyButton", UpsellButton(upsell, "BuyButton", "STR_Upsell_Buy", -2f),
                "m_restartButton", UpsellButton(upsell, "NoThanksButton", "STR_Upsell_NoThanks", 2f),
                "m_cameraTransform", Child(upsell, "CameraPoint").transform);
        }

        static Collider UpsellButton(GameObject upsell, string name, string labelId, float x)
        {
            var go = Child(upsell, name, x, 0f, 8f);
            go.layer = LayerMask.NameToLayer("FrontendSelection");
            Set(Add<UISelectable>(go), "m_scale", 1.2f, "m_growTime", 0.2f, "m_resetTime", 0.2f);
            Label(go, "Label", labelId);
            return Add<BoxCollider>(go);
        }

        // One results line: a caption and the value text the item counts up.
        static ResultsItem Item(GameObject group, string name, string captionId, float y, params object[] fields)
        {
            var go = Child(group, name, 0f, y);
            Label(go, "Caption", captionId, true, -2f, 0f);
            var source = Add<AudioSource>(go);
            source.playOnAwake = false;
            // Each line gets its own 0.1 s clip named after it, for example "ScoreTick"; with
            // playOnAwake off, it sounds only when the item plays it.
            source.clip = Clip(name + "Tick", 0.1f);
            return Set(Set(Add<ResultsItem>(go), "m_text", Label(go, "Value", "0", false, 2f, 0f), "m_audio", source), fields);
        }

        static object ResultsObject(GameObject go, bool activeInExplore)
        {
            return New(typeof(ResultsManager), "ResultsObject", "m_gameObject", go, "m_activeInExplore", activeInExplore);
        }
    }
}
