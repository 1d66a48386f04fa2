/*
 * Runs map commands given as CommandData, after Init sets up a parent GameObject.
 */
using UnityEngine;

public interface IGameMapCommandExecutor
{
    void Init(GameObject pParent);
    void Execute(CommandData pData);
}
