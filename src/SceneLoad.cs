/*
 * Static helpers switch between the front end (scene 0) and the game, which is scene 1 loaded
 * asynchronously plus scene 2 added on top. loadGame first turns on a LoadingScreenFade object if
 * one exists, then releases addressable assets. It runs the async load through a coroutine on the
 * registered instance when there is one, and starts it directly otherwise. loadFE releases assets
 * and loads scene 0 synchronously.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


public class SceneLoad : MonoBehaviour
{
    // public access to the async load operation
    public static AsyncOperation loadLevelOp;

    // Instance
    private static SceneLoad s_instance;

    private void Start()
    {
        // The first SceneLoad to start keeps the slot, and later ones don't replace it.
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void Update()
    { }

    private void OnDisable()
    {
        // Only the registered instance clears the slot; afterwards loadGame falls back to starting
        // the async load directly.
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public static void loadGame()
    {
        UnityEngine.Debug.Log("[SCENELOAD] LoadGame... START");

        // FindObjectsOfTypeAll also returns inactive objects, so a hidden loading screen can still
        // be found; only the first match is used.
        LoadingScreenFade[] items = Resources.FindObjectsOfTypeAll<LoadingScreenFade>();
        if (items.Length > 0)
        {
            var loadingScreen = items[0].gameObject;
            if (loadingScreen)
            {
                UnityEngine.Debug.Log("[SCENELOAD] Enable loading screen --> " + loadingScreen.name);
                loadingScreen.SetActive(true);
            }
        }

        AddressablesLists.ReleaseAll();

        if (s_instance)
            s_instance.StartCoroutine(s_instance.LoadAsyncScene(1));
        else
            loadLevelOp = SceneManager.LoadSceneAsync(1);

        SceneManager.LoadScene(2, LoadSceneMode.Additive);

        UnityEngine.Debug.Log("[SCENELOAD] LoadGame... END");

        return;
    }

    IEnumerator LoadAsyncScene(int sceneNum = 1)
    {
        // Both paths store the operation in loadLevelOp; this coroutine only waits for it to
        // finish and then logs.
        loadLevelOp = SceneManager.LoadSceneAsync(sceneNum);

        while (!loadLevelOp.isDone)
        {
            yield return null;
        }

        UnityEngine.Debug.Log("[SCENELOAD] LoadGame END Async");
    }

    public static void loadFE()
    {
        UnityEngine.Debug.Log("[SCENELOAD] loadFE.. start");
        AddressablesLists.ReleaseAll();
        SceneManager.LoadScene(0);

        UnityEngine.Debug.Log("[SCENELOAD] loadFE.. end");
    }


}
