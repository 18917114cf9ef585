// Stand-in for xLua (the Lua binding Unity games use), running a real Lua 5.4 through KeraLua.
// This file: attributes, LuaDLL (the C calls the generated wraps use), LuaEnv, LuaTable,
// LuaFunction, ObjectTranslatorPool and Utils (the wraps' register protocol).
// Rule kept everywhere: no Lua error is ever raised from C# (a longjmp across managed frames kills
// the process). C# reports errors with an error marker that the Lua-side trampoline raises.
using System;
using System.Collections.Generic;
using System.Text;
using KeraLua;
using KLua = KeraLua.Lua;

namespace XLua
{
    public enum GenFlag { No = 0, GCOptimize = 1 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public readonly GenFlag Flag;

        public LuaCallCSharpAttribute() { }

        public LuaCallCSharpAttribute(GenFlag flag) => Flag = flag;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public readonly Type Type;

        public MonoPInvokeCallbackAttribute(Type type) => Type = type;
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public enum LuaTypes
    {
        LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN = 1, LUA_TLIGHTUSERDATA = 2, LUA_TNUMBER = 3,
        LUA_TSTRING = 4, LUA_TTABLE = 5, LUA_TFUNCTION = 6, LUA_TUSERDATA = 7, LUA_TTHREAD = 8
    }

    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        internal KLua state;
        internal ObjectTranslator translator;
        internal readonly List<CustomLoader> loaders = new List<CustomLoader>();
        internal bool disposed;
        private LuaTable global;

        public LuaEnv()
        {
            state = new KLua(true);
            state.Encoding = Encoding.UTF8;
            // The state is closed by Dispose only, never from the finalizer thread.
            GC.SuppressFinalize(state);
            translator = new ObjectTranslator(this);
            ObjectTranslatorPool.Instance.Add(state.Handle, translator);
            translator.Boot(state);
        }

        public LuaTable Global
        {
            get
            {
                if (global == null)
                {
                    state.RawGetInteger(LuaRegistry.Index, 2);
                    global = new LuaTable(state.Ref(LuaRegistry.Index), this);
                }
                return global;
            }
        }

        /// <summary>Runs a chunk; returns its results, or null when there are none.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            if (chunk.Length > 0 && chunk[0] == '\uFEFF')
            {
                chunk = chunk.Substring(1);
            }
            int top = state.GetTop();
            if (state.LoadBuffer(Encoding.UTF8.GetBytes(chunk), chunkName) != LuaStatus.OK)
            {
                string message = ObjectTranslator.ErrorText(state, -1);
                state.SetTop(top);
                throw new LuaException(message);
            }
            if (env != null)
            {
                env.PushSelf(state);
                if (state.SetUpValue(-2, 1) == null)
                {
                    state.Pop(1);
                }
            }
            translator.Call(state, 0, -1, top);
            return translator.PopValues(state, top);
        }

        public LuaTable NewTable()
        {
            state.NewTable();
            return new LuaTable(state.Ref(LuaRegistry.Index), this);
        }

        /// <summary>require asks each loader in turn; a loader returning null has not found it.</summary>
        public void AddLoader(CustomLoader loader) => loaders.Add(loader);

