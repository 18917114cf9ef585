/*
 * Exposes a sample class to Lua through xLua, with static, public and internal fields, static and
 * instance log calls, and an extension method that changes the internal fields.
 */
using UnityEngine;
using XLua;

[XLua.LuaCallCSharp]
public static class FooExtension
{
    /// <summary>
    /// Adds a to the internal number and replaces the internal string with b.
    /// </summary>
    public static void ExtensionMethodFunc(this Foo foo, int a, string b)
    {
        foo.m_private_number += a;
        foo.m_private_str = b;
    }
}

[XLua.LuaCallCSharp]
public class Foo
{
    public static int m_static_number = 10;

    public static string m_static_str = "static_str";

    public int m_public_number = 20;

    public string m_public_str = "public_str";

    internal int m_private_number = 30;

    internal string m_private_str = "private_str";

    public static void StaticFunc()
    {
        GameLog.Log("Foo", "StaticFunc");
    }

    public void PublicFunc()
    {
        GameLog.Log("Foo", "PublicFunc");
    }

    private void PrivateFunc()
    {
        GameLog.Log("Foo", "PrivateFunc");
    }
}
