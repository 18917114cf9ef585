/*
 * Binds a Lua table to a Unity component. Once a table is assigned, either directly or by running
 * a script through LuaManager, InitLuaFunc writes this component, its GameObject, its Transform
 * and a child-lookup function into the table. It then reads back the table's Start, Update,
 * FixedUpdate, LateUpdate and OnDestroy functions. Unity's lifecycle methods call each function
 * that exists, passing the table as its only argument.
 */
using System;
using UnityEngine;
using XLua;

namespace AlroZa
{
    public class LuaBehaviour : MonoBehaviour
    {
        // Lua lifecycle functions.
        private Action<object> luaStart;
        private Action<object> luaUpdate;
        private Action<object> fixedUpdate;
        private Action<object> luaLateUpdate;
        private Action<object> luaOnDestroy;
        private Action<object> luaOnMouseDown;
        private Action<object> luaOnMouseUp;

        // Lua variables.
        private LuaTable _luaObj;
        /// <summary>
        /// Set by InitLuaFunc so a table is wired only once; a later assignment replaces the table
        /// but keeps the functions fetched from the first one.
        /// </summary>
        private bool initialized;

        // External access fields.
        public string luaFile = string.Empty;
        public LuaTable luaObj
        {
            get { return _luaObj; }
            // Assigning a table initializes it at once, so a table set before Start already has
            // its fields and functions in place.
            set
            {
                _luaObj = value;
                Init();
            }
        }
        // Initialization
        public void Init()
        {
            if (initialized) return;
            if (luaObj != null)
            {
                InitLuaFunc();
            }
        }
        public void LoadLuaFile(string luaPath)
        {
            // The script's result is cast with as, so a script returning anything other than a
            // table leaves luaObj null and Init does nothing.
            luaObj = Singleton<LuaManager>.Instance.ExecuteScriptAtPath(luaPath) as LuaTable;
        }

        private void InitLuaFunc()
        {
            initialized = true;
            // For use in lua scripts.
            GetControlDelegate control = GetControl0;
            // GetControl0 ignores its first parameter, so a Lua call such as
            // obj:GetControl("Image", "Panel/Icon") can fill arg0 with the table itself.
            luaObj.Set("GetControl", control);
            luaObj.Set("controller", this);
            luaObj.Set("gameObject", gameObject);
            luaObj.Set("transform", transform);
            // Pull Lua references.
            luaObj.Get("Start", out luaStart);
            luaObj.Get("Update", out luaUpdate);
            luaObj.Get("FixedUpdate", out fixedUpdate);
            luaObj.Get("LateUpdate", out luaLateUpdate);
            luaObj.Get("OnDestroy", out luaOnDestroy);
        }

        public UnityEngine.Object GetControl(string typeName, string uri, Transform findTrans)
        {
            return GetControl(typeName, uri, findTrans, true);
        }
        public delegate UnityEngine.Object GetControlDelegate(object arg0, string arg1, string arg2);
        public UnityEngine.Object GetControl0(object arg0, string typeName, string uri)
        {
            return GetControl(typeName, uri);
        }
        public UnityEngine.Object GetControl(string typeName, string uri)
        {
            return GetControl(typeName, uri, null, true);
        }
        public UnityEngine.Object GetControl(string typeName, string uri, Transform findTrans, bool isLog)
        {
            // With no search root given, the lookup starts at this component's Transform, and uri
            // is a path relative to it, such as "Panel/Button".
            if (findTrans == null)
                findTrans = transform;
            Transform childT = findTrans.Find(uri);
            if (childT == null)
            {
                return null;
            }
            // The string "GameObject" selects the child object itself; any other name goes to
            // GetComponent(string), which yields null when no such component exists.
            if (typeName == "GameObject")
            {
                return childT.gameObject;
            }
            else
            {
                return childT.GetComponent(typeName);
            }
        }

        // Mono methods.
        public void Start()
        {
            Init();
            if (luaStart != null)
            {
                luaStart(luaObj);
            }
        }
        public void Update()
        {
            if (luaUpdate != null)
            {
                luaUpdate(luaObj);
            }
        }
        void FixedUpdate()
        {
            if (fixedUpdate != null)
            {
                fixedUpdate(luaObj);
            }
        }
        public void LateUpdate()
        {
            if (luaLateUpdate != null)
            {
                luaLateUpdate(luaObj);
            }
        }
        // Called when the behaviour is destroyed.
        public void OnDestroy()
        {
            // The Lua OnDestroy runs while the table is still valid; the table is disposed only
            // afterwards.
            if (luaOnDestroy != null)
            {
                luaOnDestroy(luaObj);
            }
            luaOnDestroy = null;
            luaUpdate = null;
            luaStart = null;
            if (luaObj != null)
            {
                luaObj.Dispose();
            }
        }
    }
}
