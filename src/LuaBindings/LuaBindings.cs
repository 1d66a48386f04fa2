/*
 * Exposes LuaLogic's file and folder runners to Lua as the globals ExecuteFile and ExecuteFolder,
 * each taking one path string.
 */
using XLua;

namespace LuaBindings
{
    public class LuaBindings
    {
        [LuaCallCSharp(GenFlag.No)]
        public delegate void Binding_Void_String(string pPath);

        /// <summary>
        /// LuaLogic calls this on every load before any script runs, so each new environment has
        /// both globals.
        /// </summary>
        public static void Init(XLua.LuaEnv pEnv)
        {
            pEnv.Global.Set("ExecuteFile", new Binding_Void_String(Game.Lua.LuaLogic.ExecuteFile));
            pEnv.Global.Set("ExecuteFolder", new Binding_Void_String(Game.Lua.LuaLogic.ExecuteFolder));
        }
    }
} 
