namespace Message
{
    // Every message the game sends. AudioCueStart stays last: the SFXSystem.AudioCue values are sent as
    // AudioCueStart + cue, so the ids after it are reserved for them.
    public enum ID
    {
        Boost, BoostFinished, BoostOff, CollectExperience, CollectFood, CollectScore, DebugTeleport,
        DespawnShark, DespawnSharkStill, DisplayDamage, DisplayPoison, DisplayUpsell, EdibleEaten, EndGame,
        EndSession, EnterLocation, ExitResults, Explosion, Finished180Animation, FinishedRotatingShark, FishBite,
        Force180Rotation, FrontendLoaded, LanguageChanged, LastMissionCompleted, LevelUp, MissionStarted, NewShark,
        PlayMusic, PlaySting, Poison, ProjectileHit, RelinkShark, ReplenishBoost, ReplenishHealth,
        RepositionCameraOnMission, ResetToStartPosition, RotatingShark, SendExperienceData, SetSpawnTransform,
        SharkDeath, ShowResults, SpawnShark, Start180Animation, StartGame, StopMusic, StopShark, TimerUpdate,
        TravelDistance, TriggerExploreMode, TriggerHUDOn, TriggerLevelUpFanfare, TriggerOutOfBoundsReset,
        UpdateHealthBar, UpgradingShark,
        AudioCueStart
    }

    public delegate void Action(ID message, Payload payload);

    public delegate System.Collections.IEnumerator Coroutine(ID message, Payload payload);
}
