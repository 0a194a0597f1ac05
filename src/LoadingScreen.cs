/*
 * Changes scene behind the persistent loading screen. LoadLevel shows the screen and starts loading
 * the scene; LoadingNow stays true until the new scene is active, when MainBase fades the screen
 * out. NeedBackTo names a scene for the credits to return to instead of the main menu.
 */
using UnityEngine.SceneManagement;

public static class LoadingScreen
{
    public static bool LoadingNow;
    public static string NeedBackTo = "";
    public static string LasttLevelLoaded;

    public static void LoadLevel(string sceneName)
    {
        LoadingNow = true;
        if (Loading.instance != null)
        {
            Loading.instance.CanvasGroup.alpha = 1;
            Loading.instance.CanvasGroupBar.alpha = 1;
        }
        SceneManager.activeSceneChanged -= SceneLoaded;
        SceneManager.activeSceneChanged += SceneLoaded;
        SceneManager.LoadSceneAsync(sceneName);
    }

    private static void SceneLoaded(Scene current, Scene next)
    {
        SceneManager.activeSceneChanged -= SceneLoaded;
        LoadingNow = false;
    }
}
