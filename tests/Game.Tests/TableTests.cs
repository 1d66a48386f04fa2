/*
 * Checks the Tabled loaders and factories against the game's data tables: text, items and their
 * stat decorators, item spawn boxes, missions, monsters, player stats, weapons and single game
 * values. Each test builds a factory with its default constructor and asserts concrete rows, so
 * these expectations follow the table data. Error paths are read through GameRun.Capture, which
 * returns the log text written during the action.
 */
using System.Collections.Generic;
using System.Linq;
using Automation.DataTable;
using Game.Tabled;
using Mitatix.GameApp;
using Xunit;

public class TableTests
{
    /// <summary>
    /// Flattens a model's decorators into a stat-to-value map. ToDictionary throws if a stat
    /// appears twice, so each stat must occur once per model.
    /// </summary>
    static Dictionary<PlayerStatType, float> Stats(PlayerStatModel pModel) => pModel.Decorators.ToDictionary(d => d.Type, d => d.Value);

    [Fact]
    public void TextLoader_KrTurnsBrIntoNewline_EnIsAsStored_UnknownLocaleGivesTheIdAndLogs()
    {
        var loader = new TabledGameTextLoader();
        // The default locale yields the two sentences split by a newline, while EN returns them as
        // one line.
        Assert.Equal("게이트가 닫혀 있습니다.\n낮 시간에만 이동할 수 있습니다.", loader.Load(3107));

        loader.SetLocale("EN");
        Assert.Equal("The gate is closed. You can only pass during the day.", loader.Load(3107));

        loader.SetLocale("JP");
        string text = null;
        // An unknown locale gives the ID itself as text and logs an error.
        var output = GameRun.Capture(() => text = loader.Load(3107));
        Assert.Equal("3107", text);
        Assert.Contains("[error] [3107] is not contained in text table", output);
    }

    [Fact]
    public void DataTable_MissingId_Throws()
    {
        var table = DataTableLoader.GetTable<Text_TableRow>();
        // Indexing a table with an ID it lacks throws.
        Assert.Throws<KeyNotFoundException>(() => table["1"]);
    }

    [Fact]
    public void ItemFactory_GetItem_ReadsStatItems_TheHealpack_AndGuns()
    {
        IItemFactory factory = new TabledItemFactory();
        var healpack = factory.GetItem(1);
        // Tuple order is ID, InstallPlayer, NameID, InfoID, IsGun, MaxStack. For these rows NameID
        // is 1000 plus ID and InfoID is 1500 plus ID: 102 gives 1102 and 1602.
        Assert.Equal((1, false, 1001, 1501, false, 99), (healpack.ID, healpack.InstallPlayer, healpack.NameID, healpack.InfoID, healpack.IsGun, healpack.MaxStack));
        var scope = factory.GetItem(5);
        Assert.Equal((5, true, 1005, 1505, false, 3), (scope.ID, scope.InstallPlayer, scope.NameID, scope.InfoID, scope.IsGun, scope.MaxStack));
        var smg = factory.GetItem(102);
        Assert.Equal((102, false, 1102, 1602, true, 1), (smg.ID, smg.InstallPlayer, smg.NameID, smg.InfoID, smg.IsGun, smg.MaxStack));
    }

    [Fact]
    public void ItemFactory_Decorators_MapItemTypesToStats_WithTheTypeValue()
    {
        IItemFactory factory = new TabledItemFactory();
        // Maps each item ID to the stat it decorates and the value it adds. Item 101 decorates
        // Health with 0.
        var expected = new Dictionary<int, (PlayerStatType, float)>
        {
            [1] = (PlayerStatType.Health, 30), [2] = (PlayerStatType.Health, 20), [3] = (PlayerStatType.Speed, 0.5f),
            [4] = (PlayerStatType.MaxBullet, 5), [5] = (PlayerStatType.Damage, 2), [6] = (PlayerStatType.CriticalOdd, 0.05f),
            [7] = (PlayerStatType.CriticalDamage, 0.2f), [8] = (PlayerStatType.Penetrate, 1), [9] = (PlayerStatType.FireSpeed, -20),
            [101] = (PlayerStatType.Health, 0),
        };
        foreach (var (id, stat) in expected)
        {
            var decorator = factory.GetItemDecorator(id);
            Assert.Equal(stat, (decorator.Decorator.Type, decorator.Decorator.Value));
            // Each decorator carries the same data that GetItem returns for that ID.
            Assert.Equal(factory.GetItem(id), decorator.Data);
        }
    }

