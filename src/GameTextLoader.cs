/*
 * Static front for the IGameTextLoader service. Each call first fetches the service from the
 * global provider if none is cached, then forwards the locale or text lookup to it.
 */
using UnityEngine;
using DependencyInjection;

public static class GameTextLoader
{
    static IGameTextLoader m_textLoader;

    static void Init()
    {
        if (m_textLoader == null)
        {
            m_textLoader = ServiceProvider.Global.GetService<IGameTextLoader>();
        }
    }

    public static void SetLocale(string pLocale)
    {
        Init();
        m_textLoader.SetLocale(pLocale);
    }

    public static string GetLocale()
    {
        Init();
        return m_textLoader.GetLocale();
    }

    public static string Load(int pID)
    {
        Init();
        return m_textLoader.Load(pID);
    }
}
