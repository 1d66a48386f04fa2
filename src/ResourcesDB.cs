/*
 * Loads the ResourcesDB asset from Resources on the first GetRoot and returns its root FileNode.
 * The load is retried on each call while the asset is still null.
 */
using UnityEngine;

public static class ResourcesDB
{
    private static ResourcesDBAsset m_asset;

    private static void Init()
    {
        m_asset = Resources.Load<ResourcesDBAsset>("ResourcesDB");
    }

    public static FileNode GetRoot()
    {
        if(m_asset == null)
            Init();
        
        return m_asset.Root;
    }
}
