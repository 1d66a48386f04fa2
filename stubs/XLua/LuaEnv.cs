// Stand-in for xLua over the MoonSharp interpreter: LuaEnv, LuaTable, ObjectTranslator, the
// attributes, and xLua's `CS` global and `typeof` for the loaded C# types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace XLua
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Property)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; }
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) => Flag = flag;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Property)]
    public class CSharpCallLuaAttribute : Attribute { }

    public class ObjectTranslator
    {
        internal ObjectTranslator(LuaEnv pEnv) => Env = pEnv;
        internal LuaEnv Env { get; }
    }

    public class LuaEnv : IDisposable
    {
        private static readonly List<Action<LuaEnv, ObjectTranslator>> s_initers = new List<Action<LuaEnv, ObjectTranslator>>();
        private Script m_script;

        static LuaEnv()
        {
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            // Touching the generated register runs its static constructor, which calls AddIniter.
            RuntimeHelpers.RunClassConstructor(typeof(CSObjectWrap.XLua_Gen_Initer_Register__).TypeHandle);
        }

        public static void AddIniter(Action<LuaEnv, ObjectTranslator> initer) => s_initers.Add(initer);

        public LuaEnv()
        {
            m_script = new Script(CoreModules.Preset_Complete);
            m_script.Options.DebugPrint = text => UnityEngine.Debug.Log("LUA: " + text);
            Global = new LuaTable(this, m_script.Globals);
            CSharpTypes.Install(m_script);
            var translator = new ObjectTranslator(this);
            foreach (var initer in s_initers)
                initer(this, translator);
        }

        internal Script Script => m_script ?? throw new InvalidOperationException("LuaEnv is disposed");

        public LuaTable Global { get; }

        /// <summary>Runs a chunk and returns its results; a Lua error raises an exception.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            if (chunk == null)
                throw new ArgumentNullException(nameof(chunk));
            // A Lua error surfaces here as MoonSharp's own exception type, whereas xLua's DoString
            // throws LuaException.
            var result = Script.DoString(chunk, env?.Table, chunkName);
            if (result.Type == DataType.Void)
                return Array.Empty<object>();
            if (result.Type == DataType.Tuple)
                return result.Tuple.Select(v => v.ToObject()).ToArray();
            return new[] { result.ToObject() };
        }

        /// <summary>
        /// Tick does nothing in this stub, whereas xLua's Tick releases Lua references that were
        /// queued for release by collected C# wrappers.
        /// </summary>
        public void Tick() { }

        /// <summary>
        /// Dispose here only drops the interpreter, so any later use of Script throws
        /// InvalidOperationException; xLua's Dispose closes the Lua state.
        /// </summary>
        public void Dispose() => m_script = null;
    }

    public class LuaTable
    {
        private readonly LuaEnv m_env;
        internal Table Table { get; }

        internal LuaTable(LuaEnv pEnv, Table pTable)
        {
            m_env = pEnv;
            Table = pTable;
        }

        public T Get<T>(string key) => Get<string, T>(key);

        public TValue Get<TKey, TValue>(TKey key) => (TValue)Convert(m_env, Table.Get(DynValue.FromObject(Table.OwnerScript, key)), typeof(TValue));

        public void Set<TKey, TValue>(TKey key, TValue value) =>
            Table.Set(DynValue.FromObject(Table.OwnerScript, key), DynValue.FromObject(Table.OwnerScript, value));

        public IEnumerable GetKeys() => Table.Keys.Select(k => k.ToObject()).ToArray();

        /// <summary>A Lua function becomes a delegate of the asked type, so C# can call it.</summary>
        internal static object Convert(LuaEnv pEnv, DynValue pValue, Type pType)
        {
            if (pValue.IsNil())
                return null;
            if (typeof(Delegate).IsAssignableFrom(pType) && pValue.Type == DataType.Function)
                return ToDelegate(pEnv, pValue, pType);
            if (pType == typeof(LuaTable) && pValue.Type == DataType.Table)
                return new LuaTable(pEnv, pValue.Table);
            return pValue.ToObject(pType);
        }

        private static Delegate ToDelegate(LuaEnv pEnv, DynValue pFunction, Type pType)
        {
            var invoke = pType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var call = Expression.Call(
                Expression.Constant(new LuaFunction(pEnv, pFunction)),
                typeof(LuaFunction).GetMethod(nameof(LuaFunction.Call)),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))),
                Expression.Constant(invoke.ReturnType, typeof(Type)));
            Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(pType, body, parameters).Compile();
        }

        private class LuaFunction
        {
            private readonly LuaEnv m_env;
            private readonly DynValue m_function;

            public LuaFunction(LuaEnv pEnv, DynValue pFunction)
            {
                m_env = pEnv;
                m_function = pFunction;
            }

            public object Call(object[] pArgs, Type pReturnType)
            {
                var result = m_env.Script.Call(m_function, pArgs);
                return pReturnType == typeof(void) ? null : Convert(m_env, result, pReturnType);
            }
        }
    }

    /// <summary>xLua's `CS` global (CS.Namespace.Type, its constructor, statics and enums) and `typeof`.</summary>
    internal static class CSharpTypes
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static readonly HashSet<string> s_namespaces = new HashSet<string>();

        private static void Index()
        {
            if (s_types.Count > 0)
                return;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(t => t.IsPublic && !t.IsGenericTypeDefinition))
                {
                    s_types[type.FullName] = type;
                    var ns = type.Namespace;
                    while (!string.IsNullOrEmpty(ns))
                    {
                        s_namespaces.Add(ns);
                        ns = ns.Contains('.') ? ns.Substring(0, ns.LastIndexOf('.')) : null;
                    }
                }
            }
        }

        public static void Install(Script pScript)
        {
            var typeTables = new Dictionary<Table, Type>();
            pScript.Globals["CS"] = Namespace(pScript, "", typeTables);
            pScript.Globals["typeof"] = DynValue.NewCallback((context, args) =>
            {
                var value = args[0];
                if (value.Type == DataType.Table && typeTables.TryGetValue(value.Table, out var type))
                    return UserData.Create(type);
                throw new ScriptRuntimeException("typeof expects a CS type");
            });
        }

        private static Table Namespace(Script pScript, string pPath, Dictionary<Table, Type> pTypeTables)
        {
            var table = new Table(pScript);
            var meta = new Table(pScript);
            meta["__index"] = DynValue.NewCallback((context, args) =>
            {
                Index();
                var name = args[1].String;
                var path = pPath.Length == 0 ? name : pPath + "." + name;
                DynValue result;
                if (s_types.TryGetValue(path, out var type))
                    result = DynValue.NewTable(TypeTable(pScript, type, pTypeTables));
                else if (s_namespaces.Contains(path))
                    result = DynValue.NewTable(Namespace(pScript, path, pTypeTables));
                else
                    return DynValue.Nil;
                table.Set(name, result);
                return result;
            });
            table.MetaTable = meta;
            return table;
        }

        /// <summary>A type: indexing reads its static members and enum values, calling it runs a constructor.</summary>
        private static Table TypeTable(Script pScript, Type pType, Dictionary<Table, Type> pTypeTables)
        {
            var statics = UserData.CreateStatic(pType);
            var table = new Table(pScript);
            var meta = new Table(pScript);
            meta["__index"] = DynValue.NewCallback((context, args) =>
            {
                var name = args[1].String;
                if (pType.IsEnum && Enum.IsDefined(pType, name))
                    return UserData.Create(Enum.Parse(pType, name));
                return statics.UserData.Descriptor.Index(pScript, null, args[1], true) ?? DynValue.Nil;
            });
            meta["__newindex"] = DynValue.NewCallback((context, args) =>
            {
                statics.UserData.Descriptor.SetIndex(pScript, null, args[1], args[2], true);
                return DynValue.Void;
            });
            meta["__call"] = DynValue.NewCallback((context, args) =>
            {
                var ctorArgs = Enumerable.Range(1, args.Count - 1).Select(i => args[i]).ToArray();
                var constructor = statics.UserData.Descriptor.Index(pScript, null, DynValue.NewString("__new"), true);
                if (constructor == null || constructor.IsNil())
                    return UserData.Create(Activator.CreateInstance(pType));
                return pScript.Call(constructor, ctorArgs);
            });
            table.MetaTable = meta;
            pTypeTables[table] = pType;
            return table;
        }
    }
}

namespace XLua.Cast
{
    /// <summary>xLua's cast wrappers; Utils.cs imports the namespace.</summary>
    public class Any<T>
    {
        public Any(T pValue) => Target = pValue;
        public T Target { get; }
    }
}
