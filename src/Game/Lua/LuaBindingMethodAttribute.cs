/*
 * Attribute carrying an optional Lua table name and method name, both empty strings when the
 * constructor gets no arguments.
 */
using System;

namespace Game.Lua
{
    public class LuaBindingMethodAttribute : Attribute
    {
        #region Properties

        public string Table { get; }
        public string MethodName { get; }

        #endregion

        public LuaBindingMethodAttribute(string pTable = "", string pFunctionName = "")
        {
            Table = pTable;
            MethodName = pFunctionName;
        }
    }
}
