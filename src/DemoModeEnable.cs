/*
 * Shows this object only outside the full game, hiding it whenever MainGame.IsFullGame is true.
 * Instances join a static list at Start and leave it at OnDestroy, and ReloadObjects reapplies the
 * rule to every listed instance.
 */
using UnityEngine;
using System.Collections.Generic;

[Author("Sam Placeholder", Version = "v1.0", Email = "sam.placeholder@studio.example")]
public class DemoModeEnable
    : MonoBehaviour
{
    #region Protected Member Functions

    void Start()
    {
        // A hidden object stays in the list because deactivation does not run OnDestroy, so
        // ReloadObjects can show it again.
        s_objects.Add(this);

        SetActive();
    }

    void OnDestroy()
    {
        s_objects.Remove(this);
    }

    private void SetActive()
    {
        gameObject.SetActive(!MainGame.IsFullGame);
    }

    #endregion

    #region Public Member Functions

    public static void ReloadObjects()
    {
        for (int i = 0; i < s_objects.Count; i++)
        {
            DemoModeEnable demoModeEnable = s_objects[i];

            demoModeEnable.SetActive();
        }
    }

    #endregion

    #region Private Types & Data

    private static List<DemoModeEnable> s_objects = new List<DemoModeEnable>();

    #endregion
}
