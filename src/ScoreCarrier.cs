/*
 * A ValueCarrier subtype for score that adds no members of its own.
 */
using UnityEngine;

public class ScoreCarrier : ValueCarrier
{
}