    [Fact]
    public void ItemSpawn_DrawsBox1Rows_InProportionToTheirRate_AndAnUnknownBoxThrows()
    {
        IItemSpawnSystem spawn = new TabledItemSpawnSystem();
        // Box 1's rates sum to 27 (thirteen items at 1, plus 10 and 4), so 27000 draws expect 1000
        // per rate unit. Each count must fall within ±20%, for example 8000 to 12000 for item 0.
        const int draws = 27000;
        var counts = new Dictionary<int, int>();
        for (int i = 0; i < draws; i++)
        {
            var data = spawn.LoadItemSpawnData(1);
            // Item 0 comes with amount 0, and any other item with amount 1.
            Assert.Equal(data.ID == 0 ? 0 : 1, data.Amount);
            counts[data.ID] = counts.GetValueOrDefault(data.ID) + 1;
        }
        // Box 1 rates: item 0 ×10, item 1 ×4, every other item ×1, of 27.
        var rates = new[] { 2, 3, 4, 5, 6, 7, 8, 9, 102, 202, 301, 401, 402 }.ToDictionary(id => id, id => 1);
        rates[0] = 10;
        rates[1] = 4;
        // Every listed item must be drawn at least once, and no other item may appear.
        Assert.Equal(rates.Keys.OrderBy(k => k), counts.Keys.OrderBy(k => k));
        foreach (var (item, rate) in rates)
            Assert.InRange(counts[item], draws * rate / 27 * 0.8, draws * rate / 27 * 1.2);

        // Box 2 is absent, so loading it throws.
        Assert.Throws<KeyNotFoundException>(() => spawn.LoadItemSpawnData(2));
    }

    [Fact]
    public void MissionFactory_LoadsMissionData_AndItsModel()
    {
        IMissionFactory factory = new TabledMissionFactory();
        var data = factory.LoadMissionData(3);
        // The title, mobile title, info and mobile info IDs of mission 3 step by 100 from 2003.
        Assert.Equal((3, 2003, 2103, 2203, 2303, 102, 3, 3, 3, true, "Soldier"),
            (data.ID, data.TitleID, data.MobileTitleID, data.InfoID, data.MobileInfoID, data.Reward, data.MissionPoint, data.SpawnID, data.SpawnPoint, data.IsRewardGun, data.Owner));
        Assert.False(factory.LoadMissionData(2).IsRewardGun);

        var model = factory.LoadMissionModel(5);
        // The model wraps the same data that LoadMissionData returns.
        Assert.Equal(factory.LoadMissionData(5), model.Data);
    }

    [Fact]
    public void MissionFactory_DailyMissions_AreThreeDifferentOfTheDay_AndADayPastTheTableUsesTheLastDay()
    {
        IMissionFactory factory = new TabledMissionFactory();
        // Allowed missions per day. Day 9 is expected to draw from day 3's set.
        var dayMissions = new Dictionary<int, int[]> { [1] = new[] { 1, 2, 3 }, [2] = new[] { 2, 3, 4, 5 }, [3] = new[] { 4, 5, 6 }, [9] = new[] { 4, 5, 6 } };
        // Twenty rounds exercise the random pick. Each pick must be three distinct IDs from that
        // day's set, and day 2 offers four, so one is left out each time.
        for (int i = 0; i < 20; i++)
        {
            foreach (var (day, missions) in dayMissions)
            {
                var ids = factory.LoadDailyMission(day).Select(m => m.ID).ToArray();
                Assert.Equal(3, ids.Distinct().Count());
                Assert.All(ids, id => Assert.Contains(id, missions));
            }
        }
    }

    [Fact]
    public void MissionFactory_SpawnerCount_ByDifficulty_LastRowPastTheTable_UnknownDifficultyLogsAndUsesColumn1()
    {
        IMissionFactory factory = new TabledMissionFactory();
        // Counts by difficulty 1 to 4: day 2 gives 1, 2, 3, 3 and day 30 gives 2, 3, 3, 4.
        Assert.Equal(new[] { 1, 2, 3, 3 }, new[] { 1, 2, 3, 4 }.Select(d => factory.GetDailySpawnerCount(2, d)));
        Assert.Equal(new[] { 2, 3, 3, 4 }, new[] { 1, 2, 3, 4 }.Select(d => factory.GetDailySpawnerCount(30, d)));

        int count = -1;
        // Difficulty 7 gives a count of 2 for day 3 and logs an error.
        var output = GameRun.Capture(() => count = factory.GetDailySpawnerCount(3, 7));
        Assert.Equal(2, count);
        Assert.Contains("[error] 7 difficulty is not found", output);
    }

