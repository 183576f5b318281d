namespace GalnoZa.SimpleGames
{
  using UnityEngine;

  public class BannerAtStartup : MonoBehaviour
  {
    private BannerManager bm;
    public string develepmentChannel;
    public string productionChannel;
    private AsyncOperation op;

    void Start()
    {
      ToStringExtensions.ToStringLookup(0);

      // A BannerManager must already be in the scene, or the next line throws.
      bm = FindObjectOfType<BannerManager>();
      bm.ChannelId = productionChannel;

      // Load next scene (in background)
      PreloadScene();

      // Start the banner process
      FindObjectOfType<EventTracker>().TrackLoad();
      // Subscribe before Launch, so a finish raised during Launch still reaches BannerFinished.
      bm.OnFinish += BannerFinished;
      bm.Launch();
    }

    /// <summary>
    /// Needs a scene after this one in the build order; the load is held short of activation until
    /// LaunchPreloadedScene runs.
    /// </summary>
    void PreloadScene()
    {
      // Will load the next scene in order after this one
      op = Application.LoadLevelAsync(Application.loadedLevel + 1);

      // Do not activate the next scene until we say so
      op.allowSceneActivation = false;
    }

    void LaunchPreloadedScene()
    {
      // Will just enable the loaded scene to show, and remove the splash screen
      op.allowSceneActivation = true;
    }

    void BannerFinished(string bannerId, bool bannerClicked)
    {
      // could use bannerClicked to know if the banner was clicked or it has ended because the presentTime elapsed

      // remove the GUI textures below us
      GUITexture[] guiTextures = gameObject.GetComponentsInChildren<GUITexture>();
      foreach (GUITexture guiTexture in guiTextures)
      {
        Destroy(guiTexture.gameObject);
      }

      // remove the banner manager
      Destroy(bm);

      LaunchPreloadedScene();

      // remove us from the scene
      Destroy(this);
    }
  }
}
