/*
 * Loads and saves level data kept as an info.json file in each level directory, and loads remote
 * images into sprites. FillLand only deserializes a Land, while FillLevel copies a deserialized
 * Land into an existing one and then starts colour and movement tweens on the scene's sprite
 * renderers. The Land property caches one level that is read from disk on first use. LoadImage is
 * a coroutine and does nothing until it is iterated.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using System;
using DG.Tweening;

[XLua.LuaCallCSharp]
public partial class LandTools
{
    private static Land m_land;

    public static Land Land
    {
        get
        {
            // The first read, or any read after Land was set to null, loads the level from a
            // relative path, which resolves against the process working directory.
            if (m_land == null)
            {
                m_land = FillLand("lands/新手关卡/4_1");
            }
            return m_land;
        }

        set
        {
            m_land = value;
        }
    }

    /// <summary>
    /// Collects only files exactly one directory below Lands, such as Lands/A/info.json, and skips
    /// files directly in Lands or nested deeper. A missing Lands directory throws.
    /// </summary>
    public static List<FileInfo> GetLandFiles()
    {
        string m_lands_path = Application.dataPath + @"/Lands/";
        var root = new DirectoryInfo(m_lands_path);
        List<FileInfo> files = new List<FileInfo>();
        var dirs = root.GetDirectories();
        foreach (var item in dirs)
        {
            var temp = item.GetFiles();
            foreach (var file in temp)
            {
                files.Add(file);
            }
        }
        return files;
    }

    public static List<DirectoryInfo> AndroidGetLandFiles()
    {
        string m_lands_path = Application.persistentDataPath + @"/Lands/";
        var root = new DirectoryInfo(m_lands_path);
        var dirs = root.GetDirectories();
        return dirs.ToList();
    }

    /// <summary>
    /// The target's blocks are cleared first, so a failed read of info.json still leaves land
    /// cleared.
    /// </summary>
    public static void FillLevel(string path, ref Land land)
    {
        land.ClearBlock();
        string data = File.ReadAllText(path + @"/info.json");
        Land m_land = LitJson.JsonMapper.ToObject<Land>(data);
        // Size only grows: a land 10 wide filled from a file 8 wide stays 10 wide, and from a file
        // 12 wide it becomes 12. Height follows the same rule.
        if (land.width < m_land.width)
        {
            land.width = m_land.width;
        }
        if (land.height < m_land.height)
        {
            land.height = m_land.height;
        }
        land.Setup(path);
        land.texture = m_land.texture;
        land.DoMoveEffact();
        land.land_index = m_land.land_index;
        land.show = m_land.show;
        land.land_name = m_land.land_name;



        // The texture colour arrives as 0–255 channels and is scaled to 0–1 for the hue test.
        var color = CalculationColor.GetRGBA(land.texture);

        var r = color.r / 255.0f;
        var g = color.g / 255.0f;
        var b = color.b / 255.0f;
        // Below the hue threshold each channel is raised by 0.8, so a red of 51 becomes 0.2 + 0.8
        // = 1.0.
        if (CalculationColor.GetHue(new Color(r, g, b)) < 0.6f)
        {
            r = color.r / 255.0f + 0.8f;
            g = color.g / 255.0f + 0.8f;
            b = color.b / 255.0f + 0.8f;
        }
        // This level name replaces any computed tint with a fixed colour.
        if (land.land_name == "新手指引")
        {
            r = 243.0f / 255.0f;
            g = 241.0f / 255.0f;
            b = 190.0f / 255.0f;
        }
        _g.transform.DOLocalMove(UnityEngine.Random.insideUnitCircle / 700.0f, 10.0f, true).Load();
        _g2.transform.DOLocalMove(-UnityEngine.Random.insideUnitCircle / 700.0f, 10.0f, true).Load();
        float duration = 20f;
        // Renderers under _g2 tint toward the computed colour but keep their own alpha, and those
        // under _g go to white, both over 20 seconds.
        _g2.GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(x => x.DOColor(new Color(r, g, b, x.color.a), duration).Load());
        _g.GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(x => x.DOColor(Color.white, duration).Load());
        _g2.GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(x => x.PlayLoadAplha(0.0f, 0.5f, 10));
        _g.GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(x => x.PlayLoadAplha(0.8f, 1.0f, 10));
    }

    public static Land FillLand(string path)
    {
        string data = File.ReadAllText(path + @"/info.json");
        return LitJson.JsonMapper.ToObject<Land>(data);
    }

    /// <summary>
    /// Creates the directory if needed and overwrites any existing info.json.
    /// </summary>
    public static void SaveLevel(string path, Land _land)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string jsonData = LitJson.JsonMapper.ToJson(_land);
        File.WriteAllText(path + @"/info.json", jsonData);
    }

    /// <summary>
    /// When the response is not 200, sprite stays null and the renderer's sprite is cleared.
    /// </summary>
    public static IEnumerator LoadImage(string url, SpriteRenderer image)
    {
        Sprite sprite = null;
        yield return LoadImage(url, (r) => { 
            sprite = r;
        });
        image.sprite = sprite;

    }
    

    /// <summary>
    /// Builds a sprite that covers the whole texture, with a centred pivot and the URL as its name.
    /// completeAction runs only on HTTP 200, and the request is disposed when the coroutine ends.
    /// </summary>
    private static IEnumerator LoadImage(string url, UnityAction<Sprite> completeAction)
    {
        using UnityWebRequest request = new UnityWebRequest(url);
        DownloadHandlerTexture downloadTexture = new DownloadHandlerTexture(true);
        request.downloadHandler = downloadTexture;
        yield return request.SendWebRequest();
        if (request.responseCode == 200)
        {
            Texture2D newTexture = new Texture2D((int)request.downloadProgress, (int)request.downloadProgress);
            newTexture.LoadImage(request.downloadHandler.data);
            Rect rect = new Rect(0, 0, newTexture.width, newTexture.height);
            Sprite newSprite = Sprite.Create(newTexture, rect, Vector2.one * 0.5f);
            newSprite.name = request.url;
            completeAction(newSprite);
        }
    }
}
