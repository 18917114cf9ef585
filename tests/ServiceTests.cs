/*
 * Tests the game's services: loading the remote config, analytics events, device ids, ads driven
 * from Lua, keyed object storage, password encryption, time and text helpers, and logging. The
 * constructor builds a fresh scene and resets the config singleton before each test. Most tests
 * then check results either directly or by searching the console output captured in Scene.Log.
 * Count supports the tests that must know how many times something was attempted, not just whether
 * it happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using RenteNor;
using RenteNor.Config;
using RenteNor.Encrypt;
using RenteNor.Utils;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test; without
    /// ResetConfig, a config loaded in one test would still be held by the ConfigManager singleton
    /// in the next.
    /// </summary>
    public ServiceTests()
    {
        Scene.New();
        Scene.ResetConfig();
    }

    /// <summary>
    /// Regex.Escape makes the text match literally, so a colon or dot in it is not read as a
    /// pattern; matches are counted over everything logged since Scene.New.
    /// </summary>
    private static int Count(string text)
    {
        return Regex.Matches(Scene.Log.ToString(), Regex.Escape(text)).Count;
    }

    [Fact]
    public void TheConfigOfTheStoredLabelIsLoadedElseOneByRatio()
    {
        // Init needs a MonoBehaviour host; an UpdateManager on a new GameObject is enough for
        // that.
        MonoBehaviour host = new GameObject("Host").AddComponent<UpdateManager>();
        // With "B" stored under userLabel, the loaded config is expected to carry label B, so the
        // stored label picks the config.
        PlayerPrefs.SetString("userLabel", "B");
        GameConfig loaded = null;
        // The URL is passed as a template with two format placeholders; the callback keeps
        // whatever config Init delivers.
        ConfigManager<GameConfig>.Instance.Init(host, Scene.Server() + "config.json?v={0}&t={1}", (c) => loaded = c);
        Scene.Until(() => loaded != null);
        Assert.Equal("B", loaded.userLabel);
        // GetConfig must return the very object handed to the callback, not a copy.
        Assert.Same(loaded, ConfigManager<GameConfig>.Instance.GetConfig());

        GameConfigGroup<GameConfig> group = new GameConfigGroup<GameConfig>
        {
            configs = new[] { new GameConfig { userLabel = "A", labelRatio = 0 }, new GameConfig { userLabel = "C", labelRatio = 100 } }
        };
        // "unknown" matches no label, so the pick falls back to the ratios; with ratios 0 and 100,
        // only C can be chosen, which makes the result fixed.
        Assert.Equal("C", group.GetConfigByLabel("unknown").userLabel);
        // A matching label is returned even though its ratio is 0, so the label wins over the
        // ratio.
        Assert.Equal("A", group.GetConfigByLabel("A").userLabel);
    }

    [Fact]
    public void TheConfigLoadIsRetriedEveryFiveSecondsWhileTheServerIsDown()
    {
        MonoBehaviour host = new GameObject("Host").AddComponent<UpdateManager>();
        // FreePort releases its port before returning, so nothing listens there and every request
        // fails.
        ConfigManager<GameConfig>.Instance.Init(host, "http://127.0.0.1:" + Scene.FreePort() + "/config.json", null);
        // Each attempt logs "config url:" once. With retries five seconds apart, the third attempt
        // comes at least ten seconds of game time after the first.
        Scene.Until(() => Count("config url:") == 3);
        Assert.True(Time.time > 10f);
        // Failed attempts never set a config.
        Assert.Null(ConfigManager<GameConfig>.Instance.GetConfig());
    }

    [Fact]
    public void AnEmptyConfigBodyIsRetriedUntilItParses()
    {
        MonoBehaviour host = new GameObject("Host").AddComponent<UpdateManager>();
        string file = Path.Combine(Application.persistentDataPath, "config.json");
        // An empty body is a reply that arrives but cannot be parsed, unlike the failed connection
        // in the test above.
        File.WriteAllText(file, "");
        GameConfig loaded = null;
        ConfigManager<GameConfig>.Instance.Init(host, new Uri(file).AbsoluteUri, (c) => loaded = c);
        // Two logged attempts show the empty body was retried rather than accepted.
        Scene.Until(() => Count("config url:") == 2);
        // Overwriting with the shipped config.json lets the next retry parse and fire the
        // callback.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "config.json"), file, true);
        Scene.Until(() => loaded != null);
    }

    [Fact]
    public void EventsGoToBothAnalyticsWithTheUserLabel()
    {
        PlayerPrefs.SetString("userLabel", "A");
        DataTrackingManager tracking = DataTrackingManager.Instance;
        tracking.InitAppConfig();
        Assert.Contains("ReYun.init " + Constant.ReYunKey, Scene.Log.ToString());
        // InitAppConfig must start both analytics, each with its own key from Constant.
        Assert.Contains("TalkingData.SessionStarted " + Constant.TalkingDataKey + " " + Constant.F, Scene.Log.ToString());

        // A parameterised event goes to TalkingData with the stored label "A" after the event name
        // and each parameter as key=value, and also to ReYun.
        tracking.trackEvent("level", new Dictionary<string, string> { { "id", "3" } });
        Assert.Contains("TrackEventWithParameters level A", Scene.Log.ToString());
        Assert.Contains("id=3", Scene.Log.ToString());
        Assert.Contains("ReYun.setEvent level", Scene.Log.ToString());
        tracking.SetTrackEvent("open");
        // SetTrackEvent adds the device UDID as a udid parameter.
        Assert.Contains("udid=" + DeviceUtils.getDeviceUDID(), Scene.Log.ToString());
        // The second and third arguments become one key=value parameter.
        tracking.SetTrackEventArgs("buy", "item", "sword");
        Assert.Contains("item=sword", Scene.Log.ToString());
        // Without parameters, the event goes to TalkingData's plain TrackEvent.
        tracking.trackEvent("plain");
        Assert.Contains("TalkingData.TrackEvent plain", Scene.Log.ToString());
        UnityEngine.Object.Destroy(tracking.gameObject);
        // Object.Destroy takes effect only after the current frame, so one frame must run before
        // the session-stop line appears.
        Scene.Frames(1);
        Assert.Contains("TalkingData.SessionStoped", Scene.Log.ToString());
    }

    [Fact]
    public void DeviceIdsComeFromTheDevice()
    {
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, DeviceUtils.getDeviceUDID());
        // The IDFA must be exactly 16 lowercase hex digits.
        Assert.Matches("^[0-9a-f]{16}$", DeviceUtils.getDeviceIdfa());
        Assert.Equal(Application.version, DeviceInfo.Instance.GetBaseParameters()["version"]);
    }

    [Fact]
    public void AdsFromLuaReachTheListenerWithTheKey()
    {
        Scene.Lua();
        // Before preloadAd, no reward ad is ready, so "early" reports failed. After it, a rewarded
        // video reports rewarded and then closed, an interstitial reports only closed, and the
        // reward ad is no longer ready once shown. GetAdConfig and the banner use the first config
        // table.
        object[] results = Scene.Run(@"
            local ad = CS.RenteNor.ad.AdManager()
            local calls = {}
            local listener = ad:GetAdShowListener()
            listener.onAdClosed = function(key) table.insert(calls, 'closed:' .. key) end
            listener.onAdRewarded = function(key) table.insert(calls, 'rewarded:' .. key) end
            listener.onAdFailed = function(key) table.insert(calls, 'failed:' .. key) end
            ad:InitAd({ { bannerId = 'b1', interstitialId = 'i1', rewardId = 'r1' }, { bannerId = 'b2' } })
            local before = ad:canShowRewardAd()
            ad:ShowRewardBasedVideoWithKey(listener, 'early')
            ad:preloadAd()
            local after = ad:canShowRewardAd() and ad:canShowInterstitialAd()
            ad:ShowRewardBasedVideoWithKey(listener, 'coins')
            ad:ShowInterstitialWithKey(listener, 'level')
            ad:showBannerAd()
            return before, after, table.concat(calls, ','), ad:GetAdConfig().rewardId, ad:GetAdConfigList().Count, ad:canShowRewardAd()");
        // Lua integers come back as long, hence 2L for the list count.
        Assert.Equal(new object[] { false, true, "failed:early,rewarded:coins,closed:coins,closed:level", "r1", 2L, false }, results);
        Assert.Contains("AdNetwork.ShowBanner b1", Scene.Log.ToString());
    }

    [Serializable]
    public class Progress
    {
        public int level;
        public string name;
    }

    [Fact]
    public void ObjectStorageKeepsObjectsByKeyAndType()
    {
        // Runs once encrypted and once plain; the name includes the flag ("storeTrue",
        // "storeFalse") so the two runs use separate folders.
        foreach (bool encrypt in new[] { true, false })
        {
            ObjectStorage storage = new ObjectStorage("store" + encrypt) { EncryptData = encrypt };
            // Saved without a key, the object is found again by its type alone, as
            // Load<Progress>() shows.
            storage.Save(new Progress { level = 3, name = "a" });
            storage.Save("other", new Progress { level = 4 });
            Assert.Equal(3, storage.Load<Progress>().level);
            Progress target = new Progress();
            // Overwrite copies stored fields into an existing object and returns true when the key
            // exists.
            Assert.True(storage.Overwrite("other", target));
            Assert.Equal(4, target.level);
            Assert.True(storage.Overwrite(target));
            Assert.Equal("a", target.name);
            // Only the plain file shows the field name "level"; the encrypted one must not.
            Assert.Equal(encrypt, !File.ReadAllText(Path.Combine(storage.DataPath, "store" + encrypt, "other")).Contains("level"));
            Assert.True(storage.Remove<Progress>());
            // A second Remove finds nothing and returns false.
            Assert.False(storage.Remove<Progress>());
            Assert.Null(storage.Load<Progress>());
            // RemoveAll also clears entries saved under explicit keys.
            Assert.True(storage.RemoveAll());
            Assert.Null(storage.Load<Progress>("other"));
        }

        ObjectStorage broken = new ObjectStorage("broken");
        // InitDir must create the store's folder before a file can be written into it.
        broken.InitDir();
        File.WriteAllText(Path.Combine(broken.DataPath, "broken", "key"), "not encrypted");
        // Content that cannot be read back makes Load return null and Overwrite return false
        // instead of throwing.
        Assert.Null(broken.Load<Progress>("key"));
        Assert.False(broken.Overwrite("key", new Progress()));
        // Default is one shared instance.
        Assert.Same(ObjectStorage.Default, ObjectStorage.Default);
    }

    [Fact]
    public void EncryptedTextComesBackOnlyWithItsPassword()
    {
        string secret = new Enc("pass", "saltsalt").EncryptString("hello");
        Assert.NotEqual("hello", secret);
        Assert.Equal("hello", new Enc("pass", "saltsalt").DecryptString(secret));
        string other = null;
        // A wrong password may throw CryptographicException or return other text; either way the
        // plaintext must not come back.
        try
        {
            other = new Enc("wrong", "saltsalt").DecryptString(secret);
        }
        catch (CryptographicException)
        {
        }
        Assert.NotEqual("hello", other);
    }

    [Fact]
    public void GameUtilsFormatTimesDaysAndText()
    {
        // 3723000 ms is 3723 s, which is 1 h 2 min 3 s.
        Assert.Equal("01:02:03", GameUtils.formatLeftTime(3723000));
        // 999 ms is under a second and truncates to zero.
        Assert.Equal("00:00:00", GameUtils.formatLeftTime(999));
        // Hours are not wrapped at twelve, so 12 h 10 min shows as 12.
        Assert.Equal("12:10:00", GameUtils.formatLeftTime(12 * GameUtils.HOUR_IN_MILLIS + 10 * GameUtils.MINUTE_IN_MILLIS));
        long now = GameUtils.CurrentTimeMillis();
        Assert.True(GameUtils.isSameDay(now));
        Assert.False(GameUtils.isSameDay(now - GameUtils.DAY_IN_MILLIS));
        // Time 0, the epoch, is never today.
        Assert.False(GameUtils.isSameDay(0));
        long zero = GameUtils.getTodayZeroTime();
        // Today's zero time is a whole multiple of a day in epoch milliseconds.
        Assert.Equal(0, zero % GameUtils.DAY_IN_MILLIS);
        // Any moment in the day maps back to the same zero time.
        Assert.Equal(zero, GameUtils.getTodayZeroTime(zero + 5000));
        // Each pair is written as "key": "value" with a space after the colon; pairs are joined by
        // a comma with no space.
        Assert.Equal("{\"a\": \"1\",\"b\": \"2\"}", GameUtils.DictionaryToJson(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }));
        Assert.Equal("Word", GameUtils.Capitialize("word"));
        // An empty string comes back empty rather than failing on its first letter.
        Assert.Equal(string.Empty, GameUtils.Capitialize(""));
        Assert.Equal(Screen.width, GameUtils.screenBoundsWidth());
        Assert.Equal(Screen.height, GameUtils.screenBoundsHeight());
    }

    [Fact]
    public void GameLogWritesFileMethodAndText()
    {
        GameLog.Log("File", "Method", "text");
        GameLog.LogError("File", "Method", "bad");
        Scene.Lua();
        Scene.Run("CS.GameLog.Log('Lua', 'Run') CS.GameLog.LogError('Lua', 'Run', 'worse')");
        Assert.Contains("[File][Method] text", Scene.Log.ToString());
        Assert.Contains("Error: [File][Method] bad", Scene.Log.ToString());
        // Called from Lua with no text, the line still carries the brackets and a trailing space.
        Assert.Contains("[Lua][Run] ", Scene.Log.ToString());
        Assert.Contains("Error: [Lua][Run] worse", Scene.Log.ToString());
    }
}
