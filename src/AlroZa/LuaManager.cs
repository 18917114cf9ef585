/*
 * Owns the Lua environment: Reload creates a fresh LuaEnv, registers the protobuf builtin and a
 * custom loader, then runs the "main" script. getLuaFile reads scripts from the persistent-data
 * folder when it exists, otherwise from streaming assets, and passes them through LuaEncryption's
 * Decrypt. Scripts then run either in the shared global environment or in a table of their own.
 * Import caches each script's result by name, so later imports reuse it instead of running the
 * script again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;


namespace AlroZa
{
    //Lua管理器，初始化Lua环境，加载并执行Lua文件，Lua文件管理（cache管理，定制Loader）
    public class LuaManager : Manager<LuaManager>
    {

        /// <summary>
        /// Keyed by the exact name DoImportScript receives, which Import and TryImport share.
        /// </summary>
        private Dictionary<string, object> _importCache = new Dictionary<string, object>();
        private LuaEnv _luaEnv;
        public bool StreamPath = false;
        public static bool CacheMode = true;
        public LuaEnv GlobalLuaEnv { get { return _luaEnv; } }


        public override void Init()
        {
            // 确定本地路径是否存在
            StreamPath = CommonUtils.CheckDirectory(CommonUtils.GetPersistentDataPath() + "LuaScripts/");
            base.Init();
            Reload();
        }

        static LuaDLL.lua_CSFunction jb;

        public void Reload()
        {
            GC.Collect();
            // Cached results belong to the previous environment, so they are dropped along with
            // it.
            _importCache.Clear();
            _luaEnv = new LuaEnv();
            _luaEnv.AddBuildin("pb", LuaDLL.Lua.LoadProtobuf);

            // The loader is added before "main" runs, so require calls inside it are resolved
            // through GetEncodeLoader.
            _luaEnv.AddLoader(GetEncodeLoader);
            ExecuteScriptAtPath("main");
        }

        private byte[] GetEncodeLoader(ref string filename)
        {
            // The name "InMemory" gets a fixed inline script instead of a file.
            if (filename == "InMemory")//网络层加载协议文件时会调用这里
            {
                string script = "return {ccc = 9999}";
                return System.Text.Encoding.UTF8.GetBytes(script);
            }

            return getLuaFile(filename);
        }

        /// <summary>
        /// 读取字节文本
        /// </summary>
        /// <param name="luaPath"></param>
        /// <returns></returns>
        public byte[] getLuaFile(string luaPath)
        {
            // Dots become backslashes and everything up to the last slash is dropped: "a/ui.login"
            // becomes "ui\login", read from the root plus "LuaScripts/ui\login.lua".
            luaPath = luaPath.Replace('.', '\\');
            luaPath = luaPath.Substring(luaPath.LastIndexOf('/') + 1);
            byte[] file;
            string realPath;
            if (StreamPath)
            {
                realPath = CommonUtils.GetPersistentDataPath() + "LuaScripts/" + luaPath + ".lua";
            }
            else
            {
                realPath = CommonUtils.GetStreamingAssetsPath() + "LuaScripts/" + luaPath + ".lua";
            }

            file = Singleton<LuaEncryption>.Instance.Decrypt(realPath);
            return file;
        }

        public object ExecuteScriptAtPath(string luaPath, bool newEnv = false)
        {
            byte[] CodeStr = getLuaFile(luaPath);
            if (newEnv)
                return ExecuteScriptNewEnv(CodeStr, luaPath);

            return ExecuteScript(CodeStr, luaPath);
        }

        /// <summary>
        /// 生成独立的lua执行环境，主要用于ui界面执行代码
        /// </summary>
        /// <param name="scriptCode"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public LuaTable ExecuteScriptNewEnv(byte[] scriptCode, string file)
        {
            LuaTable scriptEnv = _luaEnv.NewTable();

            // 这里做一个防止篡改的处理，新创建一个Table，该Table的Metatable的索引指向Global
            LuaTable metaTable = _luaEnv.NewTable();
            // Reads of missing names fall through to the globals, while the script's own
            // assignments land in scriptEnv, so plain assignments cannot overwrite globals.
            metaTable.Set("__index", _luaEnv.Global);
            scriptEnv.SetMetaTable(metaTable);
            // Disposing releases only the C# reference; the metatable stays reachable through
            // scriptEnv.
            metaTable.Dispose();

            _luaEnv.DoString(System.Text.Encoding.UTF8.GetString(scriptCode), file, scriptEnv);

            return scriptEnv;
        }

        public object ExecuteScript(byte[] scriptCode, string file = "code")
        {
            object ret;
            ExecuteScript(scriptCode, out ret, file);
            return ret;
        }

        public bool ExecuteScript(byte[] scriptCode, out object ret, string file = "code")//这里返回值最一开始考虑过用ref类型
        {
            object[] retArray = _luaEnv.DoString(System.Text.Encoding.UTF8.GetString(scriptCode), file);
            // A single return value is unwrapped; otherwise ret holds whatever DoString returned,
            // e.g. "return 1, 2" gives a two-element array.
            if (retArray != null && retArray.Length == 1)
            {
                ret = retArray[0];
            }
            else
            {
                ret = retArray;
            }

            return true;
        }

        public object Import(string fileName)
        {
            return DoImportScript(fileName);
        }

        public bool TryImport(string fileName, out object result)
        {
            result = this.DoImportScript(fileName);
            return true;
        }

        private object DoImportScript(string fileName)
        {
            object retScript;
            if (!this._importCache.TryGetValue(fileName, out retScript))
            {
                retScript = ExecuteScriptAtPath(fileName);
                // With CacheMode off, each import runs the script again; with it on, even a null
                // result is stored and reused.
                if (CacheMode)
                    _importCache[fileName] = retScript;
            }
            return retScript;
        }

        public void ClearAllCache()
        {
            this._importCache.Clear();
        }

        public bool ClearCache(string uiLuaPath)
        {
            return this._importCache.Remove(uiLuaPath);
        }
    }
}
