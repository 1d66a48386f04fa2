/*
 * Runs map commands by passing their position and source text to Lua. Init must be called before
 * Execute. Init gives the parent object to the global SetCurrentParent and keeps a reloadable
 * handle to SetCurrentPos. Execute sets the position through that handle, then runs the command
 * text as a chunk named with the x and y coordinates.
 */
using UnityEngine;
using XLua;

namespace Game.Lua
{
    public class LuaGameMapCommandExecutor : IGameMapCommandExecutor
    {
        #region Fields
        private LuaObject<PositionSetter> m_positionSetter;
        #endregion
        
        #region Delegate
        [CSharpCallLua]
        public delegate void GameObjectSetter(GameObject pGameObject);

        [CSharpCallLua]
        public delegate void PositionSetter(Vector3 pPosition);
        #endregion

        #region Methods
        public void Execute(CommandData pData)
        {
            // Value throws if Init has not run or the handle is released; the position is set
            // before the command runs.
            m_positionSetter.Value.Invoke(pData.Position);
            LuaLogic.GetInstance().RunWithoutCaller(pData.Command, $"MapCommand({pData.Position.x},{pData.Position.y})");
        }

        public void Init(GameObject pParent)
        {
            var logic = LuaLogic.GetInstance();
            // This delegate is used once and not kept, so it is not fetched again after a Lua
            // reload.
            logic.Env.Global.Get<GameObjectSetter>("SetCurrentParent").Invoke(pParent);
            m_positionSetter = logic.Get<PositionSetter>("SetCurrentPos");
        }
        #endregion
    }
}
