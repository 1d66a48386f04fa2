/*
 * When the class is first used, its static constructor registers an initializer with LuaEnv; that
 * initializer adds nothing.
 */
using UnityEngine;
using XLua;


namespace XLua.CSObjectWrap
{
    public class XLua_Gen_Initer_Register__
    {
	    static void Init(XLua.LuaEnv luaenv, ObjectTranslator translator)
        {
        }
        
        static XLua_Gen_Initer_Register__()
        {
            XLua.LuaEnv.AddIniter(Init);
        }
    }
    
}
