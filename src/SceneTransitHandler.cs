/*
 * Switches scenes either directly or through LoadingScene and tracks the previous, current and
 * next scene names in statics. For a hop through the loading screen, LoadScene stores the target
 * in NextScene and opens LoadingScene. A SceneTransitHandler in that scene then loads NextScene
 * asynchronously from Start and fills the progress image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneTransitHandler : MonoBehaviour
{
	/// <summary>
	/// Names pass through ToString as scene names, so they must match the built scenes exactly.
	/// </summary>
	public enum CustomScene
	{
		InitScene, 
		IntroScene,
		MainMapScene,
		MovementScene,
		MovementSelectScene,  
	}

    [SerializeField]
    private Image loadingProgress;

    public const string GameStartScene = "InitScene";

    public static string CurrentScene
    {
        get
        {
            // Before any load sets it, the start scene name is reported.
            if (string.IsNullOrEmpty(currentScene))
            {
                return GameStartScene;
            }

            return currentScene;
        }
        set { currentScene = value; }
    }

    public static string NextScene = string.Empty;
    public static string PreviousScene = string.Empty;

    private static string currentScene;

    public static void LoadScene(CustomScene targetScene, bool viaLoadingScene = false)
    {
        SceneTransitHandler.LoadScene(targetScene.ToString(), viaLoadingScene);
    }

    public static void LoadScene(string targetScene, bool viaLoadingScene = false)
    {
        // This is recorded before either branch, so PreviousScene is the scene being left even
        // when the hop goes through the loading screen.
        PreviousScene = CurrentScene;

        if (viaLoadingScene)
        {
            NextScene = targetScene;
            SceneManager.LoadScene("LoadingScene");
        }
        else
        {
            CurrentScene = targetScene;
            SceneManager.LoadScene(targetScene);
        }
    }

    public static void LoadSceneByLoader()
    {
    }

    private IEnumerator Start()
    {
        Resources.UnloadUnusedAssets();

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(NextScene);
        // CurrentScene changes as soon as loading starts, not when it finishes, and NextScene is
        // cleared so it is not reused.
        CurrentScene = NextScene;
        NextScene = string.Empty;

        Debug.Log(PreviousScene);

        while (!asyncLoad.isDone)
        {
            if (loadingProgress)
            {
                // The fill follows the operation's progress fraction each frame until loading is
                // done.
                loadingProgress.fillAmount = asyncLoad.progress;
            }
            yield return null;
        }
    }

    public static void BackMainMenu()
    {
        LoadScene(SceneTransitHandler.CustomScene.MainMapScene);
    }
}
