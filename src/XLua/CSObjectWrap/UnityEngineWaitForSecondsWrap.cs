/*
 * Exposes UnityEngine.WaitForSeconds to Lua as a class with no instance members, whose constructor
 * callback builds an instance from one number.
 */
using System;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;


namespace XLua.CSObjectWrap
{
    public class UnityEngineWaitForSecondsWrap
    {
		static XLua.LuaDLL.lua_CSFunction bzr = null;
		public UnityEngineWaitForSecondsWrap()
        {
        }
		public static void __Register(System.IntPtr L)
        {
			//UnityEngine.WaitForSeconds
			ObjectTranslator Translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type _type = typeof(UnityEngine.WaitForSeconds);
			// The zero counts and null member tables give instances no Lua-visible methods or
			// fields.
			Utils.BeginObjectRegister(_type, L, Translator, 0, 0, 0, 0, -1);

			Utils.EndObjectRegister(_type, L, Translator, null, null, null, null, null);
			
			Utils.BeginClassRegister(_type, L, __CreateInstance, 1, 0, 0);

			Utils.EndClassRegister(_type, L, Translator);
        }

		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
		static int __CreateInstance(System.IntPtr L)
        {
			try {
                ObjectTranslator Translator = ObjectTranslatorPool.Instance.Find(L);
                
			
                // A __call passes the class table at index 1, so WaitForSeconds(0.5) fills two
                // slots with the seconds at index 2.
                if(Lua.lua_gettop(L) == 2 && LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)
				{
					// Lua numbers are doubles, so the value is narrowed to the constructor's float
					// parameter.
					float _s = (float)LuaAPI.lua_tonumber(L, 2);
					
					UnityEngine.WaitForSeconds gen_ret = new UnityEngine.WaitForSeconds(_s);
					Translator.Push(L, gen_ret);
                    return 1;
				}
				
			}
			catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
			// Reached when the argument count or type does not match.
			return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.WaitForSeconds constructor!");
        }
    }
}
