/*
 * Contract for holders of Lua values that can be dropped and re-fetched from a new environment.
 */
using XLua;

namespace Game.Lua {
    public interface ILuaObject
    {
        void Release();
        void Reload(LuaEnv pEnv);
    }
}
