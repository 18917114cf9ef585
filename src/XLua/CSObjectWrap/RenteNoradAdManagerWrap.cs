#if USE_UNI_LUA
using LuaAPI = UniLua.Lua;
using RealStatePtr = UniLua.ILuaState;
using LuaCSFunction = UniLua.CSharpFunctionDelegate;
#else
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
#endif

using System;
using XLua;
using System.Collections.Generic;
namespace XLua.CSObjectWrap
{
    public class RenteNoradAdManagerWrap 
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(RenteNor.ad.AdManager);
			Utils.BeginObjectRegister(type, L, translator, 0, 12, 0, 0, -1);
			
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetAdShowListener", _m_GetAdShowListener);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetAdConfig", _m_GetAdConfig);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetAdConfigList", _m_GetAdConfigList);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "InitAd", _m_InitAd);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "showBannerAd", _m_showBannerAd);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "preloadAd", _m_preloadAd);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "preloadInterstitialAd", _m_preloadInterstitialAd);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "preloadRewardAd", _m_preloadRewardAd);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "ShowInterstitialWithKey", _m_ShowInterstitialWithKey);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "ShowRewardBasedVideoWithKey", _m_ShowRewardBasedVideoWithKey);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "canShowRewardAd", _m_canShowRewardAd);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "canShowInterstitialAd", _m_canShowInterstitialAd);
			
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
			
			
			
			Utils.EndClassRegister(type, L, translator);
        }
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    RenteNor.ad.AdManager gen_ret = new RenteNor.ad.AdManager();
					translator.Push(L, gen_ret);
                    
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to RenteNor.ad.AdManager constructor!");
            
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetAdShowListener(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
            
                {
                    
                        RenteNor.ad.AdShowListener gen_ret = gen_to_be_invoked.GetAdShowListener(  );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetAdConfig(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
            
                {
                    
                        RenteNor.Config.AdConfig gen_ret = gen_to_be_invoked.GetAdConfig(  );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_GetAdConfigList(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
            
                {
                    
                        System.Collections.Generic.List<RenteNor.Config.AdConfig> gen_ret = gen_to_be_invoked.GetAdConfigList(  );
                        translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_InitAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
                System.Collections.Generic.List<RenteNor.Config.AdConfig> _adConfigList = (System.Collections.Generic.List<RenteNor.Config.AdConfig>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<RenteNor.Config.AdConfig>));
                
                gen_to_be_invoked.InitAd( _adConfigList );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_showBannerAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    gen_to_be_invoked.showBannerAd(  );
                    
                    
                    
                    return 0;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_preloadAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    gen_to_be_invoked.preloadAd(  );
                    
                    
                    
                    return 0;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_preloadInterstitialAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    gen_to_be_invoked.preloadInterstitialAd(  );
                    
                    
                    
                    return 0;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_preloadRewardAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    gen_to_be_invoked.preloadRewardAd(  );
                    
                    
                    
                    return 0;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_ShowInterstitialWithKey(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
                RenteNor.ad.AdShowListener showListener = (RenteNor.ad.AdShowListener)translator.GetObject(L, 2, typeof(RenteNor.ad.AdShowListener));
                string key = LuaAPI.lua_tostring(L, 3);
                
                gen_to_be_invoked.ShowInterstitialWithKey( showListener, key );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_ShowRewardBasedVideoWithKey(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
                RenteNor.ad.AdShowListener showListener = (RenteNor.ad.AdShowListener)translator.GetObject(L, 2, typeof(RenteNor.ad.AdShowListener));
                string key = LuaAPI.lua_tostring(L, 3);
                
                gen_to_be_invoked.ShowRewardBasedVideoWithKey( showListener, key );
                
                
                
                return 0;
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_canShowRewardAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                        bool gen_ret = gen_to_be_invoked.canShowRewardAd(  );
                        LuaAPI.lua_pushboolean(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_canShowInterstitialAd(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
                RenteNor.ad.AdManager gen_to_be_invoked = (RenteNor.ad.AdManager)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                        bool gen_ret = gen_to_be_invoked.canShowInterstitialAd(  );
                        LuaAPI.lua_pushboolean(L, gen_ret);
                    
                    
                    
                    return 1;
                }
            } catch (System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
		
		
		
    }
}
