/*
 * Declares a HUDItem subclass with no members of its own, so it behaves exactly as HUDItem.
 */
using UnityEngine;

public class SizeCheckerOverlay : HUDItem
{
}
