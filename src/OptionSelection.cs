/*
 * Holds the game type enum; None is -1, so the real types start at 0.
 */
using UnityEngine;


public abstract class OptionSelection
{
  public enum SelectionType
  {
    None = -1,
    Arcade,
    Explore,
    Leaderboards,
    Settings,
    Demo
  }
}
