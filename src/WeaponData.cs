using UnityEngine;

#if UNITY_EDITOR
using Object = UnityEngine.Object;
#endif

public enum IconTypes
{
    Person = 1,
    Feed = 2,
    Home = 3,
    QuestClear = 4,
    QuestAcceptable = 5,
}

public enum ErrorMessageTypes
{
    None = 0,
    MasterClientLeave = 99999,
}

public enum ErrorType
{
    None = 0,
    FailedRoomCreate = 1,
    FailedRoomJoin = 2,
}

public enum MissionStateType
{
    NotAccepted,
    DoingMission,
    Clearable,
    Cleared,
}
