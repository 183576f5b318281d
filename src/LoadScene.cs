/*
 * Loads the configured scene through CommonApp in Awake, in Start, or loadAfter seconds after
 * Start, and passes the async and additive flags through.
 */
using UnityEngine;
using System.Collections;

public class LoadScene : MonoBehaviour
{
    public bool loadOnAwake;
    public bool loadAsync;
    public bool loadAdditive;
    public float loadAfter;
    public CommonApp.Scenes sceneToLoad;
    
    void Awake()
    {
        if (loadOnAwake)
        {
            LoadTheScene();
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (!loadOnAwake)
        {
            // A loadAfter of zero or less loads right away in Start.
            if (loadAfter > 0)
            {
                StartCoroutine(LoadSceneLater());
            }
            else
            {
                LoadTheScene();
            }
        }
    }

    private void LoadTheScene()
    {
        CommonApp.LoadScene(sceneToLoad, loadAsync, loadAdditive);
    }

	IEnumerator LoadSceneLater()
    {
        yield return new WaitForSeconds(loadAfter);

        LoadTheScene();
    }
}
