/*
 * Persistent singleton that loads scenes named after the Scenes enum and reports them through the
 * onSceneLoaded callback. Instance creates a "CommonPersistentGameObject" on first use, unless the
 * live instance has already been destroyed, and Awake destroys any duplicate. OnLevelWasLoaded
 * maps the loaded level name back to MainMenu, MiniGame or EndGameMenu. Additive loads also call
 * SceneLoaded themselves: right after a sync load, or after the AsyncOperation finishes. Static
 * helpers for MD5 hashing, debug checks and child instantiation share the class.
 */
using UnityEngine;
using System.Collections;

public class CommonApp : MonoBehaviour
{
	public enum Scenes
	{
		/// <summary>
		/// Other and StartUp have no branch in OnLevelWasLoaded, so loading them fires no callback
		/// from there.
		/// </summary>
		Other = -1,
		StartUp = 0,
		MainMenu = 1,
		MiniGame = 2,
		EndGameMenu = 3
	};

	private static CommonApp _instance;
    public System.Action<Scenes> onSceneLoaded;

    /// <summary>
    /// Set once the live instance is destroyed; after that Instance no longer creates an object and
    /// may return null.
    /// </summary>
    private static bool isQuitting = false;
    public static CommonApp Instance
	{
		get
		{
			if(_instance == null)
			{
				CreateInstance();
			}
			return _instance;
		}
	}

	
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			// A second CommonApp destroys its whole GameObject, not just this component.
			Destroy(gameObject);
		}
	}
	
	private void OnLevelWasLoaded()
	{
        if (onSceneLoaded != null)
        {
            string sceneName = Application.loadedLevelName;
            if(sceneName.Equals(Scenes.MainMenu.ToString()))
            {
                SceneLoaded(Scenes.MainMenu);
            }
            else if(sceneName.Equals(Scenes.MiniGame.ToString()))
            {
                SceneLoaded(Scenes.MiniGame);
            }
            else if(sceneName.Equals(Scenes.EndGameMenu.ToString()))
            {
                SceneLoaded(Scenes.EndGameMenu);
            }
        }
	}
	
	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
            isQuitting = true;
		}
	}

	private static void CreateInstance()
	{
        if (isQuitting)
        {
            return;
        }

		// create a game object with a handler
		GameObject instanceGo = new GameObject("CommonPersistentGameObject");
		// AddComponent runs Awake, which sees _instance still null and claims it, so this
		// assignment stores the same component.
		_instance = instanceGo.AddComponent<CommonApp>();
		
		DontDestroyOnLoad(instanceGo);
	}
	
	
	
	//////////////////////////////////////////////////////////////////////////////
	// Global functions/properties

	// check debug mode
	public static bool isDebugEnabled
	{
		get {
			return Debug.isDebugBuild;
        }
    }

	// lowercase hex MD5 of the text's UTF-8 bytes
	public static string Md5Sum(string strToEncrypt)
	{
		byte[] hashBytes = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(strToEncrypt));
		// BitConverter gives upper-case byte pairs joined by dashes, e.g. "9E-10-7D"; removing the
		// dashes and lowering the case yields "9e107d".
		return System.BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();
	}

	/// <summary>
	/// handle child creating
	/// </summary>
	public static GameObject CreateObject(GameObject parent, GameObject prefab)
	{
		GameObject obj = Instantiate(prefab) as GameObject;
		Transform trans = obj.transform;
		Transform prefabTrans = prefab.transform;
		// Parenting after instantiation keeps the world position, so the prefab's local position,
		// scale and rotation are copied afterwards to lay the child out as in the prefab.
		trans.parent = parent.transform;
		trans.localPosition = prefabTrans.localPosition;
		trans.localScale = prefabTrans.localScale;
		trans.localRotation = prefabTrans.localRotation;
		obj.layer = prefab.layer;
		obj.tag = prefab.tag;
		return obj;		// return new object
	}
    
    public static void SceneLoaded(Scenes scene)
    {
        if (Instance.onSceneLoaded != null)
        {
            Instance.onSceneLoaded(scene);
        }
    }
    
    public static void LoadScene(Scenes scene, bool async, bool additive=false)
    {
        if (async)
        {
            // The coroutine runs on the persistent instance, so it keeps running through the scene
            // change.
            Instance.StartCoroutine(Instance.LoadSceneAsync(scene, additive));
        }
        else
        {
            if (additive)
            {
                Application.LoadLevelAdditive(scene.ToString());
                SceneLoaded(scene);
            }
            else
            {
                Application.LoadLevel(scene.ToString());
            }
        }
    }

    IEnumerator LoadSceneAsync(Scenes scene, bool additive=false)
    {
        if (additive)
        {
            yield return Application.LoadLevelAdditiveAsync(scene.ToString());
            SceneLoaded(scene);
        }
        else
        {
            yield return Application.LoadLevelAsync(scene.ToString());
        }
    }

    /// <summary>
    /// Starts loading at once but holds activation. The returned action activates the scene when
    /// the caller chooses and, for additive loads, also reports SceneLoaded once the operation
    /// completes.
    /// </summary>
    public static System.Action LoadSceneAsyncPreloading(Scenes scene, bool additive=false)
    {
        AsyncOperation op;
        if (additive)
        {
            op = Application.LoadLevelAdditiveAsync(scene.ToString());
        }
        else
        {
            op = Application.LoadLevelAsync(scene.ToString());
        }
        op.allowSceneActivation = false;
        return delegate
        {
            op.allowSceneActivation = true;
            if (additive)
            {
                Instance.StartCoroutine(Instance.SceneLoadedWhenDone(op, scene));
            }
        };
    }

    IEnumerator SceneLoadedWhenDone(AsyncOperation op, Scenes scene)
    {
        yield return op;
        SceneLoaded(scene);
    }
}
