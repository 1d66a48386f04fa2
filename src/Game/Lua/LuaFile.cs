/*
 * Name and source text of a Lua script read from disk; the name labels the chunk in errors.
 */
namespace Game.Lua
{
    public struct LuaFile
    {
        #region Fields

        public string Name;
        public string Text;

        #endregion

        #region Constructors

        public LuaFile(string pName, string pText)
        {
            Name = pName;
            Text = pText;
        }

        #endregion
    }
}
