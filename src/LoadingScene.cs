/*
 * Switches to a dedicated loading scene, shows a loading screen there, and loads the requested
 * scene asynchronously. LoadScene stores the target name in a static field before switching. The
 * loading scene's instance then reads that field in its coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    private static string m_sceneName;

    private ILoadingScreen m_loadingScreen;

    private void Awake()
    {
        m_loadingScreen = PrefabUtility.Instantiate<ILoadingScreen>(PrefabPath.UI_Loading);
    }

    private void Start()
    {
        m_loadingScreen.ShowLoading();
        StartCoroutine(LoadRoutine());
    }

    private IEnumerator LoadRoutine()
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(m_sceneName);
        // Activation is held back until progress reaches 0.9. Unity reports that value while a
        // loaded scene waits for activation, and activation is then allowed in one step.
        asyncOperation.allowSceneActivation = false;

        while (!asyncOperation.isDone)
        {
            yield return null;

            if (asyncOperation.progress >= 0.9f)
            {
                asyncOperation.allowSceneActivation = true;
                yield break;
            }
        }
    }

    public static void LoadScene(string pName)
    {
        m_sceneName = pName;
        SceneManager.LoadScene("LoadingScene");
    }
}
