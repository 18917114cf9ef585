/*
 * Tests of the level helpers in LandTools: the cached default land, info.json save and read, block
 * and shadow sprites built from a level folder, land file listing, coroutine image loading, and
 * UpdateManager's per-frame action. Sprites load asynchronously, so the tests advance frames with
 * Scene.Until and Scene.Frames before they check the renderers.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    private string levels;

    public LevelTests()
    {
        Scene.New();
        levels = Path.Combine(Application.persistentDataPath, "levels");
    }

    /// <summary>
    /// Writes a level folder holding the given info.json text and images 4 by 2 PNGs named 0.png,
    /// 1.png and so on, and returns the folder path.
    /// </summary>
    private string Level(string name, string info, int images)
    {
        string path = Path.Combine(levels, name);
        Directory.CreateDirectory(path);
        File.WriteAllText(path + "/info.json", info);
        for (int i = 0; i < images; i++)
        {
            File.WriteAllBytes(path + "/" + i + ".png", Scene.Png(4, 2, 200, 10, 10));
        }
        return path;
    }

    [Fact]
    public void TheDefaultLandIsReadOnFirstUseAndAgainAfterNull()
    {
        // Land is read on first access and then cached: the same object comes back until the
        // property is set to null, and the next read builds a new one.
        LandTools.Land = null;
        Land land = LandTools.Land;
        Assert.Equal("新手关卡", land.land_name);
        Assert.Same(land, LandTools.Land);
        LandTools.Land = null;
        Assert.NotSame(land, LandTools.Land);
    }

    [Fact]
    public void ASavedLevelReadsBackEqualAndAFolderWithoutInfoThrows()
    {
        Land land = new Land { width = 3, height = 5, texture = "Textures/4_1", land_index = 2, show = true, land_name = "two" };
        LandTools.SaveLevel(levels + "/saved", land);
        Land read = LandTools.FillLand(levels + "/saved");
        Assert.Equal(new object[] { 3, 5, "Textures/4_1", 2, true, "two" },
            new object[] { read.width, read.height, read.texture, read.land_index, read.show, read.land_name });
        // The levels root has no info.json of its own, so FillLand throws FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => LandTools.FillLand(levels));
    }

    [Fact]
    public void FillLevelMakesTheBlocksAndTintsTheShadows()
    {
        // The tint texture's colour is 25, 90, 90, and the expected shadow colour is that colour
        // plus 0.8 per channel: red is 25/255 + 0.8, about 0.898.
        File.WriteAllBytes(Application.dataPath + "/Resources/Textures/tint.png", Scene.Png(2, 2, 25, 90, 90));
        string path = Level("1_1", "{\"width\":2,\"height\":6,\"texture\":\"Textures/tint\",\"land_index\":7,\"show\":true,\"land_name\":\"1_1\"}", 2);
        Land land = new Land { width = 9, height = 1 };
        // FillLevel keeps the passed width of 9, while height 6, texture, index, show and name
        // come from info.json.
        LandTools.FillLevel(path, ref land);
        Assert.Equal(new object[] { 9, 6, "Textures/tint", 7, true, "1_1" },
            new object[] { land.width, land.height, land.texture, land.land_index, land.show, land.land_name });
        SpriteRenderer[] front = LandTools._g.GetComponentsInChildren<SpriteRenderer>();
        SpriteRenderer[] back = LandTools._g2.GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(2, front.Length);
        Assert.Equal(2, back.Length);

        // frames counts the waiting predicate's calls, so Frames(600 - frames) brings the total to
        // about 600 frames however long the loads took.
        int frames = -1;
        Scene.Until(() => ++frames >= 0 && front.Concat(back).All(x => x.sprite != null));
        Scene.Frames(600 - frames);
        Assert.All(front.Concat(back), (x) => Assert.Equal(4, x.sprite.texture.width));
        Assert.All(back, (x) => Assert.Equal(new[] { 25 / 255f + 0.8f, 90 / 255f + 0.8f, 90 / 255f + 0.8f }, new[] { x.color.r, x.color.g, x.color.b }, new FloatNear()));
        Assert.All(front, (x) => Assert.Equal(new[] { 1f, 1f, 1f }, new[] { x.color.r, x.color.g, x.color.b }, new FloatNear()));
        Assert.All(back, (x) => Assert.InRange(x.color.a, 0f, 0.5f));
        Assert.All(front, (x) => Assert.InRange(x.color.a, 0.8f, 1f));
        // The shadow alpha changes again within a hundred frames, so it keeps animating after the
        // fade.
        float before = back[0].color.a;
        Scene.Frames(100);
        Assert.NotEqual(before, back[0].color.a);

        // The blocks are gone only after a frame has run, which is why the child count is checked
        // after Frames(1).
        land.ClearBlock();
        Scene.Frames(1);
        Assert.Equal(0, LandTools._g.transform.childCount);
        // This info.json has no land_index and no show; for this land name the shadow takes the
        // fixed colour 243, 241, 190 instead of the tinted texture colour.
        string guide = Level("guide", "{\"width\":1,\"height\":1,\"texture\":\"Textures/tint\",\"land_name\":\"新手指引\"}", 1);
        LandTools.FillLevel(guide, ref land);
        Scene.Frames(600);
        SpriteRenderer shadow = LandTools._g2.GetComponentInChildren<SpriteRenderer>();
        Assert.Equal(new[] { 243 / 255f, 241 / 255f, 190 / 255f }, new[] { shadow.color.r, shadow.color.g, shadow.color.b }, new FloatNear());
    }

    private class FloatNear : System.Collections.Generic.IEqualityComparer<float>
    {
        /// <summary>
        /// Values within 0.01 of each other compare equal, so GetHashCode returns one constant and
        /// values that compare equal always hash alike.
        /// </summary>
        public bool Equals(float x, float y) { return System.Math.Abs(x - y) < 0.01f; }
        public int GetHashCode(float x) { return 0; }
    }

    [Fact]
    public void LandFilesAreListedFromDataAndPersistentFolders()
    {
        // Files are listed only from folders directly under Lands, so skipped.json, one folder
        // deeper, is left out. AndroidGetLandFiles lists the folders under the persistent Lands.
        Assert.Throws<DirectoryNotFoundException>(() => LandTools.GetLandFiles());
        Directory.CreateDirectory(Application.dataPath + "/Lands/a/deeper");
        File.WriteAllText(Application.dataPath + "/Lands/a/info.json", "{}");
        File.WriteAllText(Application.dataPath + "/Lands/a/deeper/skipped.json", "{}");
        Assert.Equal(new[] { "info.json" }, LandTools.GetLandFiles().Select(f => f.Name));
        Directory.CreateDirectory(Application.persistentDataPath + "/Lands/b");
        Assert.Equal(new[] { "b" }, LandTools.AndroidGetLandFiles().Select(d => d.Name));
    }

    [Fact]
    public void LoadImageGivesASpriteOrLeavesItNull()
    {
        string file = Path.Combine(Application.persistentDataPath, "picture.png");
        File.WriteAllBytes(file, Scene.Png(3, 5, 1, 2, 3));
        SpriteRenderer image = new GameObject("Image").AddComponent<SpriteRenderer>();
        IEnumerator load = LandTools.LoadImage("file://" + file, image);
        UpdateManager.Instance.IEnumeratorHandler(load);
        Scene.Until(() => image.sprite != null);
        Assert.Equal(new[] { 3, 5 }, new[] { image.sprite.texture.width, image.sprite.texture.height });
        Assert.Equal("file://" + file, image.sprite.name);

        bool done = false;
        // A URL that fails clears the sprite set by the first load, so the Then wrapper's flag
        // marks the end of the coroutine.
        UpdateManager.Instance.IEnumeratorHandler(Then(LandTools.LoadImage(Scene.Server() + "missing.png", image), () => done = true));
        Scene.Until(() => done);
        Assert.Null(image.sprite);
    }

    /// <summary>
    /// Relies on the handler running the yielded enumerator to its end before this one resumes.
    /// </summary>
    private static IEnumerator Then(IEnumerator first, System.Action after)
    {
        yield return first;
        after();
    }

    [Fact]
    public void UpdateManagerRunsItsActionEachFrame()
    {
        int count = 0;
        UpdateManager.Instance.update = () => count++;
        Scene.Frames(3);
        Assert.Equal(3, count);
    }
}
