/*
 * Shared xLua types: an interface exposing a wrapped target, delegates that cast or check a Lua
 * stack slot, enums for Lua type tags, thread status and GC options, and code-generation flags.
 */
using System;
using System.Runtime.InteropServices;

namespace XLua
{

public interface RawObject
{
    object Target
    {
        get;
    }
}

public delegate object ObjectCast(IntPtr L, int idx, object target);

public delegate bool ObjectCheck(IntPtr L, int idx);

/// <summary>
/// Values follow the Lua C API type tags, so they are listed out of numeric order; only the numbers
/// matter.
/// </summary>
public enum LuaTypes
{
	LUA_TNONE          = -1,

	LUA_TNIL           = 0,
	LUA_TNUMBER        = 3,
	LUA_TSTRING        = 4,
	LUA_TBOOLEAN       = 1,
	LUA_TTABLE         = 5,
	LUA_TFUNCTION      = 6,
	LUA_TUSERDATA      = 7,
	LUA_TTHREAD        = 8,
	LUA_TLIGHTUSERDATA = 2,
}

public enum LuaThreadStatus
{
    /// <summary>
    /// The only negative status; the other values run from 0 to 5.
    /// </summary>
    LUA_RESUME_ERROR      = -1,
	LUA_OK        = 0,
	LUA_YIELD     = 1,
	LUA_ERRRUN    = 2,
	LUA_ERRSYNTAX = 3,
	LUA_ERRMEM    = 4,
	LUA_ERRERR    = 5,
}

public enum LuaGCOptions
{
    LUA_GCSTOP = 0,
    LUA_GCRESTART = 1,
    LUA_GCCOLLECT = 2,
    LUA_GCCOUNT = 3,
    LUA_GCCOUNTB = 4,
    LUA_GCSTEP = 5,
    LUA_GCSETPAUSE = 6,
    LUA_GCSETSTEPMUL = 7,
}

public enum GenFlag
{
    No,
    [Obsolete("use GCOptimizeAttribute instead")]
    GCOptimize,
}

/// <summary>
/// Flags enum: values are bits that combine, and Default is the empty set.
/// </summary>
[Flags]
public enum OptimizeFlag
{
    Default = 0,
    PackAsTable = 1,
}

}

namespace XLua.LuaDLL
{

/// <summary>
/// Cdecl matches the signature of a native Lua C function, which takes the state pointer and
/// returns the number of results pushed.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int lua_CSFunction(IntPtr L);

}
