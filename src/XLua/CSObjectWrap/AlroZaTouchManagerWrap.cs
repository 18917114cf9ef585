#if USE_UNI_LUA
using LuaAPI = UniLua.Lua;
using RealStatePtr = UniLua.ILuaState;
using LuaCSFunction = UniLua.CSharpFunctionDelegate;
#else
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
#endif

using UnityEngine;
using XLua;
using System.Collections.Generic;


namespace XLua.CSObjectWrap
{
    public class AlroZaTouchManagerWrap 
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(AlroZa.TouchManager);
            Utils.BeginObjectRegister(type, L, translator, 0, 5, 7, 7, -1);
            
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Reset", _m_Reset);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "ForceUpdate", _m_ForceUpdate);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetTouches", _m_GetTouches);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetUITouches", _m_GetUITouches);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetTouchByFingerId", _m_GetTouchByFingerId);
			
			
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchDown", _g_get_OnTouchDown);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchUp", _g_get_OnTouchUp);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchClick", _g_get_OnTouchClick);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchUpdate", _g_get_OnTouchUpdate);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchDragBegan", _g_get_OnTouchDragBegan);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchDragMove", _g_get_OnTouchDragMove);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "OnTouchDragEnd", _g_get_OnTouchDragEnd);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchDown", _s_set_OnTouchDown);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchUp", _s_set_OnTouchUp);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchClick", _s_set_OnTouchClick);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchUpdate", _s_set_OnTouchUpdate);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchDragBegan", _s_set_OnTouchDragBegan);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchDragMove", _s_set_OnTouchDragMove);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "OnTouchDragEnd", _s_set_OnTouchDragEnd);
            
			
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
			
			
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			try {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				if(LuaAPI.lua_gettop(L) == 1)
				{
					
					AlroZa.TouchManager gen_ret = new AlroZa.TouchManager();
					translator.Push(L, gen_ret);
                    
					return 1;
				}
				
			}
			catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaAPI.luaL_error(L, "invalid arguments to AlroZa.TouchManager constructor!");
            
        }
        
		
        
		
        
        
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_Reset(RealStatePtr L)
        {
            try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                
                
                
                    gen_to_be_invoked.Reset(  );
                    
                    
                    
                    return 0;
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_ForceUpdate(RealStatePtr L)
        {
            try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                
                
                
                    gen_to_be_invoked.ForceUpdate(  );
                    
                    
                    
                    return 0;
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetTouches(RealStatePtr L)
        {
            try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                
            
            
                int gen_param_count = LuaAPI.lua_gettop(L);
            
                if(gen_param_count == 2&& LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TBOOLEAN)
                {
                    bool ignoreHandleFlag = LuaAPI.lua_toboolean(L, 2);
                    
                        System.Collections.Generic.List<AlroZa.TouchTracer> gen_ret = gen_to_be_invoked.GetTouches( ignoreHandleFlag );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                if(gen_param_count == 1) 
                {
                    
                        System.Collections.Generic.List<AlroZa.TouchTracer> gen_ret = gen_to_be_invoked.GetTouches( true );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to AlroZa.TouchManager.GetTouches!");
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetUITouches(RealStatePtr L)
        {
            try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                
            
            
                int gen_param_count = LuaAPI.lua_gettop(L);
            
                if(gen_param_count == 2&& LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TBOOLEAN)
                {
                    bool ignoreHandleFlag = LuaAPI.lua_toboolean(L, 2);
                    
                        System.Collections.Generic.List<AlroZa.TouchTracer> gen_ret = gen_to_be_invoked.GetUITouches( ignoreHandleFlag );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                if(gen_param_count == 1) 
                {
                    
                        System.Collections.Generic.List<AlroZa.TouchTracer> gen_ret = gen_to_be_invoked.GetUITouches( true );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to AlroZa.TouchManager.GetUITouches!");
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetTouchByFingerId(RealStatePtr L)
        {
            try {
            
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                
                
                    
                    int fingerId = LuaAPI.xlua_tointeger(L, 2);
                    
                        AlroZa.TouchTracer gen_ret = gen_to_be_invoked.GetTouchByFingerId( fingerId );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    
                    return 1;
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchDown(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchDown);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchUp(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchUp);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchClick(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchClick);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchUpdate(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchUpdate);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchDragBegan(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchDragBegan);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchDragMove(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchDragMove);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_OnTouchDragEnd(RealStatePtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.OnTouchDragEnd);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchDown(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchDown = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchUp(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchUp = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchClick(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchClick = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchUpdate(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchUpdate = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchDragBegan(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchDragBegan = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchDragMove(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchDragMove = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_OnTouchDragEnd(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                AlroZa.TouchManager gen_to_be_invoked = (AlroZa.TouchManager)translator.FastGetCSObj(L, 1);
				
				gen_to_be_invoked.OnTouchDragEnd = (AlroZa.TouchManager.TouchEvent)translator.GetObject(L, 2, typeof(AlroZa.TouchManager.TouchEvent));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
		
		
		
		
    }
}
