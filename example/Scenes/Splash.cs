// The "Splash" scene: the splash items shown one after another before the front end.
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class SplashScene
    {
        public const string SceneName = "Splash";

        public static void Register()
        {
            Scene(SceneName, BuildScene);
        }

        static void BuildScene()
        {
            var root = Root("Splash");
            Add<Canvas>(root);
            var items = new object[]
            {
                Item(root, "PublisherLogo", Label(root, "Logo", "(publisher logo)", false), null, 2f, 0.5f),
                Item(root, "StudioLogo", Label(root, "Logo", "(studio logo)", false), null, 2f, 0.5f),
                // The comfort warning waits for a click (Space), or moves on after a while.
                Item(root, "ComfortWarning", Label(root, "Warning", "STR_Splash_Warning"),
                    Label(root, "PressToContinue", "STR_Splash_PressToContinue", true, 0f, -2f), 6f, 0.5f),
            };
            var bubbles = Child(root, "Bubbles");
            Add<ParticleSystem>(bubbles);
            Set(Add<global::Splash>(root), "m_splashItems", items, "m_bubbles", bubbles,
                "m_fogStartDistance", 2f, "m_fogEndDistance", 40f, "m_fogColour", new Color(0.05f, 0.2f, 0.3f, 1f), "m_fogDensity", 0.05f);
        }

        // One splash item: its art object holds the given texts; waitForInputText makes it skippable.
        static object Item(GameObject root, string name, UnityEngine.UI.Text text, UnityEngine.UI.Text waitForInputText, float wait, float black)
        {
            // Inactive until its turn, so its texts are localised when it shows.
            var art = Child(root, name);
            art.SetActive(false);
            Add<UnityEngine.UI.Image>(art);
            text.transform.SetParent(art.transform, false);
            if (waitForInputText != null)
            {
                waitForInputText.transform.SetParent(art.transform, false);
            }
            return New(typeof(global::Splash), "SplashItem", "m_splashArt", art, "m_waitForTimeout", true,
                "m_waitForInput", waitForInputText != null, "m_waitForInputText", waitForInputText, "m_waitForInputPulseSpeed", 3f,
                "m_fogEnabled", waitForInputText != null, "m_splashWaitTime", wait, "m_splashBlackScreenTime", black);
        }
    }
}