        /// <summary>require of this name calls the initer and returns what it pushed.</summary>
        public void AddBuildin(string name, LuaDLL.lua_CSFunction initer)
        {
            int top = state.GetTop();
            translator.PushHelper(state, "buildins");
            state.PushString(name);
            translator.PushFunc(state, initer);
            state.RawSet(-3);
            state.SetTop(top);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            ObjectTranslatorPool.Instance.Remove(state.Handle);
            state.Close();
        }
    }

    /// <summary>A registry reference to a Lua value; Dispose releases it.</summary>
    public abstract class LuaBase : IDisposable
    {
        protected internal int luaReference;
        protected internal LuaEnv luaEnv;
        private bool disposed;

        internal LuaBase(int reference, LuaEnv env)
        {
            luaReference = reference;
            luaEnv = env;
        }

        internal void PushSelf(KLua s) => s.RawGetInteger(LuaRegistry.Index, luaReference);

        public virtual void Dispose()
        {
            // Never called from a finalizer: an undisposed reference simply leaks.
            if (!disposed && !luaEnv.disposed)
            {
                luaEnv.state.Unref(LuaRegistry.Index, luaReference);
            }
            disposed = true;
        }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(int reference, LuaEnv env) : base(reference, env) { }

        public void Get<TKey, TValue>(TKey key, out TValue value) => value = (TValue)Run("get", typeof(TValue), key);

        public TValue Get<TValue>(string key) => (TValue)Run("get", typeof(TValue), key);

        public void Set<TKey, TValue>(TKey key, TValue value) => Run("set", null, key, value);

        public void SetMetaTable(LuaTable metaTable) => Run("setmt", null, metaTable);

        /// <summary>Calls a boot helper (get, set, setmt) on this table under lua_pcall.</summary>
        private object Run(string helper, Type resultType, params object[] args)
        {
            KLua s = luaEnv.state;
            ObjectTranslator tr = luaEnv.translator;
            int top = s.GetTop();
            s.CheckStack(args.Length + 8);
            tr.PushHelper(s, helper);
            PushSelf(s);
            foreach (object arg in args)
            {
                tr.Push(s.Handle, arg);
            }
            tr.Call(s, args.Length + 1, resultType == null ? 0 : 1, top);
            try
            {
                return resultType == null ? null : tr.GetObject(s.Handle, -1, resultType);
            }
            finally
            {
                s.SetTop(top);
            }
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference, LuaEnv env) : base(reference, env) { }

        /// <summary>Calls the function; returns its results, or null when there are none.</summary>
        public object[] Call(params object[] args)
        {
            KLua s = luaEnv.state;
            ObjectTranslator tr = luaEnv.translator;
            int top = s.GetTop();
            int n = args == null ? 0 : args.Length;
            s.CheckStack(n + 8);
            PushSelf(s);
            for (int i = 0; i < n; i++)
            {
                tr.Push(s.Handle, args[i]);
            }
            tr.Call(s, n, -1, top);
            return tr.PopValues(s, top);
        }

        /// <summary>Used by delegates built over this function: one result, converted.</summary>
        internal object Invoke(object[] args, Type returnType)
        {
            object[] results = Call(args);
            if (returnType == typeof(void))
            {
                return null;
            }
            object r = results == null || results.Length == 0 ? null : results[0];
            if (r == null)
            {
                return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
            }
            return returnType.IsInstanceOfType(r) ? r : ObjectTranslator.ConvertValue(r, returnType);
        }
    }

    public class ObjectTranslatorPool
    {
        public static readonly ObjectTranslatorPool Instance = new ObjectTranslatorPool();
        private readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        /// <summary>The translator of L's state; L may be a coroutine thread of that state.</summary>
        public ObjectTranslator Find(IntPtr L)
        {
            ObjectTranslator translator;
            if (translators.TryGetValue(L, out translator))
            {
                return translator;
            }
            translators.TryGetValue(KLua.FromIntPtr(L).MainThread.Handle, out translator);
            return translator;
        }

        internal void Add(IntPtr L, ObjectTranslator translator) => translators[L] = translator;

        internal void Remove(IntPtr L) => translators.Remove(L);
    }

    /// <summary>
    /// The register protocol of the generated wraps. BeginObjectRegister pushes the type's method,
    /// getter and setter tables; BeginClassRegister sets the creator and pushes the class table and
    /// its static getter and setter tables. RegisterFunc stores a trampolined function in the table
    /// at idx; the End calls pop the three tables.
    /// </summary>
    public static class Utils
    {
        public const int OBJ_META_IDX = -4;
        public const int METHOD_IDX = -3;
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        public const int CLS_IDX = -3;
        public const int CLS_GETTER_IDX = -2;
        public const int CLS_SETTER_IDX = -1;

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
            => PushRecordTables(L, translator, type, "methods", "getters", "setters");

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer, LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
            => KLua.FromIntPtr(L).Pop(3);

        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            KLua s = KLua.FromIntPtr(L);
            if (creator != null)
            {
                s.RawGetInteger(LuaRegistry.Index, translator.TypeRecord(s, type));
                s.PushString("creator");
                translator.PushFunc(s, creator);
                s.RawSet(-3);
                s.Pop(1);
            }
            PushRecordTables(L, translator, type, "cls", "cgetters", "csetters");
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func)
        {
            KLua s = KLua.FromIntPtr(L);
            s.PushString(name);
            ObjectTranslatorPool.Instance.Find(L).PushFunc(s, func);
            s.RawSet(idx - 2);
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
            => KLua.FromIntPtr(L).Pop(3);

        private static void PushRecordTables(IntPtr L, ObjectTranslator translator, Type type, string a, string b, string c)
        {
            KLua s = KLua.FromIntPtr(L);
            s.CheckStack(8);
            s.RawGetInteger(LuaRegistry.Index, translator.TypeRecord(s, type));
            string[] fields = { a, b, c };
            for (int i = 0; i < 3; i++)
            {
                s.PushString(fields[i]);
                s.RawGet(-2 - i);
            }
            s.Remove(-4);
        }
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        /// <summary>The first value luaL_error returns; the trampoline turns it into error(msg).</summary>
        internal static readonly IntPtr ErrorMarker = new IntPtr(0x7E7E1A5E);

        public static int lua_gettop(IntPtr L) => KLua.FromIntPtr(L).GetTop();

        public static LuaTypes lua_type(IntPtr L, int index) => (LuaTypes)(int)KLua.FromIntPtr(L).Type(index);

        public static bool lua_isnil(IntPtr L, int index) => KLua.FromIntPtr(L).Type(index) == LuaType.Nil;

        /// <summary>A string, a number as text, or null for anything else.</summary>
        public static string lua_tostring(IntPtr L, int index) => ObjectTranslator.Str(KLua.FromIntPtr(L), index);

        public static double lua_tonumber(IntPtr L, int index) => KLua.FromIntPtr(L).ToNumber(index);

        public static bool lua_toboolean(IntPtr L, int index) => KLua.FromIntPtr(L).ToBoolean(index);

        public static void lua_pushboolean(IntPtr L, bool value) => KLua.FromIntPtr(L).PushBoolean(value);

        public static int xlua_tointeger(IntPtr L, int index)
        {
            KLua s = KLua.FromIntPtr(L);
            return s.IsInteger(index) ? (int)s.ToInteger(index) : (int)s.ToNumber(index);
        }

        /// <summary>
        /// Does not raise: pushes the error marker and the message and returns 2, so the function
        /// returning this value makes its Lua trampoline call error(message).
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            KLua s = KLua.FromIntPtr(L);
            s.CheckStack(2);
            s.PushLightUserData(ErrorMarker);
            s.PushString(message);
            return 2;
        }

        /// <summary>No protobuf library can be had: require "pb" gives an empty module table.</summary>
        public static int LoadProtobuf(IntPtr L)
        {
            KLua.FromIntPtr(L).NewTable();
            return 1;
        }
    }
}
