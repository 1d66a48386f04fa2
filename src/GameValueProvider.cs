/*
 * Static access to tuning values; Init must supply the loader before any GetSingle call.
 */
using UnityEngine;

public static class GameValueProvider
{
    static IGameValueLoader m_loader;
    public static void Init(IGameValueLoader pLoader) => m_loader = pLoader;

    public static float GetSingle(GameValue pValue) => m_loader.LoadSingle(pValue);
}
