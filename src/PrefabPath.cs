/// <summary>
/// Resource paths used for loading prefabs and GUI.
/// </summary>
public class PrefabPath
{
    /// <summary>
    /// Each path is static readonly rather than const, so it is read at run time and code in other
    /// assemblies sees a changed value without being rebuilt.
    /// </summary>
    public static readonly string GameStateController = "Prefabs/GameStatecontroller";

    /// <summary>
    /// Values are plain strings, so a misspelled path still compiles and fails only when the load
    /// runs.
    /// </summary>
    public static readonly string SoundManager = "Prefabs/SoundManager";
    public static readonly string Sound = "Prefabs/Sound";

    public static readonly string GameController = "Prefabs/GameController";
    public static readonly string BulletController = "Prefabs/BulletController";

    public static readonly string Item = "Prefabs/Item";
    /// <summary>
    /// Unlike the rest, these two have no "Prefabs/" prefix, so they are looked up by bare name.
    /// </summary>
    public static readonly string PlayerBullet = "PlayerBullet";
    public static readonly string PlayerDead = "PlayerDead";
    /// <summary>
    /// MissionPoint goes back to the Prefabs/ prefix after the two bare names above.
    /// </summary>
    public static readonly string MissionPoint = "Prefabs/MissionPoint";
    public static readonly string MonsterSpawner = "Prefabs/MonsterSpawner";
    public static readonly string WayPoint = "Prefabs/WayPoint";

    /// <summary>
    /// Every UI_ entry shares the Prefabs/GUI/ folder, so moving that folder means editing each of
    /// these strings together.
    /// </summary>
    public static readonly string UI_Title = "Prefabs/GUI/Title";
    public static readonly string UI_Loading = "Prefabs/GUI/Loading";
    public static readonly string UI_GameHud = "Prefabs/GUI/GameHud";
    public static readonly string UI_ItemDisplay = "Prefabs/GUI/ItemDisplay";
    public static readonly string UI_MissionDisplay = "Prefabs/GUI/MissionDisplay";
    public static readonly string UI_Map = "Prefabs/GUI/Map";
    public static readonly string UI_DayResult = "Prefabs/GUI/DayResult";
    public static readonly string UI_ScreenEffect = "Prefabs/GUI/ScreenEffect";
    public static readonly string UI_Death = "Prefabs/GUI/Death";
    public static readonly string UI_Popup = "Prefabs/GUI/Popup";
    public static readonly string UI_ControlGuide = "Prefabs/GUI/ControlGuide";
    public static readonly string UI_Magazine = "Prefabs/GUI/Magazine";
    public static readonly string UI_SoundPanel = "Prefabs/GUI/SoundPanel";

    /// <summary>
    /// Inside this class the simple name Camera means this field, so any use of Unity's Camera type
    /// here needs its full name UnityEngine.Camera.
    /// </summary>
    public static readonly string Camera = "Prefabs/Camera";
    public static readonly string EventSystem = "Prefabs/EventSystem";
    public static readonly string LocalSoundManager = "Prefabs/LocalSoundManager";
    public static readonly string ErrorCheck = "Prefabs/ErrorCheck";

    /// <summary>
    /// Renaming or moving one of these prefabs must be matched by changing its string here.
    /// </summary>
    public static readonly string TeamBase = "Prefabs/TeamBase";
    public static readonly string NextDayObject = "Prefabs/NextDayObject";
    public static readonly string MapPortal = "Prefabs/MapPortal";
    public static readonly string Magazine = "Prefabs/Magazine";
    public static readonly string DayBlock = "Prefabs/DayBlock";
}
