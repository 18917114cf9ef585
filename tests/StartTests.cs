/*
 * Starts GameStart against the test server and checks, within one frame, that main.lua ran, the
 * Main and Pop UI roots were registered, and a TalkingData session started. It then waits for the
 * config and checks that its label is A or B and matches both PlayerPrefs and GetUserLabel.
 */
using AlroZa;
using RenteNor.Config;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameStartSetsTheManagersGoingAgainstTheServer()
    {
        Scene.New();
        // gameObjectsDic is static and outlives earlier tests, so it is cleared before checking
        // what GameStart registers.
        UIManager.gameObjectsDic.Clear();
        Scene.ResetConfig();
        GameStart start = new GameObject("Main").AddComponent<GameStart>();
        start.serverURL = Scene.Server();
        start.configURL = Scene.Server() + "config.json?version={0}&time={1}";

        Scene.Frames(1);
        Assert.Contains("[main][main] main.lua ran", Scene.Log.ToString());
        Assert.True(UIManager.gameObjectsDic.ContainsKey("Main"));
        Assert.True(UIManager.gameObjectsDic.ContainsKey("Pop"));
        Assert.Contains("TalkingData.SessionStarted", Scene.Log.ToString());
        Scene.Until(() => ConfigManager<GameConfig>.Instance.GetConfig() != null);
        string label = ConfigManager<GameConfig>.Instance.GetConfig().userLabel;
        Assert.Contains(label, new[] { "A", "B" });
        Assert.Equal(label, PlayerPrefs.GetString("userLabel"));
        Assert.Equal(label, ConfigManager<IGameConfig>.GetUserLabel());
    }
}
