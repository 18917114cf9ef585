/*
 * Tests of LuaManager and the Lua bindings. They cover choosing main from the streaming or
 * persistent folder, Reload, the Import cache, require through the loader and builtins, and how
 * errors cross between Lua and C#. The binding tests drive LuaBehaviour through its Unity messages
 * and reach C# types through CS. Scene.Lua starts a manager from a main script, Scene.Script
 * writes further scripts, and Scene.Run runs a chunk. Lua integers come back as long.
 */
using System;
using System.IO;
using AlroZa;
using UnityEngine;
using XLua;
using Xunit;

public class LuaManagerTests
{
    public LuaManagerTests()
    {
        Scene.New();
    }

    [Fact]
    public void InitRunsMainFromStreamingAssetsOrThePersistentFolderWhenItExists()
    {
        // With main only in streaming assets, StreamPath stays false. After main is also written
        // to the persistent folder, Init reruns from there and StreamPath turns true.
        LuaManager lua = Scene.Lua("where = 'stream'");
        Assert.False(lua.StreamPath);
        Assert.Equal("stream", lua.GlobalLuaEnv.Global.Get<string>("where"));

        Scene.Script("main", "where = 'persistent'", Application.persistentDataPath);
        lua.Init();
        Assert.True(lua.StreamPath);
        Assert.Equal("persistent", lua.GlobalLuaEnv.Global.Get<string>("where"));

        // Reload reruns main in a fresh state: where is set again and extra, set only before the
        // reload, is gone.
        lua.GlobalLuaEnv.DoString("where = nil extra = 1");
        lua.Reload();
        Assert.Equal("persistent", lua.GlobalLuaEnv.Global.Get<string>("where"));
        Assert.Null(lua.GlobalLuaEnv.Global.Get<object>("extra"));
    }

    [Fact]
    public void ExecuteScriptAtPathUnwrapsASingleResult()
    {
        LuaManager lua = Scene.Lua();
        Scene.Script("one", "return 'a'");
        Scene.Script("two", "return 1, 2");
        Scene.Script("none", "x = 1");
        // One result comes back unwrapped, several come back as an object array, and none gives
        // null.
        Assert.Equal("a", lua.ExecuteScriptAtPath("one"));
        Assert.Equal(2, ((object[])lua.ExecuteScriptAtPath("two")).Length);
        Assert.Null(lua.ExecuteScriptAtPath("none"));
    }

    [Fact]
    public void NewEnvKeepsTheScriptsGlobalsAndReadsTheGlobalOnes()
    {
        LuaManager lua = Scene.Lua("shared = 5");
        Scene.Script("view", "own = shared + 1");
        // With true the script runs in its own environment table, which is returned. Reads fall
        // through to the globals, so own is 5 + 1 = 6, and writes stay in the table.
        LuaTable env = (LuaTable)lua.ExecuteScriptAtPath("view", true);
        Assert.Equal(6L, env.Get<long>("own"));
        Assert.Null(lua.GlobalLuaEnv.Global.Get<object>("own"));
    }

    [Fact]
    public void ImportRunsOnceWhileCachingAndAgainAfterClearingOrWithCacheOff()
    {
        LuaManager lua = Scene.Lua("count = 0");
        Scene.Script("counted", "count = count + 1 return count");
        // Trace of count: the first Import runs the script (1) and the second is served from the
        // cache (1). After ClearCache, Import runs it again (2), and TryImport returns that cached
        // 2 without running it. With the cache off, the last two Imports each run it (3, 4).
        lua.Import("counted");
        lua.Import("counted");
        Assert.Equal(1L, lua.GlobalLuaEnv.Global.Get<long>("count"));
        Assert.True(lua.ClearCache("counted"));
        lua.Import("counted");
        object result;
        lua.TryImport("counted", out result);
        Assert.Equal(2L, result);
        lua.ClearAllCache();
        LuaManager.CacheMode = false;
        try
        {
            lua.Import("counted");
            lua.Import("counted");
        }
        finally
        {
            // CacheMode is static, so it is restored even when an Import throws, which keeps it
            // from leaking into other tests.
            LuaManager.CacheMode = true;
        }
        Assert.Equal(4L, lua.GlobalLuaEnv.Global.Get<long>("count"));
    }

    [Fact]
    public void RequireGoesThroughTheLoaderAndTheBuiltins()
    {
        Scene.Script("lib", "return { value = 42 }");
        // require 'ui/lib' finds the script written as lib, InMemory comes from a builtin, and pb
        // yields an empty module table.
        Scene.Lua("lib = require 'ui/lib' mem = require 'InMemory' pb = require 'pb'");
        Assert.Equal(42L, Scene.Run("return lib.value")[0]);
        Assert.Equal(9999L, Scene.Run("return mem.ccc")[0]);
        Assert.Equal("table", Scene.Run("return type(pb)")[0]);
    }

