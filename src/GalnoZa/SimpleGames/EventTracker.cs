/*
 * Sends analytics events as HTTP GET requests whose query string carries an API key, a user id,
 * the event type and the event data. Each Track method builds a data dictionary and starts
 * TrackEventCoroutine, which throws for any event before TrackLoad has been called. A load event
 * starts an alias event after its request completes, and the alias event then starts a version
 * event. BannerManager reports banner finishes through OnBannerFinish, which may also send an
 * install event signed with a per-banner key that is used once. GetChannelUrl builds the URL that
 * BannerManager fetches its config from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalnoZa.SimpleGames
{
    public class EventTracker : MonoBehaviour
    {
        const string kLoadEventName = "om_load";
        const string kUserEventName = "om_user";
        const string kScoreEventName = "spsimplegames_score";
        const string kBannerEventName = "spsimplegames_banner";
        const string kShareEventName = "spsimplegames_share";
        const string kVersionEventName = "spsimplegames_version";
        const string kRevenueEventName = "om_revenue";
        const string kAliasEventName = "om_alias";
        const string kAdInstallEventName = "ad_install";

        /// <summary>
        /// Sent by TrackVersion at the end of the load, alias, version chain.
        /// </summary>
        const string SPSIMPLEGAMES_VERSION = "0.7u";

        string _userId;
        UnityDeviceInfo _unityDeviceInfo;
        /// <summary>
        /// Set by TrackLoad; until then every event other than the load event throws.
        /// </summary>
        bool _loadTracked;

        public string ApiKey = string.Empty;

        String _acquirerUrl = "http://galnoza.acquirer.omniata.com/event";
        String _engagerUrl = "http://galnoza.engager.omniata.com/channel";

        /// <summary>
        /// Holds the current banner's marketing key between OnBannerFinish and the install request;
        /// SetupRequest clears it.
        /// </summary>
        string _marketingAPIKey = string.Empty;

        /// <summary>
        /// Falls back to the device uid when no id was set or it is empty, which needs Awake to
        /// have created _unityDeviceInfo.
        /// </summary>
        public string UserId
        {
            get
            {
                if (string.IsNullOrEmpty(_userId))
                {
                    return _unityDeviceInfo.Uid;
                }
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        /// <summary>
        /// The install event is sent only for a clicked banner that has a non-empty Android
        /// marketing key. The banner event is sent in every case.
        /// </summary>
        public void OnBannerFinish(Banner banner, bool clicked)
        {
            if (clicked)
            {
                SetMarketingAPIKey(banner);
                if (!string.IsNullOrEmpty(_marketingAPIKey))
                {
                    AdInstall();
                }
            }
            TrackBanner(banner.Id, clicked);
        }

        void Log(string message)
        {
            Debug.Log("GalnoZa.SimpleGames.EventTracker - " + message);
        }

        void Awake()
        {
            _unityDeviceInfo = new UnityDeviceInfo();
        }

        public IEnumerator TrackEventCoroutine(string eventName, IDictionary<string, string> data)
        {
            // Check for "om_load" coming in at the Start()
            if ((eventName == kLoadEventName) || _loadTracked)
            {
                // Load events pass the check by name because TrackLoad sets _loadTracked only
                // after StartCoroutine has already run this code up to its first yield.
                var parameters = new Dictionary<string, string>();
                SetupRequest(parameters, eventName == kAdInstallEventName);
                parameters.Add("om_event_type", eventName);

                if (data != null)
                {
                    foreach (KeyValuePair<string, string> p in data)
                    {
                        // Dictionary.Add throws ArgumentException if data repeats api_key, uid or
                        // om_event_type.
                        parameters.Add(p.Key, p.Value);
                    }
                }

                string serializedObject = SimpleJson.SimpleJson.SerializeObject(parameters);
                Log("Tracking: " + serializedObject);

                String queryUrl = UpdateQuery(_acquirerUrl, parameters);
                WWW wwwRequest = new WWW(queryUrl);
                // Chained events start only after this request completes.
                yield return wwwRequest;
                Log("sent to: " + queryUrl);

                Log("EventName: " + eventName);
                if (eventName == kLoadEventName)
                {
                    TrackAlias();
                }
                else if (eventName == kAliasEventName)
                {
                    TrackVersion();
                }
            }
            else
            {
                throw new Exception("TrackLoad must be called first");
            }
        }

        void TrackEvent(string eventName, IDictionary<string, string> data)
        {
            StartCoroutine(TrackEventCoroutine(eventName, data));
        }

        /// <summary>
        /// Collects the device fields. UpdateQuery drops any that are empty, such as push_token
        /// here.
        /// </summary>
        public void TrackLoad()
        {
            var data = new Dictionary<string, string>();
            data.Add("om_os_version", _unityDeviceInfo.Os);
            data.Add("om_platform", _unityDeviceInfo.Platform);
            data.Add("om_device", _unityDeviceInfo.Model);
            data.Add("om_android_id", _unityDeviceInfo.getAndroidId());
            data.Add("om_android_serial", _unityDeviceInfo.getAndroidSerial());
            data.Add("om_android_device", _unityDeviceInfo.getAndroidDevice());
            data.Add("om_android_hardware", _unityDeviceInfo.getAndroidHardware());
            data.Add("push_token", string.Empty);
            data.Add("om_idfa", _unityDeviceInfo.getIDFA());

            StartCoroutine(TrackEventCoroutine(kLoadEventName, data));
            _loadTracked = true;
        }

        void TrackAlias()
        {
            var data = new Dictionary<string, string>();
            data.Add("om_idfa", _unityDeviceInfo.getIDFA());

            StartCoroutine(TrackEventCoroutine(kAliasEventName, data));
        }

        /// <summary>
        /// The campaign, partner and silent values are fixed; the empty sub fields are dropped from
        /// the query.
        /// </summary>
        void AdInstall()
        {
            var data = new Dictionary<string, string>();
            data.Add("om_publisher", GetBundleIdentifier());
            data.Add("om_campaign", "MiniGames");
            data.Add("om_sub_adgroup", string.Empty);
            data.Add("om_sub_ad", string.Empty);
            data.Add("om_partner", "GalnoZa");
            data.Add("om_sub_publisher", string.Empty);
            data.Add("om_silent", "1");

            StartCoroutine(TrackEventCoroutine(kAdInstallEventName, data));
        }

        /// <summary>
        /// A gender outside the three handled values adds no gender key, and a null country code is
        /// left out.
        /// </summary>
        public void TrackUser(OmniataUser user)
        {
            var data = new Dictionary<string, string>();
            if (user.Gender == OmniataUser.GenderType.Unknown)
            {
                data.Add("gender", "u");
            }
            else if (user.Gender == OmniataUser.GenderType.Male)
            {
                data.Add("gender", "m");
            }
            else if (user.Gender == OmniataUser.GenderType.Female)
            {
                data.Add("gender", "f");
            }
            if (user.CountryCode != null)
            {
                data.Add("country_code", user.CountryCode);
            }
            // The date goes out as year-month-day, for example 1990-04-07.
            data.Add("dob", user.BirthDate.ToString("yyyy-MM-dd"));

            StartCoroutine(TrackEventCoroutine(kUserEventName, data));
        }

        public void TrackScore(int score)
        {
            var data = new Dictionary<string, string>();
            data.Add("value", score.ToString());

            StartCoroutine(TrackEventCoroutine(kScoreEventName, data));
        }

        void TrackBanner(string banner_id, bool clicked)
        {
            var data = new Dictionary<string, string>();
            data.Add("banner_id", banner_id);
            data.Add("clicked", clicked ? "1" : "0");

            StartCoroutine(TrackEventCoroutine(kBannerEventName, data));
        }

        public void TrackShare(string info)
        {
            var data = new Dictionary<string, string>();
            data.Add("info", info);

            StartCoroutine(TrackEventCoroutine(kShareEventName, data));
        }

        void TrackVersion()
        {
            var data = new Dictionary<string, string>();
            data.Add("version", SPSIMPLEGAMES_VERSION);

            StartCoroutine(TrackEventCoroutine(kVersionEventName, data));
        }

        public void TrackPurchase(float amount, string currency)
        {
            var data = new Dictionary<string, string>();
            // Invariant culture keeps the decimal point as '.', so 4.99 is never sent as "4,99".
            data.Add("total", amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            data.Add("currency_code", currency);

            StartCoroutine(TrackEventCoroutine(kRevenueEventName, data));
        }

        /// <summary>
        /// Normal events are signed with ApiKey and UserId. Install events use the marketing key
        /// and the advertising id instead, and clear the key so it is used for one request only.
        /// </summary>
        void SetupRequest(IDictionary<string, string> parameters, bool isInstallEvent)
        {
            if (!isInstallEvent)
            {
                parameters.Add("api_key", ApiKey);
                parameters.Add("uid", UserId);
            }
            else
            {
                parameters.Add("api_key", _marketingAPIKey);
                parameters.Add("uid", _unityDeviceInfo.getIDFA());
                _marketingAPIKey = string.Empty;
            }
        }

        /// <summary>
        /// Skips pairs with an empty key or value and escapes the rest. For example, {a:"1", b:""}
        /// on base u gives "u?a=1", and with nothing left the URL is returned unchanged.
        /// </summary>
        String UpdateQuery(String url, Dictionary<string, string> parameters)
        {
            var queryString = new List<string>();
            foreach (var parameter in parameters)
            {
                if (string.IsNullOrEmpty(parameter.Key) || string.IsNullOrEmpty(parameter.Value))
                {
                    continue;
                }
                queryString.Add(WWW.EscapeURL(parameter.Key) + "=" + WWW.EscapeURL(parameter.Value));
            }
            if (queryString.Count > 0)
            {
                url = url + "?" + String.Join("&", queryString.ToArray());
            }
            return url;
        }

        /// <summary>
        /// Built the same way as event URLs, so an empty ApiKey or id is simply left out of the
        /// query.
        /// </summary>
        public string GetChannelUrl(string id)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("api_key", ApiKey);
            parameters.Add("channel_id", id);
            parameters.Add("uid", UserId);

            string result = UpdateQuery(_engagerUrl, parameters);
            return result;
        }

        string GetBundleIdentifier()
        {
            return _unityDeviceInfo.getAndroidPackageName();
        }

        void SetMarketingAPIKey(Banner banner)
        {
            _marketingAPIKey = banner.MarketingApiKeyAndroid;
        }
    }
}
