/*
 * Adds to ValueCarrier a single public flag, playReplenishParticles, which defaults to true.
 */
using UnityEngine;

public class BoostCarrier : ValueCarrier
{
    public bool playReplenishParticles = true;
}
