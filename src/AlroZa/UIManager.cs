/*
 * Keeps named UI layers and a registry of Lua-driven windows, both in static dictionaries shared
 * by all instances. Init creates one empty GameObject per layer name under a parent. Windows are
 * instantiated from Resources prefabs, given LuaView and LuaBehaviour components, parented to a
 * layer and registered under a type key. The static methods create, show, hide and destroy windows
 * by that key, and Clear removes every window while keeping the layers. Instance is set in Awake,
 * so it stays null until a UIManager object has woken.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlroZa
{
    [XLua.LuaCallCSharp]
    public class UIManager : MonoBehaviour
    {
        ///layer物体集合,key为层名，value为其gameObject对象
        public static Dictionary<string, GameObject> gameObjectsDic = new Dictionary<string, GameObject>();
        private static Dictionary<string, LuaView> _dicWindows = new Dictionary<string, LuaView>();
        public static GameObject Parent = null;
        private static UIManager _instance;
        public UIManager() { }

        public static UIManager Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            _instance = this;
        }

        public static void Init(Transform parent, params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // Each argument's ToString gives the layer name; a repeated name makes Add throw,
                // leaving the newly created object unregistered and unparented.
                GameObject layerGo = new GameObject(args[i].ToString());
                gameObjectsDic.Add(args[i].ToString(), layerGo);
                layerGo.transform.SetParent(parent);
                layerGo.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Destroys every window object under each layer but keeps the layers, and forgets the
        /// destroyed windows in _dicWindows.
        /// </summary>
        public void Clear()
        {
            foreach (var item in gameObjectsDic.Values)
            {
                Empty(item);
            }
            _dicWindows.Clear();
        }

        private void Empty(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }

            Transform transform = gameObject.transform;
            // Unity's Destroy takes effect after the current frame, so destroying children while
            // enumerating the Transform does not disturb the loop.
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// 从path加载界面
        /// </summary>
        public static T Load<T>(string resource) where T : UIView
        {
            // The path is a Resources path without extension; each instance gets a new T
            // component.
            Object childPrefab = Resources.Load(resource);
            GameObject childGo = (GameObject)Instantiate(childPrefab);
            T childView = childGo.AddComponent<T>();
            return childView;
        }

        /// <summary>
        /// 从资源管理器中获取lua界面
        /// </summary>
        public static LuaView LoadLuaView(string Layer, string path)
        {
            // An unknown layer name throws KeyNotFoundException here.
            Transform pare = gameObjectsDic[Layer].transform;
            return LoadLuaView(pare, path);
        }

        private static LuaView LoadLuaView(Transform parent, string path)
        {
            LuaView childView = Load<LuaView>(path);
            LuaBehaviour luaBehaviour = childView.gameObject.AddComponent<LuaBehaviour>();
            childView.gameObject.transform.SetParent(parent);
            childView.transform.localPosition = Vector3.zero;
            // The new window is left inactive; ShowWindow calls OnShow right after Init.
            childView.gameObject.SetActive(false);

            return childView;
        }

        /// <summary>
        /// 创建子UIWindow
        /// </summary>
        public static bool CreatWindow(string type, string Path, string Layer)
        {
            // An already registered type counts as success, and nothing new is loaded.
            if (_dicWindows.ContainsKey(type))
            {
                Debug.LogWarning("create existed window, type = " + type);
                return true;
            }

            LuaView winInfo = LoadLuaView(gameObjectsDic[Layer].transform, Path);

            if (winInfo == null)
            {
                Debug.LogError("UIManager,CreateWindow, winInfo == null, type = " + type);
                return false;
            }

            // Init is called with no arguments here, whereas ShowWindow passes a Lua path.
            winInfo.Init();
            _dicWindows.Add(type, winInfo);
            return true;
        }

        /// <summary>
        /// 显示UIWindow(ui如果创建则直接显示, 没有则先创建)
        /// </summary>
        public static LuaView ShowWindow(string type, string Path, string Layer)
        {
            LuaView winInfo;
            // A window already registered is shown again, and the method returns null instead of
            // the view.
            if (_dicWindows.ContainsKey(type))
            {
                Debug.LogWarning("UIManager,ShowWindow,the window not exist. type = " + type);
                winInfo = _dicWindows[type];
                winInfo.OnShow();
                return null;
            }

            winInfo = LoadLuaView(gameObjectsDic[Layer].transform, Path);
            if (winInfo != null)
            {
                // The Lua path is the prefab path plus ".lua", e.g. "UI/Login" gives
                // "UI/Login.lua".
                string luaPath = Path + ".lua";
                winInfo.Init(luaPath);
                winInfo.OnShow();
                _dicWindows.Add(type, winInfo);
            }

            return winInfo;
        }

        /// <summary>
        /// 销毁UIWindow
        /// </summary>
        public static void DestroyWindow(string type)
        {
            if (!_dicWindows.ContainsKey(type))
            {
                Debug.LogWarning("UIManager,DestroyWindow,the window not exist. type = " + type);
                return;
            }

            LuaView winInfo = _dicWindows[type];
            // A null entry stays in the dictionary, since removal happens only inside this branch.
            if (winInfo != null)
            {
                //destroy object
                winInfo.Destroy();
                //revome from dic
                _dicWindows.Remove(type);
            }
        }

        /// <summary>
        /// 隐藏UIWindow(暂时隐藏， 非销毁)
        /// </summary>
        public static void HideWindow(string type)
        {
            if (!_dicWindows.ContainsKey(type))
            {
                Debug.LogWarning("UIManager,HideWindow,the window not exist. type = " + type);
                return;
            }

            LuaView winInfo = _dicWindows[type];
            // Hiding keeps the window registered, so WindowIsShow and ShowWindow still find it.
            if (winInfo != null)
            {
                winInfo.OnHide();
            }
        }

        public static void HideAllWindow()
        {
            foreach (LuaView winInfo in _dicWindows.Values)
            {
                // Only windows whose isShowing flag is set are hidden.
                if (winInfo.isShowing)
                {
                    winInfo.OnHide();
                }
            }
        }

        /// <summary>
        /// 是否含有该UIWindow
        /// </summary>
        public static bool HadWindow(string type)
        {
            if (_dicWindows.ContainsKey(type))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// UIWindow是否已显示出来
        /// </summary>
        public static bool WindowIsShow(string type)
        {
            if (_dicWindows.ContainsKey(type))
            {
                LuaView winInfo = _dicWindows[type];
                return winInfo.isShowing;
            }

            return false;
        }
    }
}
