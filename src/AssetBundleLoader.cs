using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a game's scene and hands its root object to onDownloadSuccess.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
    private static AssetBundleLoader instance;

    public Action<GameObject> onDownloadSuccess;

    public static AssetBundleLoader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AssetBundleLoader>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The scenes ship with the player, so the bundle is not fetched and only the scene is loaded.
    /// </summary>
    public IEnumerator DownloadAsset(string bundleName, string sceneName, bool forceDownload)
    {
        Debug.Log("Loading " + sceneName + " of " + bundleName);
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        GameObject[] roots = SceneManager.GetSceneByName(sceneName).GetRootGameObjects();
        if (roots.Length > 0 && onDownloadSuccess != null)
        {
            onDownloadSuccess(roots[0]);
        }
    }
}
