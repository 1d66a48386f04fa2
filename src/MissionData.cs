/// <summary>
/// Static mission definition loaded through IMissionFactory.
/// </summary>
public struct MissionData
{
    /// <summary>
    /// Every property is get-only and is set only by the constructor, so a value can't change after
    /// it is built. default(MissionData) leaves every number at 0 and Owner null.
    /// </summary>
    public int ID { get; }
    public int TitleID { get; }
    public int MobileTitleID { get; }
    public int InfoID { get; }
    public int MobileInfoID { get; }
    public int Reward { get; }
    public int MissionPoint { get; }
    public int SpawnID { get; }
    /// <summary>
    /// MissionPoint passes SpawnPoint, not SpawnID, to MonsterSpawner.FindMonsterSpawner to place
    /// the waypoint of a mission in progress.
    /// </summary>
    public int SpawnPoint { get; }
    public bool IsRewardGun { get; }
    public string Owner { get; }

    public MissionData(int pID, int pTitleID, int pMobileTitleID, int pInfoID, int pMobileInfoID, int pReward, int pMissionPoint, int pSpawnID, int pSpawnPoint, bool pIsRewardGun, string pMissionOwner)
    {
        ID = pID;
        TitleID = pTitleID;
        MobileTitleID = pMobileTitleID;
        InfoID = pInfoID;
        MobileInfoID = pMobileInfoID;
        Reward = pReward;
        MissionPoint = pMissionPoint;
        SpawnID = pSpawnID;
        SpawnPoint = pSpawnPoint;
        IsRewardGun = pIsRewardGun;
        Owner = pMissionOwner;
    }
}

/// <summary>
/// Kill progress pushed to mission listeners.
/// </summary>
public struct MissionStateData
{
    public int CurrentKills { get; }
    public int RequiredKills { get; }

    /// <summary>
    /// Both counts are stored as given, with no clamping and no check that one stays below the
    /// other.
    /// </summary>
    public MissionStateData(int pCurrentKills, int pRequiredKills)
    {
        CurrentKills = pCurrentKills;
        RequiredKills = pRequiredKills;
    }
}
