using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using AlroZa;
using RenteNor.Config;
using RenteNor.Encrypt;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clear scene whose Application paths point at a fresh copy of the shipped Assets/,
/// with the console (where Debug writes) captured in Log.
/// </summary>
public static class Scene
{
    public static readonly string Root = FindRoot();
    public static StringWriter Log = new StringWriter();
    private static string serverURL;

    public static void New()
    {
        Host.Clear();
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Copy(Path.Combine(Root, "Assets"), Path.Combine(dir, "Assets"));
        Application.dataPath = Path.Combine(dir, "Assets");
        Application.persistentDataPath = Path.Combine(dir, "persistent");
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.SetCurrentDirectory(Root);
        Log = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(Log));
    }

    /// <summary>
    /// Writes LuaScripts/name.lua under StreamingAssets (or dir) in LuaEncryption's format.
    /// </summary>
    public static void Script(string name, string lua, string dir = null)
    {
        dir = dir ?? Application.streamingAssetsPath;
        Directory.CreateDirectory(Path.Combine(dir, "LuaScripts"));
        string text = new Enc(LuaEncryption.Password, LuaEncryption.Salt).EncryptString(lua);
        File.WriteAllText(Path.Combine(dir, "LuaScripts", name + ".lua"), text);
    }

    /// <summary>
    /// Starts the Lua manager with the given main.lua.
    /// </summary>
    public static LuaManager Lua(string main = "")
    {
        Script("main", main);
        Singleton<LuaManager>.Instance.Init();
        return Singleton<LuaManager>.Instance;
    }

    public static object[] Run(string lua)
    {
        return Singleton<LuaManager>.Instance.GlobalLuaEnv.DoString(lua);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.RunFrame();
        }
    }

    /// <summary>
    /// Runs frames until done, for at most ten seconds.
    /// </summary>
    public static void Until(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Host.RunFrame();
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// The game's server stand-in, serving this folder (config.json is copied here).
    /// </summary>
    public static string Server()
    {
        if (serverURL == null)
        {
            int port = FreePort();
            GameServer.Program.Start(port, AppContext.BaseDirectory);
            serverURL = "http://127.0.0.1:" + port + "/";
        }
        return serverURL;
    }

    /// <summary>
    /// A new ConfigManager, as in a fresh start of the program.
    /// </summary>
    public static void ResetConfig()
    {
        typeof(ConfigManager<GameConfig>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// A PNG of one colour, for the tests' own pictures.
    /// </summary>
    public static byte[] Png(int width, int height, byte r, byte g, byte b)
    {
        MemoryStream raw = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
        {
            for (int y = 0; y < height; y++)
            {
                zlib.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    zlib.Write(new byte[] { r, g, b, 255 }, 0, 4);
                }
            }
        }
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        byte[] header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8;
        header[9] = 6;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void Chunk(MemoryStream png, string type, byte[] data)
    {
        byte[] typed = new byte[data.Length + 4];
        Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
        data.CopyTo(typed, 4);
        byte[] number = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number, 0, 4);
        png.Write(typed, 0, typed.Length);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
        }
        BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number, 0, 4);
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        }
        return dir;
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (string dir in Directory.GetDirectories(from))
        {
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
