/*
 * Writes "[fileName][method] str" to Unity's normal or error log; a null str leaves nothing after
 * the closing bracket and space.
 */
using UnityEngine;
using XLua;

[XLua.LuaCallCSharp]
public class GameLog
{
    public static void Log(string fileName, string method, string str = null)
    {
        Debug.Log("[" + fileName + "][" + method + "] " + str);
    }

    public static void LogError(string fileName, string method, string str = null)
    {
        Debug.LogError("[" + fileName + "][" + method + "] " + str);
    }
}
