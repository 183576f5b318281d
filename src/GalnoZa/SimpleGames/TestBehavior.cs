/*
 * Demo driver for the other two classes. It tracks load first, subscribes to banner start and
 * finish, then launches the banner. While a banner is showing, the object stops spinning, and
 * clicking the object sends a score.
 */
using UnityEngine;

namespace GalnoZa.SimpleGames
{
    public class TestBehavior : MonoBehaviour
    {
        BannerManager _bannerManager;
        EventTracker _eventTracker;
        bool _paused;

        void Start()
        {
            _bannerManager = FindObjectOfType<BannerManager>();
            _eventTracker = FindObjectOfType<EventTracker>();

            // TrackLoad has to come before Launch, because the banner-finish tracking that Stop
            // triggers throws if load was not tracked.
            _eventTracker.TrackLoad();

            _bannerManager.OnStart += OnBannerStarted;
            _bannerManager.OnFinish += OnBannerFinished;
            _bannerManager.Launch();
        }

        void OnPlayerScored(int score)
        {
            _eventTracker.TrackScore(score);
        }

        /// <summary>
        /// Only successful shares are tracked.
        /// </summary>
        void OnPlayerShared(bool success, string msg)
        {
            if (success)
            {
                _eventTracker.TrackShare(msg);
            }
        }

        void OnBannerStarted(string bannerId)
        {
            // The rotation in Update stops between OnStart and OnFinish.
            _paused = true;
        }

        void OnBannerFinished(string bannerId, bool clicked)
        {
            _paused = false;
        }

        // For the sample game demo
        void Update()
        {
            if (!_paused)
            {
                transform.Rotate(new Vector3(0, 1, 0), 100 * Time.deltaTime);
            }

            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A click counts only if the ray hits this object's own collider within 100 units.
                if (GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
                {
                    _eventTracker.TrackScore(100);
                }
            }
        }
    }
}
