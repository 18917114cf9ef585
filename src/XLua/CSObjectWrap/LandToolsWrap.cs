/*
 * Binds LandTools to Lua for xLua: __Register puts six static functions on the class table, plus a
 * getter and a setter for Land. Each binding reads its arguments from the Lua stack by position,
 * calls the matching LandTools member, pushes any result and returns the number of values pushed.
 * C# exceptions, including file and JSON errors from the level methods, become Lua errors that
 * carry the exception text.
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

using XLua;
using System.Collections.Generic;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;

    public class LandToolsWrap
    {
        public static void __Register(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(LandTools);
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

            // The counts size the class table for the six functions, the one getter and the one
            // setter registered below.
            Utils.BeginClassRegister(type, L, __CreateInstance, 7, 1, 1);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetLandFiles", _m_GetLandFiles_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "AndroidGetLandFiles", _m_AndroidGetLandFiles_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "FillLevel", _m_FillLevel_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "FillLand", _m_FillLand_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "SaveLevel", _m_SaveLevel_xlua_st_);
            Utils.RegisterFunc(L, Utils.CLS_IDX, "LoadImage", _m_LoadImage_xlua_st_);

            Utils.RegisterFunc(L, Utils.CLS_GETTER_IDX, "Land", _g_get_Land);
            Utils.RegisterFunc(L, Utils.CLS_SETTER_IDX, "Land", _s_set_Land);

            Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Only one value on the stack creates an instance; any other count raises the
                // argument error.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    LandTools landTools = new LandTools();
                    translator.Push(L, landTools);
                    return 1;
                }
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to LandTools constructor!");
        }

        /// <summary>
        /// Takes no arguments and pushes the file list from the Lands folder under
        /// Application.dataPath.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetLandFiles_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                List<System.IO.FileInfo> files = LandTools.GetLandFiles();
                translator.Push(L, files);
                return 1;
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }

        /// <summary>
        /// Pushes directories, not files, from the Lands folder in persistent data.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_AndroidGetLandFiles_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                List<System.IO.DirectoryInfo> dirs = LandTools.AndroidGetLandFiles();
                translator.Push(L, dirs);
                return 1;
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }

        /// <summary>
        /// Arguments are the path, then the Land. The Land is filled in place and pushed back, so
        /// Lua gets the same object, now updated, as its return value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_FillLevel_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                string path = LuaAPI.lua_tostring(L, 1);
                Land land = (Land)translator.GetObject(L, 2, typeof(Land));
                LandTools.FillLevel(path, ref land);
                translator.Push(L, land);
                return 1;
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }

        /// <summary>
        /// Reads only the path argument and pushes a newly deserialized Land that is separate from
        /// the cached Land property.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_FillLand_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                string path = LuaAPI.lua_tostring(L, 1);
                Land land = LandTools.FillLand(path);
                translator.Push(L, land);
                return 1;
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }

        /// <summary>
        /// Takes the path, then the Land, and pushes nothing; a write failure surfaces as a Lua
        /// error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_SaveLevel_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                string path = LuaAPI.lua_tostring(L, 1);
                Land land = (Land)translator.GetObject(L, 2, typeof(Land));
                LandTools.SaveLevel(path, land);
                return 0;
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }

        /// <summary>
        /// Returns the coroutine without starting it. The request is sent only when a caller
        /// iterates it, for example by passing it to a MonoBehaviour's StartCoroutine.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_LoadImage_xlua_st_(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Stack order is URL, then SpriteRenderer; the routine holds the renderer and sets
                // its sprite when it finishes.
                string url = LuaAPI.lua_tostring(L, 1);
                UnityEngine.SpriteRenderer image = (UnityEngine.SpriteRenderer)translator.GetObject(L, 2, typeof(UnityEngine.SpriteRenderer));
                System.Collections.IEnumerator routine = LandTools.LoadImage(url, image);
                translator.PushAny(L, routine);
                return 1;
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }

        /// <summary>
        /// Reading Land from Lua can trigger the first-time load from disk, so a missing default
        /// level file surfaces here as a Lua error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_Land(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                translator.Push(L, LandTools.Land);
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return 1;
        }

        /// <summary>
        /// The new value is read from stack index 1 and replaces the cached Land for all later
        /// reads from C# and Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_Land(RealStatePtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                LandTools.Land = (Land)translator.GetObject(L, 1, typeof(Land));
            }
            catch (System.Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return 0;
        }
    }
}
