public interface IMissionFactory
{
    /// <summary>
    /// Load target Data
    /// </summary>
    MissionData LoadMissionData(int pID);

    /// <summary>
    /// Load target Data and return as MissionModel
    /// </summary>
    MissionModel LoadMissionModel(int pID);

    /// <summary>
    /// Get target date's mission and return
    /// </summary>
    MissionData[] LoadDailyMission(int pDate);

    /// <summary>
    /// The count depends on both the day and the room difficulty, and the result is a number of
    /// spawners. Callers should pass the same difficulty value that was chosen on the title screen.
    /// </summary>
    int GetDailySpawnerCount(int pDate, int pDifficulty);
}
