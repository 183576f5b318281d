/*
 * Shows one full-screen promotional banner chosen from a remote JSON config, then reports how it
 * ended. Launch resets state and starts Load, which downloads the config (read from a disk cache
 * while it is fresh), parses and shuffles the banners, and then loads the images of the first
 * banner that passes its install-mode test and shows it. Stop ends every session: on timeout, on a
 * close or banner click, on a platform message, on resume after the store opened, or when nothing
 * is showable. It reports the finish to the EventTracker and to OnFinish before it resets the UI.
 * _isActive keeps a second Launch or Stop from doing anything.
 */
using SimpleJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

namespace GalnoZa.SimpleGames
{
    public class BannerManager : MonoBehaviour
    {
        /// <summary>
        /// bannerClicked receives _storeOpened as it stands when Stop runs, and bannerId is the
        /// empty string when no banner was shown.
        /// </summary>
        public delegate void FinishDelegate(string bannerId, bool bannerClicked);

        public delegate void StartDelegate(string bannerId);

        /// <summary>
        /// Passed to EventTracker.GetChannelUrl in Setup to build the config URL.
        /// </summary>
        public string ChannelId;
        public EventTracker EventTracker;
        /// <summary>
        /// Setup and Stop hide the blocker, background and close button, and LoadBanner shows all
        /// three together only after both banner images have loaded.
        /// </summary>
        public GameObject _canvasBlocker;
        public RawImage _canvasBackground;
        public RawImage _canvasCloseButton;
        /// <summary>
        /// Seconds the load may run before CheckRequestTimeOut calls Stop; time is counted only
        /// while _coroutine is set.
        /// </summary>
        public float Timeout = 3f;
        /// <summary>
        /// Disk cache lifetimes in seconds: 86400 keeps the config for one day and 2592000 keeps
        /// images for thirty days.
        /// </summary>
        public float ConfigCacheTime = 86400f;
        public float ImageCacheTime = 2592000f;

        string _configUrl;
        List<Banner> _banners;
        string _configJson;
        Banner _currentBanner;
        float _elapsedLoadTime;
        bool _isActive;
        bool _storeOpened;
        /// <summary>
        /// Holds the running Load coroutine. It is non-null only while loading, which is what
        /// drives the timeout.
        /// </summary>
        IEnumerator _coroutine;

        /// <summary>
        /// Setup overwrites _configUrl on every Launch, so a value set here before Launch is
        /// replaced by the tracker's channel URL.
        /// </summary>
        public string ConfigUrl
        {
            get { return _configUrl; }
            set { _configUrl = value; }
        }

        private void Log(string message)
        {
            Debug.Log("GalnoZa.SimpleGames.BannerManager - " + message);
        }

        public event FinishDelegate OnFinish;

        public event StartDelegate OnStart;

        /// <summary>
        /// Ends the banner the same way a close does; _storeOpened keeps whatever value it already
        /// has.
        /// </summary>
        public void OnStoreKitFinish(string message)
        {
            Log("OnStoreKitFinish received from StoreKit");
            Stop();
        }

        public void Launch()
        {
            if (_isActive)
            {
                return;
            }

            // Setup has to run before Load because it resolves the config URL and creates
            // _banners.
            Setup();

            _coroutine = Load();
            StartCoroutine(_coroutine);
        }

        /// <summary>
        /// Each stage waits for the one before it. If the download fails, _configJson stays null,
        /// ParseConfig adds nothing, and LoadBanner ends in Stop.
        /// </summary>
        IEnumerator Load()
        {
            yield return StartCoroutine(DownloadConfig(ConfigUrl));
            ParseConfig();
            yield return StartCoroutine(LoadBanner());
        }

