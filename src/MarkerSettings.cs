/*
 * Empty serializable base shared by the 2D and 3D marker settings.
 */
using UnityEngine;
using Uniject;
using System;

[System.Serializable]
public class MarkerSettings
{

    public MarkerSettings()
    {

    }
}
