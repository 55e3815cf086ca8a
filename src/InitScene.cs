/*
 * Waits a tenth of a second, then loads the Game scene asynchronously and logs its load progress
 * as a percentage each frame until loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitScene : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Game");
        while (!asyncLoad.isDone)
        {
            Debug.Log(string.Format("Load game scene with progress {0:P}", asyncLoad.progress));

            // Yield until next frame
            yield return null;
        }
    }
}
