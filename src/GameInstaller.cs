/*
 * All setup runs once in Awake, and its order matters: services are registered and the container
 * is made global before anything is resolved, and game values, input and the Photon pool are set
 * before any prefab is spawned. The stage is created only after the scene prefabs exist, and the
 * game controller comes after the stage.
 */
using System.IO;
using DependencyInjection;
using Game.Lua;
using Game.Tabled;
using Game.Tiled;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Root of the "Game" scene. Registers the services, sets up the static providers and the Photon
/// prefab pool, creates the scene objects the other scripts look up, and builds the stage.
/// </summary>
public class GameInstaller : MonoBehaviour
{
    public static readonly string StageID = "Town";

    private void Awake()
    {
        var logger = new GameLogger(false, true);
        logger.Init();

        // UI services are created on their first request, from their prefabs.
        var collection = new ServiceCollection();
        // The lambda hands out the one logger created and initialised above, so every ILogger
        // consumer shares that instance.
        collection.AssignSingleton<ILogger>(() => logger);
        collection.AssignSingleton<IInstantiator, DefaultInstantiator>();
        collection.AssignSingleton<IGameTextLoader, TabledGameTextLoader>();
        collection.AssignSingleton<IItemFactory, TabledItemFactory>();
        collection.AssignSingleton<IItemSpawnSystem, TabledItemSpawnSystem>();
        collection.AssignSingleton<IMissionFactory, TabledMissionFactory>();
        collection.AssignSingleton<IMonsterFactory, TabledMonsterFactory>();
        collection.AssignSingleton<IPlayerStatModelFactory, TabledPlayerStatModelFactory>();
        collection.AssignSingleton<IWeaponModelFactory, TabledWeaponModelFactory>();
        collection.AssignSingleton<ILoadingScreen>(() => PrefabUtility.Instantiate<ILoadingScreen>(PrefabPath.UI_Loading));
        collection.AssignSingleton<IItemDisplay>(() => PrefabUtility.Instantiate<IItemDisplay>(PrefabPath.UI_ItemDisplay));
        collection.AssignSingleton<IMissionDisplay>(() => PrefabUtility.Instantiate<IMissionDisplay>(PrefabPath.UI_MissionDisplay));
        collection.AssignSingleton<IDayResultPresenter>(() => PrefabUtility.Instantiate<IDayResultPresenter>(PrefabPath.UI_DayResult));
        collection.AssignSingleton<IScreenEffect>(() => PrefabUtility.Instantiate<IScreenEffect>(PrefabPath.UI_ScreenEffect));
        collection.AssignSingleton<IDeathPresenter>(() => PrefabUtility.Instantiate<IDeathPresenter>(PrefabPath.UI_Death));
        // The presenter is bound to a new MapModel before the container hands it out, so even the
        // first resolver gets it already bound.
        collection.AssignSingleton<IMapPresenter>(() =>
        {
            var mapPresenter = PrefabUtility.Instantiate<IMapPresenter>(PrefabPath.UI_Map);
            mapPresenter.BindModel(new MapModel());
            return mapPresenter;
        });
        collection.AssignSingleton<IGameCamera>(() => PrefabUtility.Instantiate<MockGameCamera>(PrefabPath.Camera));
        // Map data is read from the Map/Data folder under Application.streamingAssetsPath;
        // Path.Combine supplies the platform's separator.
        collection.AssignSingleton<IGameStageFactory>(() => new TiledGameStageFactory(
            new TiledGameMapLoader(Path.Combine(Application.streamingAssetsPath, "Map/Data")),
            new LuaGameMapCommandExecutor(),
            null));
        // Every lookup below goes through ServiceProvider.Global, so the container must be built
        // and assigned before them.
        ServiceProvider.AssignGlobal(collection.Build());

        // TabledGameValueLoader loads its table in its constructor, so a missing
        // Resources/DataTable/GameValue_TableRow asset throws FileNotFoundException here.
        GameValueProvider.Init(new TabledGameValueLoader());
        GameInput.Init();
        // Set before anything is network-instantiated, because PhotonNetwork spawns and returns
        // networked objects through PrefabPool.
        PhotonNetwork.PrefabPool = new PhotonObjectPool();

        // Resolved only for its side effect: the singleton factory instantiates the camera prefab
        // now, ahead of the stage and the other prefabs.
        ServiceProvider.Global.GetService<IGameCamera>();
        PrefabUtility.Instantiate(PrefabPath.EventSystem);
        PrefabUtility.Instantiate(PrefabPath.LocalSoundManager);
        PrefabUtility.Instantiate(PrefabPath.UI_Popup);
        PrefabUtility.Instantiate(PrefabPath.UI_ControlGuide);
        PrefabUtility.Instantiate(PrefabPath.UI_Magazine);
        PrefabUtility.Instantiate(PrefabPath.UI_SoundPanel);
        PrefabUtility.Instantiate(PrefabPath.ErrorCheck);

        ServiceProvider.Global.GetService<IGameStageFactory>().CreateStage(StageID);

        // Last, because its title screen plays the BGM and its Start connects to Photon.
        PrefabUtility.Instantiate(PrefabPath.GameController);
    }
}