    [Fact]
    public void MonsterFactory_LoadsSpawnLists_Stats_AndRandomSpawnsFromTheTable()
    {
        IMonsterFactory factory = new TabledMonsterFactory();
        Assert.Equal(new[] { (1, 1), (2, 1), (0, 0), (0, 0) }, factory.LoadMonsterSpawnData(2).MonsterSpawnList);

        var stat = factory.LoadMonsterStat(2);
        // Tuple order is HP, Type, Attack, Speed, DamageReduction, Cooldown.
        Assert.Equal((20, 2, 8, 3f, 0f, 800f), (stat.HP, stat.Type, stat.Attack, stat.Speed, stat.DamageReduction, stat.Cooldown));

        // Each of sixty random loads must equal the list of row 1, 2 or 3, and all three must
        // appear.
        var tableLists = new[] { 1, 2, 3 }.Select(id => factory.LoadMonsterSpawnData(id).MonsterSpawnList).ToList();
        var seen = new HashSet<int>();
        for (int i = 0; i < 60; i++)
        {
            var list = factory.LoadRandomMonsterSpawnData().MonsterSpawnList;
            var index = tableLists.FindIndex(l => l.SequenceEqual(list));
            Assert.NotEqual(-1, index);
            seen.Add(index);
        }
        Assert.Equal(3, seen.Count);
    }

    [Fact]
    public void PlayerStatFactory_GivesDefaultStatsAndWeapon_ByDifficulty()
    {
        IPlayerStatModelFactory factory = new TabledPlayerStatModelFactory();
        var model = factory.LoadStatModelByDifficulty(1);
        Assert.Equal(1, model.ID);
        // Difficulty 1 carries exactly these five stats, and difficulty 4 lowers Speed from 4 to
        // 3.5.
        Assert.Equal(new Dictionary<PlayerStatType, float>
        {
            [PlayerStatType.Health] = 150, [PlayerStatType.Speed] = 4, [PlayerStatType.Damage] = 2,
            [PlayerStatType.CriticalOdd] = 0.05f, [PlayerStatType.CriticalDamage] = 0,
        }, Stats(model));
        Assert.Equal(3.5f, Stats(factory.LoadStatModelByDifficulty(4))[PlayerStatType.Speed]);
        Assert.Equal(new[] { 201, 102, 101, 101 }, new[] { 1, 2, 3, 4 }.Select(factory.GetPlayerDefaultWeaponID));
    }

    [Fact]
    public void WeaponFactory_LoadsDataAndModel_WithEveryStat()
    {
        IWeaponModelFactory factory = new TabledWeaponModelFactory();
        var data = factory.LoadData(402);
        Assert.Equal(("Double Barrel", 402), (data.Name, data.ID));

        var model = factory.LoadModel(402);
        Assert.Equal((402, "Double Barrel", 1902), (model.ID, model.Name, model.InfoID));
        // Weapon 402 carries all 13 stats. IsSingleLoader is 1 here and 0 for weapon 102.
        Assert.Equal(new Dictionary<PlayerStatType, float>
        {
            [PlayerStatType.Damage] = 8, [PlayerStatType.CriticalOdd] = 0.05f, [PlayerStatType.CriticalDamage] = 1.5f,
            [PlayerStatType.FireNum] = 7, [PlayerStatType.CostBulletCount] = 2, [PlayerStatType.MultipleFireInterval] = 0,
            [PlayerStatType.BulletAngle] = 8, [PlayerStatType.BulletSpeed] = 18, [PlayerStatType.FireSpeed] = 600,
            [PlayerStatType.IsSingleLoader] = 1, [PlayerStatType.Penetrate] = 1, [PlayerStatType.MaxBullet] = 8,
            [PlayerStatType.ReloadTime] = 2200,
        }, Stats(model));
        Assert.Equal(0, Stats(factory.LoadModel(102))[PlayerStatType.IsSingleLoader]);
    }

    [Fact]
    public void WeaponFactory_ModelsAreClones_AndAMissingIdWarnsAndGivesNull()
    {
        IWeaponModelFactory factory = new TabledWeaponModelFactory();
        var first = factory.LoadModel(101);
        ((List<PlayerStatDecorator>)first.Decorators).Clear();
        var second = factory.LoadModel(101);
        Assert.NotSame(first, second);
        Assert.Equal(13, second.Decorators.Count());
        Assert.Equal(10, Stats(second)[PlayerStatType.Damage]);
        Assert.Equal("Pistol", second.Name);

        WeaponModel missing = null;
        // An unknown ID returns null with a warning instead of throwing.
        var output = GameRun.Capture(() => missing = factory.LoadModel(999));
        Assert.Null(missing);
        Assert.Contains("[warning] Weapon Table does not contains 999", output);
    }

    [Fact]
    public void GameValueLoader_ReadsAValueByName()
    {
        IGameValueLoader loader = new TabledGameValueLoader();
        // Values are looked up by GameValue name, and ROLL_TIME reads 0.3.
        Assert.Equal(0.3f, loader.LoadSingle(GameValue.ROLL_TIME));
    }
}
