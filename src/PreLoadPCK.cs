/*
 * Makes sure the pack file exists in persistent data before the level-select canvas and the
 * objects in stuff are shown. On Awake, if the file is missing, all of them are hidden and a
 * coroutine copies the pack out of streaming assets. Otherwise they are enabled at once. The copy
 * streams into a ".tmp" file and swaps it into place only after success, and only then is the UI
 * turned on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

public class PreLoadPCK : MonoBehaviour
{    
    public Canvas levelSelect;
    public GameObject[] stuff;

    private void Awake()
    {
        // The path is built the same way as target in Download, so this check looks at the exact
        // file that a finished copy produces.
        if (!File.Exists(Application.persistentDataPath + "/" + OriginalGame.Instance().m_packFileName))
        {
            levelSelect.gameObject.SetActive(false);
            for (int i = 0; i < stuff.Length; i++)
            {
                stuff[i].gameObject.SetActive(false);
            }
            StartCoroutine(Download());
        } else {
            for (int i = 0; i < stuff.Length; i++)
            {
                stuff[i].gameObject.SetActive(true);
            }
            levelSelect.gameObject.SetActive(true);
        }
    }

    IEnumerator Download()
    {
        string pszFile = OriginalGame.Instance().m_packFileName;
        string path = Path.Combine(Application.streamingAssetsPath, pszFile);

        Debug.Log("Loading " + path);

        UnityWebRequest www = new UnityWebRequest(path);
        // DownloadHandlerFile writes the response straight to a temporary file instead of holding
        // the whole pack in memory; it replaces the target only once the copy has succeeded.
        string target = Application.persistentDataPath + "/" + pszFile;
        string tmp = target + ".tmp";
        www.downloadHandler = new DownloadHandlerFile(tmp);
        yield return www.SendWebRequest();

        string error = www.error;
        www.Dispose();
        // On failure the partial temp file is removed and the UI stays hidden, because the objects
        // are re-enabled only after the move below.
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError("Failed to copy " + pszFile + ": " + error);
            if (File.Exists(tmp))
            {
                File.Delete(tmp);
            }
            yield break;
        }
        // File.Move throws when the destination already exists, so any stale target is deleted
        // first.
        if (File.Exists(target))
        {
            File.Delete(target);
        }
        File.Move(tmp, target);

        Debug.Log("Got " + pszFile);

        pszFile = Application.persistentDataPath + pszFile;

        for (int i = 0; i < stuff.Length; i++)
        {
            stuff[i].gameObject.SetActive(true);
        }
        levelSelect.gameObject.SetActive(true);
    }
}
