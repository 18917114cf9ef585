using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A level as info.json stores it (public fields), and at run time its blocks: one per image of the level
/// folder, a sprite in LandTools' front layer and its shadow in the back layer.
/// </summary>
public class Land
{
    public int width;
    public int height;
    // Name of the land's picture under Resources.
    public string texture;
    public int land_index;
    public bool show;
    public string land_name;

    private List<GameObject> blocks = new List<GameObject>();

    public void ClearBlock()
    {
        foreach (GameObject block in blocks)
        {
            Object.Destroy(block);
        }
        blocks.Clear();
    }

    public void Setup(string path)
    {
        string[] images = Directory.GetFiles(path).Where(f => f.EndsWith(".png") || f.EndsWith(".jpg")).OrderBy(f => f).ToArray();
        foreach (string image in images)
        {
            string url = "file://" + Path.GetFullPath(image);
            string name = Path.GetFileNameWithoutExtension(image);
            blocks.Add(CreateBlock(name, LandTools._g, url));
            blocks.Add(CreateBlock(name + "_shadow", LandTools._g2, url));
        }
    }

    private GameObject CreateBlock(string name, GameObject layer, string url)
    {
        GameObject block = new GameObject(name);
        block.transform.SetParent(layer.transform);
        block.transform.localPosition = Vector3.zero;
        SpriteRenderer renderer = block.AddComponent<SpriteRenderer>();
        UpdateManager.Instance.IEnumeratorHandler(LandTools.LoadImage(url, renderer));
        return block;
    }

    /// <summary>
    /// Moves each block in to its place from a small random offset.
    /// </summary>
    public void DoMoveEffact()
    {
        foreach (GameObject block in blocks)
        {
            Vector3 place = block.transform.localPosition;
            block.transform.localPosition = place + (Vector3)(UnityEngine.Random.insideUnitCircle * 0.1f);
            block.transform.DOLocalMove(place, 0.5f);
        }
    }
}

public static class LandEffectExtensions
{
    /// <summary>
    /// Plays the tween back and forth for ever.
    /// </summary>
    public static Tweener Load(this Tweener tweener)
    {
        return tweener.SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Loops the renderer's alpha between from and to, one way in duration seconds.
    /// </summary>
    public static Tweener PlayLoadAplha(this SpriteRenderer renderer, float from, float to, float duration)
    {
        Color color = renderer.color;
        color.a = from;
        renderer.color = color;
        return renderer.DOFade(to, duration).Load();
    }
}

public class CalculationColor
{
    /// <summary>
    /// The average colour of a picture under Resources.
    /// </summary>
    public static Color32 GetRGBA(string texture)
    {
        Color32[] pixels = Resources.Load<Texture2D>(texture).GetPixels32();
        long r = 0, g = 0, b = 0, a = 0;
        foreach (Color32 pixel in pixels)
        {
            r += pixel.r;
            g += pixel.g;
            b += pixel.b;
            a += pixel.a;
        }
        int count = System.Math.Max(pixels.Length, 1);
        return new Color32((byte)(r / count), (byte)(g / count), (byte)(b / count), (byte)(a / count));
    }

    public static float GetHue(Color color)
    {
        float h, s, v;
        Color.RGBToHSV(color, out h, out s, out v);
        return h;
    }
}