    [Fact]
    public void ErrorsComeBackAsLuaErrorsOrLuaException()
    {
        LuaManager lua = Scene.Lua();
        // Wrong argument types become a Lua error that pcall catches, with a message naming the
        // method.
        object[] wrong = Scene.Run("return pcall(CS.GameLog.Log, 1, {})");
        Assert.False((bool)wrong[0]);
        Assert.Contains("invalid arguments to GameLog.Log", (string)wrong[1]);
        // A C# exception thrown inside a bound call also reaches pcall as a Lua error, marked "c#
        // exception".
        object[] thrown = Scene.Run("return pcall(function() return CS.System.IO.File.ReadAllText('/no/such/file') end)");
        Assert.False((bool)thrown[0]);
        Assert.Contains("c# exception", (string)thrown[1]);
        // Errors that no Lua code catches surface in C# as LuaException.
        Assert.Throws<LuaException>(() => Scene.Run("error('boom')"));
        Assert.Throws<LuaException>(() => Scene.Run("local x = nil + 1"));
        Assert.ThrowsAny<Exception>(() => lua.ExecuteScriptAtPath("missing"));
        // The state still runs chunks after these failures, since each failed call restores the
        // stack top.
        Assert.Equal(2L, Scene.Run("return 1 + 1")[0]);
    }
}

public class LuaBindingTests
{
    public LuaBindingTests()
    {
        Scene.New();
    }

    [Fact]
    public void LuaBehaviourRunsTheTablesMessagesWithSelf()
    {
        Scene.Lua("log = {}");
        Scene.Script("behaviour", @"
            local t = {}
            function t:Start() table.insert(log, 'Start') self.button = self:GetControl('GameObject', 'Panel/Button') self.none = self:GetControl('GameObject', 'Panel/None') end
            function t:FixedUpdate() table.insert(log, 'FixedUpdate') end
            function t:Update() table.insert(log, 'Update:' .. self.gameObject.name) end
            function t:LateUpdate() table.insert(log, 'LateUpdate') end
            function t:OnDestroy() table.insert(log, 'OnDestroy') end
            return t");
        GameObject go = new GameObject("View");
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(go.transform);
        GameObject button = new GameObject("Button");
        button.transform.SetParent(panel.transform);
        LuaBehaviour behaviour = go.AddComponent<LuaBehaviour>();
        behaviour.LoadLuaFile("behaviour");
        LuaTable table = behaviour.luaObj;
        // LoadLuaFile puts controller and transform into the table at once, before any frame has
        // run.
        Assert.Same(behaviour, table.Get<object>("controller"));
        Assert.Same(go.transform, table.Get<object>("transform"));

        Scene.Frames(1);
        // Start ran in the first frame: GetControl found Panel/Button, and the missing path gave
        // nil.
        Assert.Same(button, table.Get<object>("button"));
        Assert.Null(table.Get<object>("none"));
        UnityEngine.Object.Destroy(go);
        Scene.Frames(1);
        string log = (string)Scene.Run("return table.concat(log, ',')")[0];
        // One frame calls Start, then FixedUpdate, Update and LateUpdate. Destroying the object
        // ends the log with OnDestroy.
        Assert.StartsWith("Start,FixedUpdate,Update:View,LateUpdate,", log);
        Assert.EndsWith(",OnDestroy", log);
    }

    [Fact]
    public void LuaTableSetThroughLuaObjBindsAtOnce()
    {
        Scene.Lua();
        LuaBehaviour behaviour = new GameObject("Bound").AddComponent<LuaBehaviour>();
        // Assigning luaObj binds the table at once, so GetControl is there before any frame, and
        // over two frames Start runs just once.
        behaviour.luaObj = (LuaTable)Scene.Run("started = 0 return { Start = function(self) started = started + 1 end }")[0];
        Assert.NotNull(behaviour.luaObj.Get<object>("GetControl"));
        Scene.Frames(2);
        Assert.Equal(1L, Scene.Run("return started")[0]);
    }

    [Fact]
    public void CSReachesWrappedAndReflectedTypes()
    {
        Scene.Lua();
        object[] results = Scene.Run(@"
            CS.GameLog.Log('Lua', 'test', 'from lua')
            local foo = CS.Foo()
            foo:ExtensionMethodFunc(5, 'x')
            local wait = CS.UnityEngine.WaitForSeconds(2)
            local tm = CS.AlroZa.TouchManager.Instance
            local ad = CS.RenteNor.ad.AdManager()
            local go = CS.UnityEngine.GameObject('FromLua')
            return foo, wait, tm:GetTouches().Count, ad:GetAdConfig(), go.transform.childCount,
                CS.AlroZa.UIManager.HadWindow('none'), CS.LandTools.Land.land_name, CS.Foo.m_static_number,
                type(CS.AlroZa.NetworkManager.HasBufferedMessage), type(CS.DataTrackingManager.Instance.trackEvent),
                pcall(CS.FooExtension)");
        Assert.Contains("[Lua][test] from lua", Scene.Log.ToString());
        Foo foo = (Foo)results[0];
        // ExtensionMethodFunc(5, 'x') is expected to leave 35 and "x" in Foo's private fields.
        Assert.Equal(35, foo.m_private_number);
        Assert.Equal("x", foo.m_private_str);
        Assert.IsType<WaitForSeconds>(results[1]);
        Assert.Equal(0L, results[2]);
        Assert.Null(results[3]);
        Assert.Equal(0L, results[4]);
        Assert.Equal(false, results[5]);
        Assert.Equal("新手关卡", results[6]);
        Assert.Equal(10L, results[7]);
        Assert.Equal("function", results[8]);
        Assert.Equal("function", results[9]);
        // Calling the FooExtension class itself fails, so pcall returns false.
        Assert.Equal(false, results[10]);
    }
}
