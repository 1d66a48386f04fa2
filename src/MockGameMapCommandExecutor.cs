/*
 * Defines a map command payload, and an executor that logs each command and creates an empty
 * GameObject named after it, under the given parent at the given position. Its Init does nothing.
 */
using UnityEngine;

public struct CommandData
{
    public string Command { get; }
    public GameObject Parent { get; }
    public Vector3 Position { get; }

    public CommandData(string command, GameObject parent, Vector3 position)
    {
        Command = command;
        Parent = parent;
        Position = position;
    }
}

public class MockGameMapCommandExecutor : IGameMapCommandExecutor
{
    public void Execute(CommandData pData)
    {
        Debug.Log($"Mock Execute : {pData.Command}");

        GameObject obj = new GameObject(pData.Command);
        // Parent must be non-null, since its transform is read.
        obj.transform.parent = pData.Parent.transform;
        obj.transform.position = pData.Position;
    }

    public void Init(GameObject pParent)
    {
    }
}