        void Setup()
        {
            if (EventTracker == null)
            {
                EventTracker = FindObjectOfType<EventTracker>();
            }

            if (EventTracker == null)
            {
                // Launch cannot go on without a tracker, because the config URL comes from it.
                throw new Exception("No event tracker found.");
            }

            _configUrl = EventTracker.GetChannelUrl(ChannelId);
            _banners = new List<Banner>();
            _configJson = null;
            _currentBanner = null;
            _canvasBlocker.SetActive(false);
            _canvasBackground.gameObject.SetActive(false);
            _canvasCloseButton.gameObject.SetActive(false);
            _elapsedLoadTime = 0f;
            _isActive = true;
            _storeOpened = false;
        }

        void Stop()
        {
            if (!_isActive)
            {
                return;
            }

            Log("Stopped");

            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            // Listeners are notified before the reset below, because they read _currentBanner and
            // _storeOpened.
            if (_currentBanner != null)
            {
                if (EventTracker != null)
                {
                    EventTracker.OnBannerFinish(_currentBanner, _storeOpened);
                }

                if (OnFinish != null)
                {
                    OnFinish.Invoke(_currentBanner.Id, _storeOpened);
                }
            }
            else if (OnFinish != null)
            {
                OnFinish.Invoke(string.Empty, _storeOpened);
            }

            _elapsedLoadTime = 0f;
            if (_banners != null)
            {
                _banners.Clear();
            }
            _configJson = null;
            _currentBanner = null;
            _canvasBlocker.SetActive(false);
            _canvasBackground.gameObject.SetActive(false);
            _canvasCloseButton.gameObject.SetActive(false);
            _isActive = false;
            _storeOpened = false;
        }

