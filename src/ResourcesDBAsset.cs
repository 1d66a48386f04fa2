/*
 * An asset that holds the serialized root of a FileNode tree, read through ResourcesDB.
 */
using UnityEngine;

public class ResourcesDBAsset : ScriptableObject
{
    public FileNode Root;
}
