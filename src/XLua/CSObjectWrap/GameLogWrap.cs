/*
 * Binds GameLog to Lua for xLua: __Register puts Log and LogError on the class table, and each
 * binding checks the Lua stack before calling the C# method. Every binding catches C# exceptions
 * and turns them into Lua errors that carry the exception text. Each binding returns the number of
 * values it left on the stack.
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

using XLua;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;

    public class GameLogWrap
    {
        public static void __Register(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(GameLog);
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

            // The class table is sized for the two functions registered next.
            Utils.BeginClassRegister(type, L, __CreateInstance, 3, 0, 0);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "Log", _m_Log_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "LogError", _m_LogError_xlua_st_);
            Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // An instance is created only when exactly one value is on the stack. Any other
                // count falls through to the argument error.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    GameLog gameLog = new GameLog();
                    translator.Push(L, gameLog);
                    return 1;
                }
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to GameLog constructor!");
        }

        /// <summary>
        /// Accepts nil as well as strings, since the C# string parameters can be null.
        /// </summary>
        static bool IsStringOrNil(RealStatePtr L, int index)
        {
            return LuaAPI.lua_isnil(L, index) || LuaAPI.lua_type(L, index) == LuaTypes.LUA_TSTRING;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_Log_xlua_st_(RealStatePtr L)
        {
            try
            {
                int argCount = LuaAPI.lua_gettop(L);

                // Three strings or nils call Log with all of them, and two call it with a null
                // message, as the C# default would. Any other count, or a non-string argument such
                // as a number, reaches the error below.
                if (argCount == 3 && IsStringOrNil(L, 1) && IsStringOrNil(L, 2) && IsStringOrNil(L, 3))
                {
                    string fileName = LuaAPI.lua_tostring(L, 1);
                    string method = LuaAPI.lua_tostring(L, 2);
                    string str = LuaAPI.lua_tostring(L, 3);
                    GameLog.Log(fileName, method, str);
                    // Returns 0 because nothing is pushed back to Lua.
                    return 0;
                }
                if (argCount == 2 && IsStringOrNil(L, 1) && IsStringOrNil(L, 2))
                {
                    string fileName = LuaAPI.lua_tostring(L, 1);
                    string method = LuaAPI.lua_tostring(L, 2);
                    GameLog.Log(fileName, method, null);
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            // Raised for a wrong argument count or type, and names the method.
            return LuaAPI.luaL_error(L, "invalid arguments to GameLog.Log!");
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_LogError_xlua_st_(RealStatePtr L)
        {
            try
            {
                int argCount = LuaAPI.lua_gettop(L);

                if (argCount == 3 && IsStringOrNil(L, 1) && IsStringOrNil(L, 2) && IsStringOrNil(L, 3))
                {
                    string fileName = LuaAPI.lua_tostring(L, 1);
                    string method = LuaAPI.lua_tostring(L, 2);
                    string str = LuaAPI.lua_tostring(L, 3);
                    GameLog.LogError(fileName, method, str);
                    return 0;
                }
                if (argCount == 2 && IsStringOrNil(L, 1) && IsStringOrNil(L, 2))
                {
                    string fileName = LuaAPI.lua_tostring(L, 1);
                    string method = LuaAPI.lua_tostring(L, 2);
                    GameLog.LogError(fileName, method, null);
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to GameLog.LogError!");
        }
    }
}