        /// <summary>
        /// Fisher-Yates shuffle that uses cryptographic random bytes. Each pass picks an index k in
        /// 0..n-1 and swaps it into the last unfixed slot n-1.
        /// </summary>
        void Shuffle<T>(IList<T> list)
        {
            RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
            int n = list.Count;
            while (n > 1)
            {
                byte[] box = new byte[1];
                do provider.GetBytes(box);
                while (!(box[0] < n * (Byte.MaxValue / n)));
                int k = (box[0] % n);
                n--;
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Expects an object with a "content" array. Anything else, or an empty or null config,
        /// leaves _banners empty.
        /// </summary>
        void ParseConfig()
        {
            if (!String.IsNullOrEmpty(_configJson))
            {
                var json = SimpleJson.SimpleJson.DeserializeObject(_configJson) as JsonObject;
                if (json != null)
                {
                    var content = json["content"] as JsonArray;
                    if (content != null)
                    {
                        // The cast throws InvalidCastException if an element of "content" is not a
                        // JSON object.
                        foreach (JsonObject item in content)
                        {
                            _banners.Add(new Banner(item));
                        }
                    }

                    // Because of the shuffle, which banner is shown is random among those that
                    // pass ShouldShowBanner.
                    Shuffle(_banners);
                }
            }
        }

        /// <summary>
        /// Always shows whatever the device has, NotInstalled shows only when the package is
        /// missing, Installed shows only when it is present, and any other mode hides the banner.
        /// </summary>
        bool ShouldShowBanner(Banner banner)
        {
            if (banner.Mode == Banner.ModeType.Always)
            {
                return true;
            }

            // On iPhone, CanOpenURL returns false, so NotInstalled banners show there and
            // Installed ones never do.
            bool installed = CanOpenURL(banner);
            if (banner.Mode == Banner.ModeType.NotInstalled)
            {
                return !installed;
            }

            if (banner.Mode == Banner.ModeType.Installed)
            {
                return installed;
            }

            return false;
        }

        /// <summary>
        /// Tries the shuffled banners in order and shows the first one for which both RawImages end
        /// up with a texture, then raises OnStart. Banners whose images fail to load are passed
        /// over.
        /// </summary>
        IEnumerator LoadBanner()
        {
            if (_isActive)
            {
                bool found = false;

                foreach (Banner banner in _banners)
                {
                    if (ShouldShowBanner(banner))
                    {
                        if (banner.Image != null)
                        {
                            yield return StartCoroutine(LoadImage(banner.Image, _canvasBackground));
                        }
                        if (banner.CloseButton != null)
                        {
                            yield return StartCoroutine(LoadImage(banner.CloseButton, _canvasCloseButton));
                        }

                        if (_canvasBackground.texture != null && _canvasCloseButton.texture != null)
                        {
                            _canvasBlocker.gameObject.SetActive(true);
                            _canvasBackground.gameObject.SetActive(true);
                            _canvasCloseButton.gameObject.SetActive(true);

                            AspectRatioFitter arFitter = _canvasBackground.gameObject.GetComponent<AspectRatioFitter>();
                            if (arFitter)
                            {
                                arFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
                                // The aspect ratio comes from the loaded texture, for example
                                // 1024x768 gives 1.333, so FitInParent letterboxes the image
                                // without stretching it.
                                arFitter.aspectRatio = (float)_canvasBackground.texture.width / _canvasBackground.texture.height;
                            }

                            SetupCloseButton(_canvasCloseButton.gameObject, _canvasBackground.GetPixelAdjustedRect());

                            _currentBanner = banner;
                            found = true;
                            if (OnStart != null)
                            {
                                OnStart.Invoke(_currentBanner.Id);
                            }
                            break;
                        }
                    }
                }

                // Clearing _coroutine stops the timeout countdown, so a shown banner stays up
                // until the player closes or clicks it.
                if (_coroutine != null)
                {
                    StopCoroutine(_coroutine);
                    _coroutine = null;
                }

                if (!found)
                {
                    Log("No showable banner found");
                    Stop();
                }
            }
        }

        /// <summary>
        /// The button is sized at a tenth of the background's shorter side; an 800x600 rect gives a
        /// 60x60 button.
        /// </summary>
        void SetupCloseButton(GameObject go, Rect parentRect)
        {
            if (go == null)
            {
                return;
            }

            float size = 0.1f * Math.Min(parentRect.width, parentRect.height);
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt)
            {
                // Anchor and pivot at (1,1) place the button in the parent's top-right corner
                // before AnchorsToCorners turns the offsets into anchors.
                rt.anchorMax = rt.anchorMin = rt.pivot = Vector2.one;
                rt.offsetMin = rt.offsetMax = Vector2.one;
                rt.sizeDelta = new Vector2(size, size);

                AnchorsToCorners(rt);
            }
        }

        /// <summary>
        /// Moves each anchor by offset divided by the parent size and then zeroes the offsets, so
        /// the rect keeps its place but scales with the parent.
        /// </summary>
        static void AnchorsToCorners(RectTransform t)
        {
            if (t == null)
            {
                return;
            }
            RectTransform parent = t.parent.gameObject.GetComponent<RectTransform>();
            if (parent == null)
            {
                return;
            }
            // For example, with a parent 400 wide and offsetMin.x of 1, anchorMin.x moves from 1
            // to 1.0025.
            Vector2 newAnchorsMin = new Vector2(t.anchorMin.x + t.offsetMin.x / parent.rect.width, t.anchorMin.y + t.offsetMin.y / parent.rect.height);
            Vector2 newAnchorsMax = new Vector2(t.anchorMax.x + t.offsetMax.x / parent.rect.width, t.anchorMax.y + t.offsetMax.y / parent.rect.height);
            // Has to be done last, or else assigning the anchor overwrites the offsetmin and offsetmax
            t.anchorMin = newAnchorsMin;
            t.anchorMax = newAnchorsMax;
            t.offsetMin = t.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// The file name is the URL's hash code as eight hex digits under the temporary cache
        /// folder, so one URL always maps to the same file.
        /// </summary>
        string GetCachePath(string url)
        {
            string uniqueFileName = String.Format("SPSimpleGamesBannerManager_{0:X8}", url.GetHashCode());
            string path = Path.Combine(Application.temporaryCachePath, uniqueFileName);
            return path;
        }

        WWW PrepareDownload(string url, float cacheTime)
        {
            string cachedPath = GetCachePath(url);
            FileInfo info = new FileInfo(cachedPath);
            if (info.Exists && info.LastWriteTimeUtc + TimeSpan.FromSeconds(cacheTime) > DateTime.UtcNow)
            {
                Log("url " + url + " cached at " + cachedPath);
                return new WWW("file://" + cachedPath);
            }
            return new WWW(url);
        }

        IEnumerator ExecuteDownload(WWW www)
        {
            yield return www;

            if (!String.IsNullOrEmpty(www.error))
            {
                Log("WWW error: " + www.error);
                www = null;
            }
            else
            {
                Uri uri = new Uri(www.url);
                if (uri.Scheme != "file")
                {
                    string cachedPath = GetCachePath(www.url);
                    File.WriteAllBytes(cachedPath, www.bytes);
                    Log("url " + www.url + " saved to " + cachedPath);
                }
            }
        }

        IEnumerator DownloadConfig(string url)
        {
            WWW www = PrepareDownload(url, ConfigCacheTime);
            yield return StartCoroutine(ExecuteDownload(www));
            // _configJson is set only on a completed request with no error, so a failure leaves it
            // null.
            if ((www != null) && (www.isDone) && String.IsNullOrEmpty(www.error) && (www.text != null))
            {
                _configJson = www.text;
                Log("config downloaded: " + _configJson);
            }
        }

        IEnumerator LoadImage(string url, RawImage texture)
        {
            WWW www = PrepareDownload(url, ImageCacheTime);
            yield return StartCoroutine(ExecuteDownload(www));
            if ((www != null) && (www.isDone) && String.IsNullOrEmpty(www.error) && (www.texture != null))
            {
                // The texture goes straight into the shared RawImage that LoadBanner checks.
                texture.texture = www.texture;
            }
        }

        /// <summary>
        /// Runs every frame so the timeout advances even while the download coroutines are waiting.
        /// </summary>
        void Update()
        {
            CheckRequestTimeOut();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Only a resume (pauseStatus false) counts, and only while a session is active after
            // the store was opened.
            if (!pauseStatus)
            {
                if (_isActive && _storeOpened)
                {
                    Log("Returned from Google Play Store");
                    Stop();
                }
            }
        }

        void CheckRequestTimeOut()
        {
            if (_coroutine != null)
            {
                _elapsedLoadTime += Time.deltaTime;
                if (_elapsedLoadTime >= Timeout)
                {
                    Log("Timeout");
                    Stop();
                }
            }
        }

        /// <summary>
        /// Only Android opens a store page. iPhone just ends the banner, and both paths reach Stop,
        /// which reports the finish.
        /// </summary>
        void OpenStoreProduct(Banner banner)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Intentionally Blank
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + banner.AndroidPackage);
                _storeOpened = true;
            }

            Stop();
        }

        public void OnCloseButtonClicked()
        {
            Log("Close button clicked");
            Stop();
        }

        public void OnBannerClicked()
        {
            Log("Banner clicked");
            // _storeOpened is set before OpenStoreProduct so the finish is reported as a click on
            // every platform, including iPhone, where no page opens.
            _storeOpened = true;
            OpenStoreProduct(_currentBanner);
        }

        /// <summary>
        /// Reports whether the banner's Android package is installed. Non-Android platforms always
        /// get false.
        /// </summary>
        bool CanOpenURL(Banner banner)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return false;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                bool hasApp = true;
                try
                {
                    AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
                    AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

                    // getLaunchIntentForPackage returns null when no launchable app with that
                    // package is installed; any exception from the Java bridge also counts as not
                    // installed.
                    hasApp = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", banner.AndroidPackage) != null;
                }
                catch (Exception)
                {
                    hasApp = false;
                }

                return hasApp;
            }

            return false;
        }
    }
}
