/*
 * Type lists for xLua's code-generation attributes, one for C# types called from Lua and one for
 * Lua-called-from-C#; both start empty.
 */
using System.Collections.Generic;
using XLua;

namespace Game.Lua
{
    public static class LuaTypes
    {
        [LuaCallCSharp(GenFlag.No)]
        public static List<System.Type> LuaCallCSharpTypes = new List<System.Type>();

        [CSharpCallLua]
        public static List<System.Type> CSharpCallLuaTypes = new List<System.Type>();
    }
}
