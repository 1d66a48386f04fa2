/*
 * Tests LuaLogic, the single shared Lua environment: startup script loading, ExecuteFile and
 * ExecuteFolder called from Lua, and the two reload modes. They also cover how delegates obtained
 * through Get follow each reload, how Lua errors are reported, and the map command executor that
 * places objects from Lua commands. Every test uses the same LuaLogic instance, so tests that
 * create globals or files remove them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Game.Lua;
using UnityEngine;
using Xunit;
using PositionSetter = Game.Lua.LuaGameMapCommandExecutor.PositionSetter;
using ParentSetter = Game.Lua.LuaGameMapCommandExecutor.GameObjectSetter;

public class LuaTests
{
    static LuaLogic Logic => LuaLogic.GetInstance();
    /// <summary>
    /// Prefixes the expression with return and takes the first value Lua returns.
    /// </summary>
    static object Eval(string pLua) => Logic.RunWithoutCaller("return " + pLua, "test")[0];

    /// <summary>Runs PlayerSpawn() under a new parent, as the map commands do, and gives the spawn's position.</summary>
    static Vector3 SpawnUnderNewParent()
    {
        var parent = new GameObject("LuaParent");
        try
        {
            // The parent is made the current parent through the Lua global SetCurrentParent, the
            // same way map commands set it.
            Logic.Env.Global.Get<ParentSetter>("SetCurrentParent")(parent);
            Logic.RunWithoutCaller("PlayerSpawn()", "test");
            // PlayerSpawn must create exactly one child under the current parent.
            var spawn = Assert.Single(parent.transform.Cast<Transform>());
            return spawn.position;
        }
        finally
        {
            // The parent is destroyed even when an assert fails; the position has already been
            // read by then.
            UnityEngine.Object.Destroy(parent);
        }
    }

    [Fact]
    public void Starting_RunsLuaMain_ThenTheDiskScripts_FirstPassFirst_WithoutTheGeneratedOne()
    {
        Assert.NotNull(Logic.Env.Global.Get<ParentSetter>("SetCurrentParent"));
        Assert.NotNull(Logic.Env.Global.Get<PositionSetter>("SetCurrentPos"));
        // LoadedScripts shows FirstPass running before Override and the generated script not
        // running at all.
        Assert.Equal("FirstPass,Override", Eval("table.concat(LoadedScripts, ',')"));
    }

    [Fact]
    public void ExecuteFile_FromLua_RunsAResourcesScript()
    {
        // Both globals are cleared first, so only ExecuteFile('LuaMain') can define them again.
        Logic.RunWithoutCaller("SetCurrentPos = nil TeamBase = nil", "test");
        Logic.RunWithoutCaller("ExecuteFile('LuaMain')", "test");
        Assert.Equal("function,function", Eval("type(SetCurrentPos) .. ',' .. type(TeamBase)"));
    }

    [Fact]
    public void ExecuteFolder_FromLua_RunsFirstPassFirst_AndSkipsGenerated()
    {
        // A unique folder name under the build output's Resources/Lua keeps runs from clashing.
        var name = "Test" + Guid.NewGuid().ToString("N");
        var folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Lua", name);
        Directory.CreateDirectory(folder);
        try
        {
            File.WriteAllText(Path.Combine(folder, "A.txt"), "table.insert(Order, 'A')");
            // Only FirstPass creates Order; if A ran first, table.insert on a nil Order would log
            // an error.
            File.WriteAllText(Path.Combine(folder, "FirstPass.txt"), "Order = { 'FirstPass' }");
            // The generated script would add 'Generated' to Order if it were run.
            File.WriteAllText(Path.Combine(folder, "Z_Generated.txt"), "table.insert(Order, 'Generated')");
            var output = GameRun.Capture(() => Logic.RunWithoutCaller($"ExecuteFolder('{name}')", "test"));
            Assert.DoesNotContain("[error]", output);
            Assert.Equal("FirstPass,A", Eval("table.concat(Order, ',')"));
        }
        finally
        {
            Directory.Delete(folder, true);
            // Order is a global in the shared environment, so it is removed for the following
            // tests.
            Logic.RunWithoutCaller("Order = nil", "test");
        }
    }

    [Fact]
    public void ReloadLuaWithoutDispose_RebindsLuaObjects_ToTheRedefinedFunctions()
    {
        // Get returns a holder whose Value the reloads are expected to replace.
        var setter = Logic.Get<PositionSetter>("SetCurrentPos");
        var before = setter.Value;
        // This reload keeps the same environment and reports the scripts it loaded.
        var output = GameRun.Capture(() => Logic.ReloadLuaWithoutDispose());
        Assert.Contains("[log] LUA: Lua scripts loaded: FirstPass, Override", output);
        Assert.NotSame(before, setter.Value);

        // The old function sets the position of the old LuaMain; only the rebound one reaches the new PlayerSpawn.
        setter.Value(new Vector3(2, 3));
        // It is called after the rebound function, so if it still reached the live state the spawn
        // would end up at (7, 7).
        before(new Vector3(7, 7));
        Assert.Equal(new Vector3(2, 3), SpawnUnderNewParent());
    }

    [Fact]
    public void ReloadLua_BindsLuaObjects_ToTheNewEnv()
    {
        var setter = Logic.Get<PositionSetter>("SetCurrentPos");
        var before = setter.Value;
        // The environment is kept to show that ReloadLua replaces it.
        var oldEnv = Logic.Env;
        var output = GameRun.Capture(() => Logic.ReloadLua());
        Assert.NotSame(oldEnv, Logic.Env);
        Assert.Contains("[log] Lua Loaded", output);
        Assert.Equal("FirstPass,Override", Eval("table.concat(LoadedScripts, ',')"));

        // The delegate taken before the reload is expected to throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => before(Vector3.zero));
        setter.Value(new Vector3(4, 5));
        Assert.Equal(new Vector3(4, 5), SpawnUnderNewParent());
    }

    [Fact]
    public void LuaError_IsLoggedWithTheChunkName_ByRunWithoutCaller_ButThrownByRun()
    {
        // result starts non-null so that Assert.Null proves RunWithoutCaller returned null on the
        // error.
        object[] result = Array.Empty<object>();
        var output = GameRun.Capture(() => result = Logic.RunWithoutCaller("error('boom')", "BadChunk"));
        Assert.Null(result);
        // The first log line names the chunk and the code, and the next line carries Lua's own
        // message.
        Assert.Contains("[error] LuaLogic :: lua error while running lua : BadChunk |  error('boom')", output);
        Assert.Contains("boom", output.Split('\n')[1]);

        // Run throws the Lua error instead of logging it.
        var error = Assert.ThrowsAny<Exception>(() => Logic.Run("error('boom')", null));
        Assert.Contains("boom", error.Message);
    }

    [Fact]
    public void MapCommands_PlaceAMissionPoint_AndTheTeamBase_UnderTheParent()
    {
        // The executor is exercised with the Game scene loaded.
        GameRun.Title();
        var parent = new GameObject("Stage");
        var executor = new LuaGameMapCommandExecutor();
        executor.Init(parent);
        // Each command runs with the parent and position given in its CommandData.
        executor.Execute(new CommandData("MissionPoint(2)", parent, new Vector3(3, 4)));
        executor.Execute(new CommandData("TeamBase()", parent, new Vector3(-5, 6)));

        // Children are in creation order: the mission point first, then the team base.
        var children = parent.transform.Cast<Transform>().ToList();
        Assert.Equal(2, children.Count);
        var point = children[0].GetComponent<MissionPoint>();
        Assert.Equal((2, new Vector3(3, 4)), (point.ID, point.transform.position));

        var teamBase = children[1].GetComponent<GameStageTagObject>();
        Assert.Equal((GameStageTag.TeamBase, new Vector3(-5, 6)), (teamBase.GameTag, teamBase.transform.position));
        // The team base needs a trigger collider tagged TeamBase.
        var trigger = teamBase.GetComponent<BoxCollider2D>();
        Assert.True(trigger.isTrigger);
        Assert.Equal("TeamBase", trigger.tag);

        // An unknown function is logged, not thrown, under a chunk name made from the command's
        // position.
        var output = GameRun.Capture(() => executor.Execute(new CommandData("Nope()", parent, new Vector3(1, 2))));
        Assert.Contains("lua error while running lua : MapCommand(1,2)", output);
        UnityEngine.Object.Destroy(parent);
    }
}
