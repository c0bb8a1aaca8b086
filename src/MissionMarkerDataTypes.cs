// The kind of mission a marker or HUD counter shows (MissionTrigger maps trackers to it).
public enum MissionMarkerDataTypes
{
    None,
    Collect,
    Eat,
    Race
}
